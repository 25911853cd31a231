//------------------------------------------------------------------------------
// The accessor of strings.resx, in the form its generator writes.
//------------------------------------------------------------------------------

namespace ZaldaRio.Properties
{
    using System.Globalization;
    using System.Resources;

    internal class strings
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("ZaldaRio.Properties.strings", typeof(strings).Assembly);
                }
                return resourceMan;
            }
        }

        internal static CultureInfo Culture { get; set; }

        internal static string Strings_ConnAlreadyRun => ResourceManager.GetString("Strings_ConnAlreadyRun", Culture);

        internal static string String_NoNetwork => ResourceManager.GetString("String_NoNetwork", Culture);

        internal static string String_ConnFailedRemoteRefused => ResourceManager.GetString("String_ConnFailedRemoteRefused", Culture);

        internal static string Strings_MaxConnReached => ResourceManager.GetString("Strings_MaxConnReached", Culture);

        internal static string String_TooManyFailedAttempts => ResourceManager.GetString("String_TooManyFailedAttempts", Culture);

        internal static string String_InvalidUSerOrPass => ResourceManager.GetString("String_InvalidUSerOrPass", Culture);

        internal static string String_UnableToConnect => ResourceManager.GetString("String_UnableToConnect", Culture);

        internal static string String_FailedAttemptsTryAgain => ResourceManager.GetString("String_FailedAttemptsTryAgain", Culture);

        internal static string String_InvalidKeyTryAfter2Minutes => ResourceManager.GetString("String_InvalidKeyTryAfter2Minutes", Culture);
    }
}
