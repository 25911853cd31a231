namespace RPCWebOpener
{
    /// <summary>
    /// The web API's user type answer.
    /// </summary>
    public class NewUserTypeJson
    {
        public messageJson message;
    }

    public class messageJson
    {
        /// <summary>
        /// A string holding the JSON of user_type_infoJson.
        /// </summary>
        public string user_type_info;
        public userComputerSettingsJson userComputerSettings;
    }

    public class userComputerSettingsJson
    {
        public string file_transfer, remote_reboot, sys_auth, remote_print, concurrent_remote_sessions, video_chat_presession, session_recording;
    }

    public class user_type_infoJson
    {
        public string plan_desc, first_name, topic, userType;
    }

    /// <summary>
    /// The launch value flag12: the host's deployment settings.
    /// </summary>
    public class Flag12Class
    {
        public string bhs, rs, ft, ls, bri;
    }
}
