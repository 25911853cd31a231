using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZaldaRio;

namespace RPCWebOpener
{
    /// <summary>
    /// The performance viewer's settings file: the launch values, the user's plan and settings, the host's features and
    /// access control, and the authentication stored per machine.
    /// </summary>
    public class PerformanceCodecJson
    {
        public static readonly PerformanceCodecJson Instance = new PerformanceCodecJson();
        private readonly object _lockObject = new object();
        /// <summary>
        /// Null until JsonForPerformanceCodecSettings runs; every other method reads this file, so
        /// that call must come first.
        /// </summary>
        private string settingsJsonPath;

        public void JsonForPerformanceCodecSettings(string path)
        {
            lock (_lockObject)
            {
                settingsJsonPath = path;
                // An existing file is kept as it is; only a missing one is created, holding "{}".
                if (!File.Exists(path))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    File.WriteAllText(path, new JObject().ToString());
                }
            }
        }

        public void UpdateJsonSettingCommandLineParameters(string webLoginUser, string brokerServer, string username, string macAddress, string viewerAccessToken, string sessionIdleTimeout)
        {
            // Replaces the whole commandLineParameters object, so no older key in it survives.
            Update(json => json["commandLineParameters"] = JObject.FromObject(new { webLoginUser, brokerServer, username, macAddress, viewerAccessToken, sessionIdleTimeout }));
        }

        public void UpdateJsonSettinguserTypeInfo(user_type_infoJson userTypeInfo, userComputerSettings userComputerSettings)
        {
            Update(json =>
            {
                json["userTypeInfo"] = JObject.FromObject(userTypeInfo);
                json["userComputerSettings"] = JObject.FromObject(userComputerSettings);
            });
        }

        public void UpdateJsonSettingAccessControlAndFaeture(hostfeatures hostfeatures, hostaccesscontrol hostaccesscontrol)
        {
            Update(json =>
            {
                json["hostfeatures"] = JObject.FromObject(hostfeatures);
                json["hostaccesscontrol"] = JObject.FromObject(hostaccesscontrol);
            });
        }

        public SessionSettings GetJsonSettingAuthentication(string machineId)
        {
            lock (_lockObject)
            {
                // Null when there is no sessionSettings or no entry for the machine; the fields
                // come back as stored, still encrypted.
                return FindSession(Load(), machineId)?.ToObject<SessionSettings>();
            }
        }

        /// <summary>
        /// Stores the machine's authentication in place of any before it, with userName, password and personalKey
        /// encrypted.
        /// </summary>
        public void UpdateJsonSettingAuthentication(SessionSettings sessionSettings)
        {
            // userName, password and personalKey are encrypted; personalKeyV2 and remember are
            // stored unchanged.
            authentication plain = sessionSettings.authentication;
            var stored = new SessionSettings
            {
                machineID = sessionSettings.machineID,
                authentication = new authentication
                {
                    userName = ReadWriteHostDetails.AesHostKeyEncrypt(plain.userName),
                    password = ReadWriteHostDetails.AesHostKeyEncrypt(plain.password),
                    personalKey = ReadWriteHostDetails.AesHostKeyEncrypt(plain.personalKey),
                    personalKeyV2 = plain.personalKeyV2,
                    remember = plain.remember
                }
            };
            Update(json =>
            {
                // The old entry is removed before the new one is appended, so each machine keeps
                // one entry, always at the end of the array.
                FindSession(json, stored.machineID)?.Remove();
                if (json["sessionSettings"] == null)
                {
                    json["sessionSettings"] = new JArray();
                }
                ((JArray)json["sessionSettings"]).Add(JObject.FromObject(stored));
            });
        }

        public void RemoveJsonSettingAuthentication(string machineId)
        {
            Update(json => FindSession(json, machineId)?.Remove());
        }

        public string AESDecrypted(string text)
        {
            return ReadWriteHostDetails.AesHostKeyDecrypt(text);
        }

        private static JToken FindSession(JObject json, string machineId)
        {
            // The machine id must match exactly, case included; the first match is taken.
            return json["sessionSettings"]?.FirstOrDefault(s => (string)s["machineID"] == machineId);
        }

        private JObject Load()
        {
            // Throws when the file does not hold a JSON object.
            return JObject.Parse(File.ReadAllText(settingsJsonPath));
        }

        /// <summary>
        /// The load, change and write happen under one lock, so two updates in this process cannot
        /// lose each other's change.
        /// </summary>
        private void Update(Action<JObject> change)
        {
            lock (_lockObject)
            {
                JObject json = Load();
                change(json);
                File.WriteAllText(settingsJsonPath, json.ToString(Formatting.Indented));
            }
        }
    }

    public class SessionSettings
    {
        public string machineID;
        public authentication authentication;
    }

    public class authentication
    {
        public string userName;
        public string password;
        public string personalKey;
        public string personalKeyV2;
        public bool remember;
    }

    public class userComputerSettings
    {
        public string file_transfer, remote_reboot, block_remote_input, blank_host_screen, sys_auth, remote_print, enable_concurrent_remote_sessions, video_chat_presession, session_recording;
    }

    public class hostfeatures
    {
        public bool enableFileTransfer, enableRestart, enableBlockInput, enableBHS, enableWindowsAuthentication;
    }

    public class hostaccesscontrol
    {
        public bool enableWindowsAuthentication, enablePersonalKeyAuthentication;
    }
}
