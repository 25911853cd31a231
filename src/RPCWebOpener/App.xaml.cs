using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using Newtonsoft.Json;

namespace RPCWebOpener
{
    /// <summary>
    /// The program's start: its one argument is the link "&lt;AppLauncherProtocol&gt;:&lt;payload&gt;", the payload base64 of
    /// the JSON of CmdLineArgs.
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Every value starts as "" rather than null, so string calls on one made before startup do
        /// not throw.
        /// </summary>
        public static string AppLauncherProtocol = string.Empty, BrokerServer = string.Empty, CalvaBexPerformanceViewerZipPath = string.Empty,
            FirstBestproxy = string.Empty, Secondbestproxy = string.Empty, Thirdbestproxy = string.Empty, Fourthbestproxy = string.Empty,
            Fifthbestproxy = string.Empty, HostDescription = string.Empty, HostOSType = string.Empty, HostOSVersionDetail = string.Empty,
            HostVersion = string.Empty, IsAllowDeny = string.Empty, IsFirstName = string.Empty, IsHostKeySet = string.Empty,
            IsHostOSSet = string.Empty, IsTopic = string.Empty, IsWinAuthSet = string.Empty, MachineId = string.Empty,
            OwnerTopicId = string.Empty, ProgramDataPath = string.Empty, RPCInstallationPath = string.Empty, ResValue = string.Empty,
            ViewerToken = string.Empty, WebLoggedinUser = string.Empty, _Flag5 = string.Empty, _Flag9 = string.Empty,
            _HostPublicIP = string.Empty, _InactivityTimeOut = string.Empty, dataPath = string.Empty, hostOSUser = string.Empty,
            hostOSPass = string.Empty, strCmdLine = string.Empty, username = string.Empty;
        public static bool FTAllowed, IsAuthenticationFail, IsPerformancePipeConnectionSuccess, IsUser, bCustomProtocol,
            bGetUserTypeCalled, bLaunchPerformanceViewer, bLaunchedClassicCoreViewer, isHostDescUnicode, _result;
        public static Thread GetUserTypeThread, MsgToThread;
        public static WebSocketClient.RPCWebSocketClient WebSocketClient;
        public static RPCPerformancePipe pipeClient;
        public static Process viewerProcess;
        public static CmdLineArgs CmdLineArgs;
        public static user_type_infoJson userTypeInfoPerf = new user_type_infoJson();
        public static userComputerSettings userComputerSettingsPerf = new userComputerSettings();
        public static hostfeatures hostfeatures = new hostfeatures();
        public static hostaccesscontrol hostaccesscontrol = new hostaccesscontrol();

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            try
            {
                // A missing argument throws here, and a link without ':' makes Substring(0, -1)
                // throw; both end in the catch, which shuts the program down.
                string link = e.Args[0];
                int colon = link.IndexOf(':');
                AppLauncherProtocol = link.Substring(0, colon);
                // The link is split at its first colon; base64 holds no colon, so the whole
                // payload follows it.
                CmdLineArgs = JsonConvert.DeserializeObject<CmdLineArgs>(Encoding.UTF8.GetString(Convert.FromBase64String(link.Substring(colon + 1))));
                username = CmdLineArgs.username;
                BrokerServer = CmdLineArgs.brokerServer;
                ViewerToken = CmdLineArgs.viewerAccessToken;
                WebLoggedinUser = CmdLineArgs.webLoginUser;
                IsHostOSSet = HostOSType = CmdLineArgs.host_os;
                IsWinAuthSet = CmdLineArgs.sys_auth;
                IsHostKeySet = CmdLineArgs.show_key_prompt;
                _InactivityTimeOut = CmdLineArgs.sessionIdleTimeout;
                MachineId = CmdLineArgs.machine_id;
                HostDescription = CmdLineArgs.host_desc;
                OwnerTopicId = CmdLineArgs.owner_topic_id;
                HostVersion = CmdLineArgs.host_version;
                HostOSVersionDetail = CmdLineArgs.host_os_version;
                _HostPublicIP = CmdLineArgs.host_public_ip;
                _Flag5 = CmdLineArgs.flag5;
                _Flag9 = CmdLineArgs.flag9;
                FirstBestproxy = CmdLineArgs.best_proxy1;
                Secondbestproxy = CmdLineArgs.best_proxy2;
                Thirdbestproxy = CmdLineArgs.best_proxy3;
                Fourthbestproxy = CmdLineArgs.best_proxy4;
                Fifthbestproxy = CmdLineArgs.best_proxy5;
                // True for any character above 127, e.g. "Café"; AnimationWindow then sends the
                // description base64-encoded. A null host_desc in the JSON throws here.
                isHostDescUnicode = HostDescription.Any(c => c > 127);
                bCustomProtocol = true;
                // This is the common application data folder itself, not its CalvaBex folder that
                // Log and IniFile use.
                dataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                // The viewer's command line; token [2] is the host-key slot, which InitializeRPCOpener fills.
                strCmdLine = string.Join(" ", MachineId, username, RPCWebOpener.MainWindow.Base64Encode("0000"), RPCWebOpener.MainWindow.Base64Encode(HostDescription),
                    OwnerTopicId, BrokerServer, ViewerToken);
            }
            catch (Exception ex)
            {
                Log.WriteErrorLog("Unreadable start: " + ex.Message);
                Shutdown();
                return;
            }
            // Reached only when every value parsed; the catch returns before it.
            new MainWindow();
        }
    }

    /// <summary>
    /// The launch values the link carries; MachineId, username, OwnerTopicId and BrokerServer come as base64.
    /// </summary>
    public class CmdLineArgs
    {
        /// <summary>
        /// A property absent from the JSON keeps "", but one given as null sets the field to null.
        /// </summary>
        public string host_status = "", host_os = "", remotedata_status = "", sys_auth = "", show_key_prompt = "", webLoginUser = "",
            brokerServer = "", username = "", viewerAccessToken = "", sessionIdleTimeout = "", flag12 = "", machine_id = "",
            host_desc = "", owner_topic_id = "", host_version = "", host_os_version = "", host_public_ip = "", flag5 = "", flag9 = "",
            best_proxy1 = "", best_proxy2 = "", best_proxy3 = "", best_proxy4 = "", best_proxy5 = "";
    }
}
