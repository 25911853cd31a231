using ZaldaRio;

namespace RPCWebOpener
{
    public class CredentialManager
    {
        public static readonly CredentialManager Instance = new CredentialManager();

        /// <summary>
        /// The personal key from the performance viewer's V2 form, the form HostDescriptions.xml stores it in: AES over
        /// the base64 of the key. An empty or unreadable one gives "".
        /// </summary>
        public string decryptV2(string text)
        {
            return Utilities.ConvertFromBase64(ReadWriteHostDetails.AesHostKeyDecrypt(text), "0");
        }
    }
}
