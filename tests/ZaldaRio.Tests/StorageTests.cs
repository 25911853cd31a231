using System;
using System.IO;
using RPCWebOpener;
using Xunit;

namespace ZaldaRio.Tests
{
    /// <summary>
    /// What the launcher keeps on disk: INI files, the performance viewer's settings and the encrypted credentials.
    /// </summary>
    public class StorageTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own GUID-named folder
        /// and parallel runs never share files.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "ZaldaRio.Tests." + Guid.NewGuid().ToString("N"));

        public StorageTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void AesRoundTripsKeysAndNonAsciiNames()
        {
            // The non-ASCII name checks that characters outside ASCII survive encryption.
            foreach (string plain in new[] { "key-1234", "Jörg" })
            {
                string encrypted = ReadWriteHostDetails.AesHostKeyEncrypt(plain);
                Assert.NotEqual(plain, encrypted);
                Assert.Equal(plain, ReadWriteHostDetails.AesHostKeyDecrypt(encrypted));
            }
            // Empty input maps to empty output both ways.
            Assert.Equal("", ReadWriteHostDetails.AesHostKeyEncrypt(""));
            Assert.Equal("", ReadWriteHostDetails.AesHostKeyDecrypt(""));
        }

        [Fact]
        public void PerformanceSettingsKeepAuthenticationPerMachine()
        {
            string path = Path.Combine(folder, "viewer", "settings_M1.json");
            PerformanceCodecJson json = PerformanceCodecJson.Instance;
            // The file must exist afterwards, even though nothing here created the "viewer"
            // folder.
            json.JsonForPerformanceCodecSettings(path);
            Assert.True(File.Exists(path));

            json.UpdateJsonSettingAuthentication(new SessionSettings
            {
                machineID = "M1",
                authentication = new authentication { userName = "admin", password = "secret", personalKey = "pk", remember = true }
            });
            json.UpdateJsonSettingCommandLineParameters("web@example.com", "broker", "user", "AABB", "token", "30");
            // Credentials are stored encrypted, even after other settings are written later, so
            // the plain password must never appear.
            Assert.DoesNotContain("secret", File.ReadAllText(path));

            // Stored fields hold ciphertext and must go through AESDecrypted.
            SessionSettings stored = json.GetJsonSettingAuthentication("M1");
            Assert.Equal("admin", json.AESDecrypted(stored.authentication.userName));
            Assert.Equal("secret", json.AESDecrypted(stored.authentication.password));
            Assert.Equal("pk", json.AESDecrypted(stored.authentication.personalKey));
            Assert.True(stored.authentication.remember);
            Assert.Null(json.GetJsonSettingAuthentication("M2"));

            json.RemoveJsonSettingAuthentication("M1");
            Assert.Null(json.GetJsonSettingAuthentication("M1"));
        }

        [Fact]
        public void IniFilesKeepSectionsApart()
        {
            var ini = new IniFile(Path.Combine(folder, "RPCSettings.ini"));
            ini.Write("IP", "10.0.0.1", "General Settings");
            ini.Write("IP", "other", "Proxy Settings");
            // Keys and section names match regardless of case, so this overwrites the first value.
            ini.Write("ip", "10.0.0.2", "general settings");
            Assert.Equal("10.0.0.2", ini.Read("IP", "General Settings"));
            Assert.Equal("other", ini.Read("IP", "Proxy Settings"));
            // A missing key or section reads as an empty string.
            Assert.Equal("", ini.Read("missing", "General Settings"));
            Assert.Equal("", ini.Read("IP", "Missing Section"));

            string unicodePath = Path.Combine(folder, "HostDesc.ini");
            new IniFileForUnicode(unicodePath).WriteUnicode("HostDesc", "Büro-ПК 事務所", "M1");
            Assert.Equal("Büro-ПК 事務所", new IniFileForUnicode(unicodePath).Read("HostDesc", "M1"));
            // The file starts with FF FE, the UTF-16 little-endian byte order mark.
            Assert.Equal(new byte[] { 0xFF, 0xFE }, new ArraySegment<byte>(File.ReadAllBytes(unicodePath), 0, 2));
        }

        [Fact]
        public void PersonalKeyFormAndSpecialHostDescriptions()
        {
            bool error = false;
            // The personal key is stored as Base64 and then AES-encrypted; decryptV2 undoes both
            // steps.
            string stored = ReadWriteHostDetails.AesHostKeyEncrypt(Utilities.ConvertToBase64ForPK("clé 42", ref error));
            Assert.False(error);
            Assert.Equal("clé 42", CredentialManager.Instance.decryptV2(stored));

            // Spaces and hyphens pass; brackets and non-ASCII letters count as special.
            Assert.False(Utilities.IsSpecialCharacter("Office PC-2", ref error));
            Assert.True(Utilities.IsSpecialCharacter("Office [PC]", ref error));
            Assert.True(Utilities.IsSpecialCharacter("Büro", ref error));
            Assert.False(error);
        }
    }
}
