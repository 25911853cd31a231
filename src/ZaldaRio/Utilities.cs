using System;
using System.Linq;
using System.Text;

namespace ZaldaRio
{
    public static class Utilities
    {
        /// <summary>
        /// Base64 of the text's UTF-8 bytes; error is set when that fails.
        /// </summary>
        public static string ConvertToBase64(string text, ref bool error)
        {
            try
            {
                return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
            }
            catch (Exception ex)
            {
                error = true;
                RPCWebOpener.Log.WriteErrorLog("Exception @ ConvertToBase64 [" + ex.Message + "]");
                return string.Empty;
            }
        }

        /// <summary>
        /// The form in which HostDescriptions.xml stores a personal key: base64 of its UTF-8 bytes, so that a key in any
        /// script is kept as ASCII text.
        /// </summary>
        public static string ConvertToBase64ForPK(string pk, ref bool error)
        {
            return ConvertToBase64(pk, ref error);
        }

        /// <summary>
        /// Reads back a base64 text: isUnicode "1" for UTF-16 bytes, as the UnicodeHD settings use it; otherwise the
        /// UTF-8 bytes of ConvertToBase64ForPK. An unreadable text gives "".
        /// </summary>
        public static string ConvertFromBase64(string text, string isUnicode)
        {
            try
            {
                return (isUnicode == "1" ? Encoding.Unicode : Encoding.UTF8).GetString(Convert.FromBase64String(text));
            }
            catch (Exception ex)
            {
                RPCWebOpener.Log.WriteErrorLog("Exception @ ConvertFromBase64 [" + ex.Message + "]");
                return string.Empty;
            }
        }

        /// <summary>
        /// True when the text holds a character that cannot stand plainly as an INI section name: a bracket, a control
        /// character or one outside ASCII.
        /// </summary>
        public static bool IsSpecialCharacter(string text, ref bool error)
        {
            try
            {
                return text.Any(c => c < ' ' || c > '~' || c == '[' || c == ']');
            }
            catch (Exception ex)
            {
                error = true;
                RPCWebOpener.Log.WriteErrorLog("Exception @ IsSpecialCharacter [" + ex.Message + "]");
                return false;
            }
        }

        /// <summary>
        /// The host key encrypted for the viewer's command line, with the AES of the stored host keys.
        /// </summary>
        public static void EncryptHostKey(string key, ref string encrypted)
        {
            encrypted = ReadWriteHostDetails.AesHostKeyEncrypt(key);
        }
    }
}
