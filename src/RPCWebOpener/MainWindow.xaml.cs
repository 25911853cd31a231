using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Management;
using System.Web.Script.Serialization;
using ZaldaRio;
using GartaZa;
using System.Text;
using Newtonsoft.Json;

using System.ComponentModel;
namespace RPCWebOpener
{
    public partial class MainWindow : Window
    {
        public int m_proxyPort = 0;
        DispatcherTimer dispatcherTimer1032 = null;
        DispatcherTimer dispatcherTimer1033 = null;
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
        [DllImport("wininet.dll")]
        private static extern bool InternetGetConnectedState(
              out int Description,
              int ReservedValue);
        private string DownloadURL = "https://www.vendor.example/downloads/CalvaBexViewer.exe";
        private string OpenerDownloadUrl = string.Empty;
        public string m_proxyName = "";
        public string m_proxyUsername = "";
        public string m_proxyPwd = "";
        public int HTTPTIMEOUT = 12000;
        public AnimationWindow Am = new AnimationWindow();
        public IntPtr GetHandleWindow(string title)
        {
            return FindWindow(null, title);
        }
        public IntPtr applicationHandle { get; set; }
        public MainWindow()
        {
            InitializeComponent();
            // A background thread, so the network monitor never keeps the process alive on its
            // own.
            Thread Networktr = new Thread(new ThreadStart(NetworkMonitor));
            Networktr.SetApartmentState(ApartmentState.STA);
            Networktr.IsBackground = true;
            Networktr.Start();
            Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.CurrentUICulture;
            Log.WriteErrorLog("Log-Language  Thread.CurrentThread.CurrentCulture-" + System.Globalization.CultureInfo.CurrentUICulture);
            // A host status of "0" stops here with the offline message; nothing is launched.
            if(App.CmdLineArgs.host_status == "0")
            {
                Am.Hide();
                RPCMessageBox rPCMessageBox = new RPCMessageBox(this);
                rPCMessageBox.txtMessage.Text = "Remote machine is offline.";
                rPCMessageBox.ShowDialog();
                return;
            }
            else if (CheckRegularConnectedORNotExists(App.HostDescription) || CheckPerfConnectedORNotExists(App.HostDescription))
            {
                Log.WriteErrorLog("Hostdescription: " + App.HostDescription.ToString());
                Am.Hide();
                RPCMessageBox myMessageBox = new RPCMessageBox(this);
                myMessageBox.txtMessage.Text = ZaldaRio.Properties.strings.Strings_ConnAlreadyRun;
                myMessageBox.ShowDialog();
                return;
            }
            else
            {
                Log.WriteErrorLog("Host OS: " + App.CmdLineArgs.host_os.ToString());
                // Only host OS "1" with remote data status "1" or "2" tries the performance
                // viewer. It runs on its own thread and falls back to the classic flow if its pipe
                // never connects. Every other case goes straight to the classic flow on the UI
                // thread.
                if (App.CmdLineArgs.host_os == "1")
                {
                    if (App.CmdLineArgs.remotedata_status == "1" || App.CmdLineArgs.remotedata_status == "2")
                    {
                        Am.Show();
                        Thread FirstInitializationThread = new Thread(new ThreadStart(InitializePerformanceViewer));
                        FirstInitializationThread.SetApartmentState(ApartmentState.STA);
                        // This is a foreground thread, so it keeps the process alive until the
                        // performance attempt finishes.
                        FirstInitializationThread.Start();
                        return;
                    }
                    else
                    {
                        Log.WriteErrorLog("Host OS: " + App.CmdLineArgs.host_os.ToString() + " Lauching classic Directly");
                        InitializeRPCOpener();
                    }
                }
                else
                {
                    {
                        Log.WriteErrorLog("Host OS: " + App.CmdLineArgs.host_os.ToString() + " Lauching classic Directly");
                        InitializeRPCOpener();
                    }
                }
            }
        }

        public static bool IsConnectedToInternet()
        {
            int description;
            // The connection-type flags in description are ignored; only the boolean result is
            // used.
            return InternetGetConnectedState(out description, 0);
        }

        public void NetworkMonitor()
        {
            // Checks every 8 seconds and leaves the loop only once the machine reports no
            // connection. The message then appears once and the thread ends; nothing is checked
            // again after a reconnect.
            while (IsConnectedToInternet())
            {
                Thread.Sleep(8000);
            }
            Log.WriteErrorLog("No network");
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (Am != null)
                {
                    Am.Hide();
                }
                RPCMessageBox noNetworkMessageBox = new RPCMessageBox(this);
                noNetworkMessageBox.txtMessage.Text = ZaldaRio.Properties.strings.String_NoNetwork;
                noNetworkMessageBox.ShowDialog();
            }));
        }

        private void CreatePerformanceViewerSettingsJsonFile()
        {
            try
            {
                // The folder beside the executing assembly: "C:\App\Launcher.exe" gives "C:\App\",
                // followed by the performance subfolder name and a trailing backslash.
                App.CalvaBexPerformanceViewerZipPath = Assembly.GetExecutingAssembly().Location.Substring(0, Assembly.GetExecutingAssembly().Location.LastIndexOf(@"\") + 1) + "CalvaBexPerformance" + @"\";
                Log.WriteErrorLog("Perfpath : " + App.CalvaBexPerformanceViewerZipPath);
                // There is one settings file per connection, named after the decoded machine id,
                // under the common application data folder.
                string settingsJsonPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\CalvaBex Performance Viewer\\settings_" + Base64Decode(App.MachineId) + ".json";
                Log.WriteErrorLog("settingsjsonpath : " + settingsJsonPath);
                PerformanceCodecJson.Instance.JsonForPerformanceCodecSettings(settingsJsonPath);
            }
            catch (Exception ex)
            {
                Log.WriteErrorLog("Exception @ CreatePerformanceViewerSettingsJsonFile [" + ex.ToString() + "]");
            }
        }
        private void LaunchPerformanceViewer()
        {
            try
            {
                string launcherExePath = App.CalvaBexPerformanceViewerZipPath + "CalvaBexPerformanceWebLauncher.exe";
                // connectionId and the settings file name both come from the decoded machine id,
                // so the launcher finds the file written for this connection.
                string cmdLine = "appMode=viewer launchMode=start connectionId=" + Base64Decode(App.MachineId) + " appType=weblauncher";
                Log.WriteErrorLog("Lauch Performace Viewer from [" + launcherExePath + "]and CMD [" + cmdLine + "]");
                Process viewrFromChild = Process.Start(new ProcessStartInfo(launcherExePath, cmdLine));
                Log.WriteErrorLog("RPC : Performance Viewer Launched with pid : " + viewrFromChild.Id.ToString());
            }
            catch (Exception ex)
            {
                Log.WriteErrorLog("Exception @ LaunchPerformanceViewer [" + ex.ToString() + "]");
            }
        }
        private void InitializePerformanceViewer()
        {
            try
            {
                // The settings file is created first, because every later Update call in
                // PopulatePerformanceViewerJson writes into it.
                CreatePerformanceViewerSettingsJsonFile();
                App.bLaunchPerformanceViewer = true;
                // Must run before the branch below, which overwrites file_transfer and the feature
                // flags this call sets. The flag is set even if the request failed, so
                // WorkThreadFunction never fetches the user type a second time.
                GetUserTypeJson();
                App.bGetUserTypeCalled = true;

                // Share scenario: an owner topic is set and differs from the user, so file
                // transfer follows the server's FTAllowed. In the personal scenario every feature
                // is switched on.
                if (!App.username.Equals(App.OwnerTopicId) && !string.IsNullOrEmpty(App.OwnerTopicId))
                {
                    if (App.FTAllowed)
                    {
                        App.userComputerSettingsPerf.file_transfer = "1";
                        App.hostfeatures.enableFileTransfer = true;
                    }
                    else
                    {
                        App.userComputerSettingsPerf.file_transfer = "0";
                        App.hostfeatures.enableFileTransfer = false;
                    }
                }
                else
                {
                    App.userComputerSettingsPerf.file_transfer = "1";
                    App.userComputerSettingsPerf.remote_reboot = "1";
                    App.userComputerSettingsPerf.block_remote_input = "1";
                    App.userComputerSettingsPerf.blank_host_screen = "1";
                    App.hostfeatures.enableFileTransfer = true;
                    App.hostfeatures.enableRestart = true;
                    App.hostfeatures.enableBlockInput = true;
                    App.hostfeatures.enableBHS = true;
                }
                PopulatePerformanceViewerJson();
                CodecConnection();
                // This runs on a worker thread, so the classic fallback is sent to the UI
                // dispatcher.
                if (!(App.IsPerformancePipeConnectionSuccess))
                {
                    Log.WriteErrorLog("Performance Pipe Connection Failed so launch Classic");
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        InitializeRPCOpener();
                    }));
                }
            }
            catch (Exception ex)
            {
                Log.WriteErrorLog("Exception @ InitializePerformanceViewer [" + ex.ToString() + "]");
            }
        }

        private void PopulatePerformanceViewerJson()
        {
            try
            {
                // Command-line flags can only switch these features on. A "0" leaves whatever
                // GetUserTypeJson already set.
                if (App.CmdLineArgs.sys_auth == "1")
                {
                    App.hostfeatures.enableWindowsAuthentication = true;
                    App.hostaccesscontrol.enableWindowsAuthentication = true;
                    App.userComputerSettingsPerf.sys_auth = "1";
                }
                if (App.CmdLineArgs.show_key_prompt == "1")
                {
                    App.hostaccesscontrol.enablePersonalKeyAuthentication = true;
                }
                PerformanceCodecJson.Instance.UpdateJsonSettingCommandLineParameters(App.CmdLineArgs.webLoginUser, Base64Decode(App.CmdLineArgs.brokerServer), Base64Decode(App.CmdLineArgs.username), GetMACAddress(string.Empty), App.CmdLineArgs.viewerAccessToken, App.CmdLineArgs.sessionIdleTimeout);
                PerformanceCodecJson.Instance.UpdateJsonSettinguserTypeInfo(App.userTypeInfoPerf, App.userComputerSettingsPerf);
                PerformanceCodecJson.Instance.UpdateJsonSettingAccessControlAndFaeture(App.hostfeatures, App.hostaccesscontrol);
                // Credential sync comes last, after the other sections of the settings file have
                // been written.
                SyncJsonAndXmlCredentials();
            }
            catch (Exception ex)
            {
                Log.WriteErrorLog("Exception @ PopulatePerformanceViewerJson [" + ex.ToString() + "]");
            }
        }
        private void SyncJsonAndXmlCredentials()
        {
            try
            {
                // The JSON entry wins whenever one exists for this machine. XML values are copied
                // into JSON only when JSON has no entry at all.
                if (!SyncJsonToXmlCredentials())
                {
                    SyncXmlToJsonCredentials();
                }
            }
            catch (Exception ex)
            {
                Log.WriteErrorLog("Exception @ SyncJsonAndXmlCredentials [" + ex.ToString() + "]");
            }
        }
        private bool SyncJsonToXmlCredentials()
        {
            bool isJsonCredentialUpdated = false;
            try
            {
                var sessionSettings = PerformanceCodecJson.Instance.GetJsonSettingAuthentication(Base64Decode(App.MachineId));
                if (sessionSettings != null)
                {
                    IniFile iniCreds = new IniFile("RPCSettings.ini");
                    bool encryptionErrorHappened = false;
                    // Username and password travel together: if either one is set, both are
                    // decrypted and passed to the XML, including the empty one.
                    if (!string.IsNullOrEmpty(sessionSettings.authentication.userName) || !string.IsNullOrEmpty(sessionSettings.authentication.password))
                    {
                        string usernameDecrypted = PerformanceCodecJson.Instance.AESDecrypted(sessionSettings.authentication.userName);
                        string passwordDecrypted = PerformanceCodecJson.Instance.AESDecrypted(sessionSettings.authentication.password);
                        ZaldaRio.ReadWriteHostDetails.AddToHostDescriptionXML(App.HostDescription, null, usernameDecrypted, passwordDecrypted);
                    }
                    // A V2 personal key takes precedence. The older key is used only when the V2
                    // key does not decrypt to a non-empty value.
                    string personalKeyV2Decrypted = CredentialManager.Instance.decryptV2(sessionSettings.authentication.personalKeyV2);
                    if (!string.IsNullOrEmpty(personalKeyV2Decrypted))
                    {
                        ZaldaRio.ReadWriteHostDetails.AddToHostDescriptionXML(App.HostDescription, personalKeyV2Decrypted, null, null);
                    }
                    else if (!string.IsNullOrEmpty(sessionSettings.authentication.personalKey))
                    {
                        string personalKeyDecrypted = PerformanceCodecJson.Instance.AESDecrypted(sessionSettings.authentication.personalKey);
                        // Only the error flag from this call is used; the converted value is
                        // discarded. If it reports an error, neither the key nor the remember-me
                        // value is stored.
                        ZaldaRio.Utilities.ConvertToBase64ForPK(personalKeyDecrypted, ref encryptionErrorHappened);
                        if (!encryptionErrorHappened)
                        {
                            ZaldaRio.ReadWriteHostDetails.AddToHostDescriptionXML(App.HostDescription, personalKeyDecrypted, null, null);
                        }
                    }
                    // Remember-me is kept in both the XML and the INI. VerifyStoredCred reads the
                    // INI copy to decide whether stored credentials may be reused.
                    if (!encryptionErrorHappened)
                    {
                        if (sessionSettings.authentication.remember)
                        {
                            ZaldaRio.ReadWriteHostDetails.AddToHostDescriptionRMXML(App.HostDescription, "1");
                            iniCreds.Write("RMValue", "1", App.HostDescription);
                        }
                        else
                        {
                            ZaldaRio.ReadWriteHostDetails.AddToHostDescriptionRMXML(App.HostDescription, "0");
                            iniCreds.Write("RMValue", "0", App.HostDescription);
                        }
                    }
                    // True whenever a JSON entry exists, even one without credentials. That alone
                    // stops the XML-to-JSON copy in SyncJsonAndXmlCredentials.
                    isJsonCredentialUpdated = true;
                }
            }
            catch (Exception ex)
            {
                Log.WriteErrorLog("Exception @ SyncJsonToXmlCredentials [" + ex.ToString() + "]");
            }
            return isJsonCredentialUpdated;
        }
        private void SyncXmlToJsonCredentials()
        {
            try
            {
                bool isRememberMe = false;
                // Runs only when the XML holds a remember-me value for this host. Without one,
                // nothing is written to JSON.
                if (IsRMValueExistsinXML(ref isRememberMe))
                {
                    SessionSettings sessionSettings = new SessionSettings();
                    authentication authentication = new authentication();
                    sessionSettings.authentication = authentication;
                    sessionSettings.machineID = Base64Decode(App.MachineId);
                    sessionSettings.authentication.remember = isRememberMe;
                    string personalKey = string.Empty, userName = string.Empty, password = string.Empty;
                    // Values go into JSON exactly as they were read from the XML.
                    if (IsCredentialsExistsinXML(ref personalKey, ref userName, ref password))
                    {
                        sessionSettings.authentication.personalKey = personalKey;
                        sessionSettings.authentication.userName = userName;
                        sessionSettings.authentication.password = password;
                    }
                    PerformanceCodecJson.Instance.UpdateJsonSettingAuthentication(sessionSettings);
                }
            }
            catch (Exception ex)
            {
                Log.WriteErrorLog("Exception @ SyncXmlToJsonCredentials [" + ex.ToString() + "]");
            }
        }
        private void RemoveCredentialFromJson()
        {
            PerformanceCodecJson.Instance.RemoveJsonSettingAuthentication(Base64Decode(App.MachineId));
        }

        public bool IsRMValueExistsinXML(ref bool rememberme)
        {
            bool blnRetVal = false;
            try
            {
                Dictionary<string, string> dcHostDescRMKeyValue = new Dictionary<string, string>();
                ZaldaRio.ReadWriteHostDetails.ReadHostDescRMXML(out dcHostDescRMKeyValue);
                string strRMValue = string.Empty;
                if (dcHostDescRMKeyValue != null)
                {
                    if (dcHostDescRMKeyValue.Count > 0)
                    {
                        dcHostDescRMKeyValue.TryGetValue(App.HostDescription, out strRMValue);
                        // Any non-empty value counts as present: "1" means remember and anything
                        // else means do not. rememberme is left untouched when false is returned.
                        if (!string.IsNullOrEmpty(strRMValue))
                        {
                            if (strRMValue == "1")
                            {
                                rememberme = true;
                                blnRetVal = true;
                            }
                            else
                            {
                                rememberme = false;
                                blnRetVal = true;
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                Log.WriteErrorLog("Exception @ IsRMValueExistsinXML [" + ex.ToString() + "]");
            }
            return blnRetVal;
        }
        public bool IsCredentialsExistsinXML(ref String personalKey, ref String userName, ref String password)
        {
            bool blnRetVal = false;
            try
            {
                // The personal key is stored under the description itself, and the Windows
                // credentials under suffixed keys; for example "Office" gives "OfficeOSUser" and
                // "OfficeOSPass". The method returns true if any one of the three is found. ref
                // arguments for missing entries keep their incoming values.
                string strUsernameKey = App.HostDescription + "OSUser";
                string strPasswordKey = App.HostDescription + "OSPass";
                string strPersonalKeyValue = string.Empty;
                string usernameVal = string.Empty;
                string passwordVal = string.Empty;
                Dictionary<string, string> dcHostDescKeyValue = new Dictionary<string, string>();
                ZaldaRio.ReadWriteHostDetails.ReadHostDescriptionsXML(out dcHostDescKeyValue);
                if (dcHostDescKeyValue != null && dcHostDescKeyValue.Count > 0)
                {
                    dcHostDescKeyValue.TryGetValue(App.HostDescription, out strPersonalKeyValue);
                    if (!string.IsNullOrEmpty(strPersonalKeyValue))
                    {
                        personalKey = strPersonalKeyValue;
                        blnRetVal = true;
                    }
                    dcHostDescKeyValue.TryGetValue(strUsernameKey, out usernameVal);
                    if (!string.IsNullOrEmpty(usernameVal))
                    {
                        userName = usernameVal;
                        blnRetVal = true;
                    }
                    dcHostDescKeyValue.TryGetValue(strPasswordKey, out passwordVal);
                    if (!string.IsNullOrEmpty(passwordVal))
                    {
                        password = passwordVal;
                        blnRetVal = true;
                    }
                }
            }
            catch (System.Exception ex)
            {
                Log.WriteErrorLog("Exception @ IsCredentialsExistsinXML [" + ex.ToString() + "]");
            }
            return blnRetVal;
        }
        public bool CheckRegularConnectedORNotExists(string _machineName)
        {
            try
            {
                try
                {
                    foreach (string item in GetListOfWindowsTitle())
                    {
                        // Prefix match including the " - " separator, so "Office - x" matches
                        // "Office" but "Office2 - x" does not. Errors while reading titles count
                        // as not running.
                        if (item.StartsWith(_machineName + " - "))
                        {
                            return true;
                        }
                    }
                }
                catch (Exception)
                {
                }
                return false;
            }
            catch (Exception ex)
            {
                Log.WriteErrorLog("Exception @ CheckRegularConnectedORNotExists : " + ex.ToString());
                return false;
            }
        }
        public bool CheckPerfConnectedORNotExists(string _machineName)
        {
            try
            {
                IntPtr handle = IntPtr.Zero;
                string viewerTitle = _machineName + " - CalvaBex Performance";
                // FindWindow needs the exact title. "0" is the string form of IntPtr.Zero, meaning
                // no window was found.
                handle = GetHandleWindow(viewerTitle);
                if (handle.ToString() != "0")
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                Log.WriteErrorLog("Exception @ CheckPerfConnectedORNotExists : " + ex.ToString());
                return false;
            }
        }
        public static List<string> GetListOfWindowsTitle()
        {
            List<string> titleList = new List<string>();
            try
            {
                var viewerProcs = Process.GetProcessesByName("RPCCoreViewer");
                foreach (var p in viewerProcs)
                {
                    // Processes without a main window have an empty title and are skipped. Any
                    // failure returns the titles collected so far.
                    if (p.MainWindowTitle != "")
                    {
                        titleList.Add(p.MainWindowTitle);
                    }
                }
            }
            catch (Exception e)
            { }
            return titleList;
        }
        public void CodecConnection()
        {
            try
            {
                // Reset first, so a true left over from an earlier attempt cannot skip the wait
                // below or the classic fallback in InitializePerformanceViewer.
                App.IsPerformancePipeConnectionSuccess = false;
                bool isCodecPerformanceLaunched = false;
                string perfFilePath = App.CalvaBexPerformanceViewerZipPath + "CalvaBexPerformanceWebLauncher.exe";
                if (File.Exists(perfFilePath))
                {
                    try
                    {
                        Task PerfLaunchTask = null;
                        CancellationTokenSource ctsPerfLauncher = null;
                        try
                        {
                            ctsPerfLauncher = new CancellationTokenSource();
                            var token = ctsPerfLauncher.Token;
                            // The launch runs in a task so that this thread waits at most about
                            // one second for Process.Start. If the task is still Running after
                            // Wait(1000), the launch counts as failed. Cancel only affects a task
                            // that has not started yet, and LaunchPerformanceViewer never reads
                            // the token, so a running launch is not stopped.
                            PerfLaunchTask = new Task(LaunchPerformanceViewer, token);
                            PerfLaunchTask.Start();
                            PerfLaunchTask.Wait(1000);
                            isCodecPerformanceLaunched = true;
                            Log.WriteErrorLog("Launch CodecConnection Sucess");
                            if (PerfLaunchTask != null)
                            {
                                if (PerfLaunchTask.Status == TaskStatus.Running)
                                {
                                    ctsPerfLauncher.Cancel();
                                    isCodecPerformanceLaunched = false;
                                    Log.WriteErrorLog("CodecConnection Lauch Failed");
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.WriteErrorLog("E @ CodecConnection - PerfLaunchTask [" + ex.ToString());
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.WriteErrorLog("Exception @ CodecConnection Lauch Part [" + ex.ToString() + "]");
                    }
                }
                else
                {
                    Log.WriteErrorLog("Performance File Doesn't Exists : " + perfFilePath);
                }
                if (isCodecPerformanceLaunched)
                {
                    Log.WriteErrorLog("CodecConnection Lauch Pipe Start");
                    // Any earlier pipe is closed before a new one is created. A null or already
                    // closed pipe throws here, and that is ignored.
                    try { App.pipeClient.closePipe(); } catch (Exception ex) { }
                    App.pipeClient = new RPCPerformancePipe();
                    App.pipeClient.Start();
                    App.pipeClient.MessageNotify += onMessageRecieved;
                    // The window handle is created before the wait starts; applicationHandle holds
                    // this window's HWND.
                    getHandle();
                    int waitCounter = 0;
                    // The success flag is set outside this method. The loop polls every 100 ms and
                    // gives up once the counter passes 200, which is 201 sleeps or about 20.1
                    // seconds.
                    while (!App.IsPerformancePipeConnectionSuccess)
                    {
                        Thread.Sleep(100);
                        waitCounter++;
                        if (waitCounter > 200)
                        {
                            Log.WriteErrorLog("Pipe Connection not succeded so breaking from retry");
                            break;
                        }
                    }
                    // On timeout the pipe is closed and the flag stays false, which sends
                    // InitializePerformanceViewer into the classic launcher.
                    if (!(App.IsPerformancePipeConnectionSuccess))
                    {
                        try { App.pipeClient.closePipe(); } catch (Exception ex) { }
                        Log.WriteErrorLog("Pipe Connection not succeded so retrying again");
                    }
                    Log.WriteErrorLog("CodecConnection Lauch Pipe End");
                }
            }
            catch (Exception ex)
            {
                Log.WriteErrorLog("Exception @ CodecConnection(): " + ex.ToString());
            }
        }
        private void getHandle()
        {
            System.Windows.Interop.WindowInteropHelper _interop = new System.Windows.Interop.WindowInteropHelper(this);
            try
            {
                // EnsureHandle must run on the window's own thread. It creates the HWND without
                // showing the window.
                Dispatcher.Invoke(new Action(() =>
                {
                    applicationHandle = _interop.EnsureHandle();
                }));
            }
            catch (Exception ex)
            {
                Log.WriteErrorLog("Exception @ getHandle(): " + ex.ToString());
            }
        }
        private void onMessageRecieved(string message)
        {
            try
            {
                if (string.IsNullOrEmpty(message))
                {
                    Log.WriteErrorLog("onMessageRecieved Codec - empty string received");
                    return;
                }
                // The message format is "<status>|<MAC id>|...", for example
                // "ConnectionSuccess|001A2B3C4D5E". Enum.Parse accepts a member name or a number;
                // an unknown name throws and is only logged.
                string[] messageParts = message.Split('|');
                string msgMAcId = string.Empty;
                if (messageParts.Length > 1)
                {
                    msgMAcId = messageParts[1];
                }
                ConnectionProgressStatus status = (ConnectionProgressStatus)Enum.Parse(typeof(ConnectionProgressStatus), messageParts.GetValue(0).ToString());
                Log.WriteErrorLog("onMessageRecieved Codec, MAC ID: " + msgMAcId + ", status Type: " + status.ToString() + ", protocol : " + messageParts[0]);
                switch (status)
                {
                    // Cancelling authentication ends the process at once, with no fallback to the
                    // classic flow.
                    case ConnectionProgressStatus.AuthenticationCancelled:
                        Environment.Exit(0);
                        break;
                    case ConnectionProgressStatus.WaitingforthePermission:
                        CodecMsgWaitingForRemoteUser();
                        break;
                    case ConnectionProgressStatus.PermissionDenied:
                        CodecMsgConnectionRefused();
                        break;
                    case ConnectionProgressStatus.ConnectionSuccess:
                        // Persists the credentials the performance viewer saved into the XML and
                        // INI before the launcher exits.
                        SyncJsonToXmlCredentials();
                        Environment.Exit(0);
                        break;
                    // Handled like the switch-to-classic statuses below, by relaunching through
                    // the classic flow.
                    case ConnectionProgressStatus.InvalidToken:
                        Log.WriteErrorLog("Received 1016 for Password Change from Performance Viewer - Ignore");
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            InitializeRPCOpener();
                        }));
                        break;
                    // All these statuses fall back to the classic launcher. InitializeRPCOpener
                    // shows windows, so it is sent through the UI dispatcher.
                    case ConnectionProgressStatus.HostNotReady:
                    case ConnectionProgressStatus.BrokerNotReady:
                    case ConnectionProgressStatus.SwitchToRegularAsNoSuchHost:
                    case ConnectionProgressStatus.HostInConnectionStateAsHostOffine:
                    case ConnectionProgressStatus.Codec30TimeOutSwitchToRegular:
                    case ConnectionProgressStatus.CodecWebsocketNotReadySwitchToRegular:
                    case ConnectionProgressStatus.CodecInvalidTokenErrorSwitchToRegular:
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            InitializeRPCOpener();
                        }));
                        break;
                    // Any other status is ignored and the launcher keeps waiting.
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.WriteErrorLog("Exception @ onMessageRecieved : " + ex.ToString());
            }
        }
        public void CodecMsgConnectionRefused()
        {
            try
            {
                // Invoke blocks until the user closes the dialog, and the process ends 10 seconds
                // after that. An exception ends the process too.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    Am.Hide();
                    RPCMessageBox myMessageBox = new RPCMessageBox(this);
                    myMessageBox.txtMessage.Text = ZaldaRio.Properties.strings.String_ConnFailedRemoteRefused;
                    myMessageBox.ShowDialog();
                }));
                Thread.Sleep(10000);
                Log.WriteErrorLog("Closing app launcher CodecMsgConnectionRefused");
                Environment.Exit(0);
            }
            catch (Exception ex)
            {
                Log.WriteErrorLog("E @ CodecMsgConnectionRefused : " + ex.ToString());
                Environment.Exit(0);
            }
        }

        public void CodecMsgWaitingForRemoteUser()
        {
            try
            {
                string strWaitingForRemoteUser = "Waiting for the remote user to respond to the connection request.";
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    Am.TextContent.Margin = new Thickness(-5, 20, 0, 35);
                    Am.TextContent.Width = 250;
                    Am.TextContent.Text = strWaitingForRemoteUser;
                    Am.TextContent.Height = 50;
                    // Text longer than 66 characters is cut to 63 characters plus "...", 66 in
                    // all. The current message is 65 characters long, so it is shown whole. The
                    // tooltip always carries the full text.
                    if (strWaitingForRemoteUser.Length > 66)
                    {
                        Am.TextContent.Text = strWaitingForRemoteUser.Substring(0, 63) + "...";
                    }
                    Am.TextContent.ToolTip = strWaitingForRemoteUser;
                }));
            }
            catch (Exception ex)
            {
                Log.WriteErrorLog("E @ CodecMsgWaitingForRemoteUser : " + ex.ToString());
            }
        }
        public static string PKUsername = string.Empty;
        public static string PKPassword = string.Empty;

        String Setupname = string.Empty;
        /// <summary>
        /// Expects Base64 of UTF-8 text. Null or malformed input returns string.Empty instead of
        /// throwing.
        /// </summary>
        public static string Base64Decode(string base64EncodedData)
        {
            try
            {
                var base64EncodedBytes = System.Convert.FromBase64String(base64EncodedData);
                return System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
            }
            catch (Exception ex) { }
            return string.Empty;
        }

        private static bool IsWindows10()
        {
            var reg = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion");
            string productName = (string)reg.GetValue("ProductName");
            // Matches on the ProductName prefix instead of the version numbers.
            return productName.StartsWith("Windows 10");
        }

        /// <summary>
        /// Returns a Device MAC Address
        /// </summary>
        /// <returns>Mac Address</returns>
        public static string GetMACAddress(string PrevMACID)
        {
            String macAddress = String.Empty;
            string macIdFromPnp = string.Empty, macIdFromGetApi = string.Empty;
            // PrevMACID must not be null, because Trim is called on it. With a previous id, an
            // adapter with exactly that address is preferred; the PNP result, when present, wins
            // over the NetworkInterface scan.
            if (!string.IsNullOrEmpty(PrevMACID.Trim()))
            {
                try
                {
                    // WMI returns only adapters that have both a MAC address and a PNP device id.
                    // A WMI failure falls through to the NetworkInterface scan.
                    ManagementObjectSearcher mos = new ManagementObjectSearcher("Select MACAddress,PNPDeviceID FROM Win32_NetworkAdapter WHERE MACAddress IS NOT NULL AND PNPDeviceID IS NOT NULL");
                    foreach (ManagementObject mo in mos.Get())
                    {
                        /*
                         * Checking whether PCI\ contains or not in the PNPDeviceID Tag.
                         * This is to skip all VMware Virtual Ethernet Adapter Mac ID's, 
                         * which start with mostly 00505(.....)
                         */
                        if (mo["PNPDeviceID"].ToString().Contains(@"PCI\"))
                        {
                            macAddress = mo["MACAddress"].ToString();
                            // Colons are removed; for example "00:1A:2B:3C:4D:5E" becomes
                            // "001A2B3C4D5E", the same form PhysicalAddress.ToString gives.
                            macAddress = macAddress.Replace(":", string.Empty);
                            if (PrevMACID == macAddress)
                            {
                                macIdFromPnp = macAddress;
                                break;
                            }
                            else if (string.IsNullOrEmpty(macIdFromPnp.Trim()))
                                macIdFromPnp = macAddress;
                            macAddress = string.Empty;
                        }
                    }
                }
                catch (Exception ex)
                {
                }
                if (string.IsNullOrEmpty(macAddress.Trim()))
                {
                    NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();
                    foreach (NetworkInterface adapter in nics)
                    {
                        if (macAddress == string.Empty)
                        {
                            IPInterfaceProperties properties = adapter.GetIPProperties();
                            macAddress = adapter.GetPhysicalAddress().ToString();
                            if (PrevMACID == macAddress)
                            {
                                macIdFromGetApi = macAddress;
                                break;
                            }
                            else if (string.IsNullOrEmpty(macIdFromGetApi.Trim()))
                                macIdFromGetApi = macAddress;
                            macAddress = string.Empty;
                        }
                    }
                }

                /* Macid from PNP will have higher prioriy than GetNetworkInterfaces, 
                 * bcos few machines are not returning proper Mac ID like 80Upxxxx.
                 */
                if (!string.IsNullOrEmpty(macIdFromPnp.Trim()))
                {
                    macAddress = macIdFromPnp;
                }
            }
            else
            {
                try
                {
                    ManagementObjectSearcher mos = new ManagementObjectSearcher("Select MACAddress,PNPDeviceID FROM Win32_NetworkAdapter WHERE MACAddress IS NOT NULL AND PNPDeviceID IS NOT NULL");
                    foreach (ManagementObject mo in mos.Get())
                    {
                        /*
                             * Checking whether PCI\ contains or not in the PNPDeviceID Tag.
                             * This is to skip all VMware Virtual Ethernet Adapter Mac ID's, 
                             * which start with mostly 00505(.....)
                             */
                        if (mo["PNPDeviceID"].ToString().Contains(@"PCI\"))
                        {
                            macAddress = mo["MACAddress"].ToString();
                            macAddress = macAddress.Replace(":", string.Empty);
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                }
                if (string.IsNullOrEmpty(macAddress.Trim()))
                {
                    NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();
                    foreach (NetworkInterface adapter in nics)
                    {
                        // An adapter without an address yields an empty string, so the loop keeps
                        // trying interfaces until one gives a non-empty address.
                        if (macAddress == string.Empty)
                        {
                            IPInterfaceProperties properties = adapter.GetIPProperties();
                            macAddress = adapter.GetPhysicalAddress().ToString();

                        }
                    }
                }
            }
            return macAddress;

        }
        private static bool ExecuteURL(string url, ref string result, string postData)
        {
            bool blnRetVal = true;
            try
            {
                // This setting is process-wide and applies to every later ServicePointManager
                // connection as well.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                httpWebRequest.Timeout = 12000;
                httpWebRequest.Method = "POST";
                // ASCII encoding turns non-ASCII characters into '?', so callers must URL-encode
                // postData.
                byte[] data = Encoding.ASCII.GetBytes(postData);
                httpWebRequest.ContentType = "application/x-www-form-urlencoded";
                httpWebRequest.ContentLength = (long)data.Length;
                Stream newStream = httpWebRequest.GetRequestStream();
                newStream.Write(data, 0, data.Length);
                newStream.Close();
                // GetResponse throws WebException for error statuses. Those land in the catch,
                // which leaves result unchanged and returns false.
                var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                if (httpResponse != null && httpResponse.StatusCode == HttpStatusCode.OK)
                {
                    var appSettingsStreamReader = new System.IO.StreamReader(httpResponse.GetResponseStream());
                    result = appSettingsStreamReader.ReadToEnd();
                    // Close response
                    httpResponse.Close();
                    appSettingsStreamReader.Close();
                }
                else
                {
                    httpResponse?.Close();
                    result = "NO INTERNET";
                    blnRetVal = false;
                    Log.WriteErrorLog("Not able to download -- No internet");
                }
            }
            catch (Exception ex)
            {
                blnRetVal = false;
                Log.WriteErrorLog("Exeption in ExecuteURL: " + ex.Message);
            }
            return blnRetVal;
        }
        public string EnterHostKey(string HostDesc, string error, ref bool exit)
        {
            exit = false;
            string sRetVal = string.Empty;
            Window win = new Window { Title = HostDesc, Content = new HostKeyPopUp(HostDesc, error), SizeToContent = SizeToContent.WidthAndHeight, ResizeMode = ResizeMode.NoResize, WindowStyle = WindowStyle.None, WindowStartupLocation = WindowStartupLocation.CenterScreen };
            win.ShowDialog();
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
            return sRetVal;
        }
        public void LauchRPCCoreViewer(String cmdLine)
        {
            Log.WriteErrorLog("CoreViewer Command Line received");
            try
            {
                string RPCPath = string.Empty;
                if (string.IsNullOrEmpty(App.RPCInstallationPath.TrimEnd('\\')))
                {
                    string applicationPath = string.Empty;
                    string programDataPath = string.Empty;
                    applicationPath = System.Environment.ExpandEnvironmentVariables("%ProgramFiles(x86)%");
                    // ExpandEnvironmentVariables leaves an unknown variable as typed, so an
                    // unchanged "%ProgramFiles(x86)%" means the variable does not exist.
                    if (string.IsNullOrEmpty(applicationPath) || applicationPath.Equals("%ProgramFiles(x86)%"))
                    {
                        App.RPCInstallationPath = System.Environment.ExpandEnvironmentVariables("%ProgramW6432%") + @"\RemotePC Viewer\";
                    }
                    else
                    {
                        App.RPCInstallationPath = applicationPath + "\\CalvaBex Viewer\\";
                    }
                    if (!Directory.Exists(App.RPCInstallationPath))
                    {
                        App.RPCInstallationPath = applicationPath + "\\CalvaBex\\";
                    }
                    bool isSystem64 = false;
                    // IntPtr.Size gives the bitness of this process, not of Windows: 8 in a 64-bit
                    // process and 4 in a 32-bit one.
                    if (IntPtr.Size == 4)
                        isSystem64 = false;
                    else if (IntPtr.Size == 8)
                        isSystem64 = true;
                    if (isSystem64)
                    {
                        // A 64-bit process uses the main executable only when all three DLLs are
                        // present, and otherwise the one in the legacy subfolder.
                        if (IsUDPdllsExists())
                        {
                            RPCPath = App.RPCInstallationPath + "RPCCoreViewer.exe";
                        }
                        else
                        {
                            RPCPath = App.RPCInstallationPath + "legacy\\RPCCoreViewer.exe";
                        }
                    }
                    else
                    {
                        RPCPath = App.RPCInstallationPath + "RPCCoreViewer.exe";
                    }
                }
                else
                {
                    bool isSystem64 = false;
                    if (IntPtr.Size == 4)
                        isSystem64 = false;
                    else if (IntPtr.Size == 8)
                        isSystem64 = true;
                    if (isSystem64)
                    {
                        if (IsUDPdllsExists())
                        {
                            RPCPath = App.RPCInstallationPath + "RPCCoreViewer.exe";
                        }
                        else
                        {
                            RPCPath = App.RPCInstallationPath + "legacy\\RPCCoreViewer.exe";
                        }
                    }
                    else
                    {
                        RPCPath = App.RPCInstallationPath + "RPCCoreViewer.exe";
                    }
                }
                if (!String.IsNullOrEmpty(RPCPath))
                {
                    Log.WriteErrorLog("Launch CoreViewer : " + RPCPath);
                    App.viewerProcess = Process.Start(new ProcessStartInfo(RPCPath, cmdLine) { LoadUserProfile = true, UseShellExecute = true });
                    App.bLaunchedClassicCoreViewer = true;
                    Log.WriteErrorLog("CoreViewer Launched Pid : " + App.viewerProcess.Id.ToString());
                }
            }
            catch (Exception ex)
            {
                // A failure to start the viewer ends the whole launcher.
                Am.Close();
                Log.WriteErrorLog("Exception while launching RPCViewer " + ex.ToString());
                Environment.Exit(0);
            }
        }
        public bool IsUDPdllsExists()
        {
            bool isUDPDLLsExist = false;
            try
            {

                String avcodec = App.RPCInstallationPath + @"\avcodec-59.dll"; ;
                String avfilter = App.RPCInstallationPath + @"\avfilter-8.dll";
                String avformat = App.RPCInstallationPath + @"\avformat-59.dll";
                bool isavformat = false;
                bool isavfilter = false;
                bool isavcodec = false;
                if (File.Exists(avcodec))
                {
                    isavcodec = true;
                }
                if (File.Exists(avfilter))
                {
                    isavfilter = true;
                }
                if (File.Exists(avformat))
                {
                    isavformat = true;
                }
                // True only when all three files exist. Any exception counts as missing.
                if (isavcodec && isavfilter && isavformat)
                {
                    isUDPDLLsExist = true;
                }
            }
            catch (Exception ex)
            {

            }
            return isUDPDLLsExist;
        }
        public void GetUserTypeJson()
        {
            try
            {
                string strResult = "";
                IniFile ini = new IniFile("RPCSettings.ini");

                string strparams = string.Empty;
                String strUrl = "https://web1.vendor.example/rpcnew/api/v2/userType";


                strparams = "token=" + System.Web.HttpUtility.UrlEncode(App.ViewerToken) + "&proxy_topic=" + Base64Decode(App.username);
                if (ExecuteURL(strUrl, ref strResult, strparams))
                {
                    Log.WriteErrorLog("result : " + strResult);
                    NewUserTypeJson newUserType = null;
                    user_type_infoJson userTypeInfo = null;
                    if (!string.IsNullOrEmpty(strResult))
                    {
                        // user_type_info is a JSON string inside the JSON response, so it is
                        // deserialized a second time. A parse error leaves the object null and the
                        // related settings untouched.
                        try { newUserType = JsonConvert.DeserializeObject<NewUserTypeJson>(strResult); } catch (Exception ex) { }
                        if (newUserType != null && newUserType.message != null)
                        {
                            string strUserType = string.Empty;
                            if (!string.IsNullOrEmpty(newUserType.message.user_type_info))
                            {
                                try { userTypeInfo = JsonConvert.DeserializeObject<user_type_infoJson>(newUserType.message.user_type_info); } catch (Exception ex) { }
                                if (userTypeInfo != null)
                                {
                                    App.userTypeInfoPerf.plan_desc = userTypeInfo.plan_desc;
                                    App.userTypeInfoPerf.first_name = userTypeInfo.first_name;
                                    App.userTypeInfoPerf.topic = userTypeInfo.topic;
                                    App.userTypeInfoPerf.userType = userTypeInfo.userType;
                                    App.IsUser = false;
                                    // Types compare in lowercase. "user" sets App.IsUser, and "sub
                                    // user" gets the per-feature INI values below. An empty type,
                                    // as when user_type_info is absent, takes the all-enabled
                                    // branch.
                                    strUserType = userTypeInfo.userType.ToLower();
                                    if (userTypeInfo.userType.ToLower() == "user")
                                        App.IsUser = true;
                                    App.IsAllowDeny = "0";
                                    // Only the "enterprise" plan sets allow_deny to "1" in the
                                    // broker message.
                                    if (userTypeInfo.plan_desc.ToLower() == "enterprise")
                                        App.IsAllowDeny = "1";
                                    App.IsFirstName = userTypeInfo.first_name;
                                    ini.Write("FirstName", App.IsFirstName, RPC_INI_SEC_GEN);
                                    App.IsTopic = userTypeInfo.topic;
                                }
                            }
                            if (newUserType.message.userComputerSettings != null)
                            {
                                App.userComputerSettingsPerf.file_transfer = newUserType.message.userComputerSettings.file_transfer;
                                App.userComputerSettingsPerf.remote_reboot = newUserType.message.userComputerSettings.remote_reboot;
                                App.userComputerSettingsPerf.sys_auth = newUserType.message.userComputerSettings.sys_auth;
                                App.userComputerSettingsPerf.remote_print = newUserType.message.userComputerSettings.remote_print;
                                App.userComputerSettingsPerf.enable_concurrent_remote_sessions = newUserType.message.userComputerSettings.concurrent_remote_sessions;
                                App.userComputerSettingsPerf.video_chat_presession = newUserType.message.userComputerSettings.video_chat_presession;
                                App.userComputerSettingsPerf.session_recording = newUserType.message.userComputerSettings.session_recording;
                                // RemoteReboot is written here for every type and may be
                                // overwritten in the branches below.
                                if (newUserType.message.userComputerSettings.remote_reboot == "1")
                                {
                                    ini.Write("RemoteReboot", "1", "WebLauncher");
                                }
                                else
                                {
                                    ini.Write("RemoteReboot", "0", "WebLauncher");
                                }
                                // This only switches Windows authentication on; "0" does not turn
                                // off a value set earlier.
                                if (newUserType.message.userComputerSettings.sys_auth == "1")
                                {
                                    App.hostfeatures.enableWindowsAuthentication = true;
                                    App.hostaccesscontrol.enableWindowsAuthentication = true;
                                }
                                ini.Write("BHS", "1", "WebLauncher");
                                ini.Write("BRI", "1", "WebLauncher");
                                if (strUserType == "sub user")
                                {
                                    // For sub users, a missing file_transfer value counts as
                                    // allowed.
                                    if (!string.IsNullOrEmpty(newUserType.message.userComputerSettings.file_transfer))
                                    {
                                        if (newUserType.message.userComputerSettings.file_transfer.ToString() == "1")
                                        {
                                            ini.Write("FTAllowed", "1", "WebLauncher");
                                            App.FTAllowed = true;
                                        }
                                        else
                                        {
                                            ini.Write("FTAllowed", "0", "WebLauncher");
                                            App.FTAllowed = false;
                                        }
                                    }
                                    else
                                    {
                                        ini.Write("FTAllowed", "1", "WebLauncher");
                                        App.FTAllowed = true;
                                    }
                                    // An empty value leaves the previous INI entry in place.
                                    if (!string.IsNullOrEmpty(newUserType.message.userComputerSettings.concurrent_remote_sessions))
                                    {
                                        ini.Write("concurrent_remote_sessions", newUserType.message.userComputerSettings.concurrent_remote_sessions.ToString(), "WebLauncher");
                                    }
                                    if (!string.IsNullOrEmpty(newUserType.message.userComputerSettings.remote_reboot))
                                    {
                                        ini.Write("RemoteReboot", newUserType.message.userComputerSettings.remote_reboot.ToString(), "WebLauncher");
                                    }
                                    if (!string.IsNullOrEmpty(newUserType.message.userComputerSettings.session_recording))
                                    {
                                        ini.Write("session_recording", newUserType.message.userComputerSettings.session_recording.ToString(), "WebLauncher");
                                    }
                                    if (!string.IsNullOrEmpty(newUserType.message.userComputerSettings.video_chat_presession))
                                    {
                                        ini.Write("video_chat_presession", newUserType.message.userComputerSettings.video_chat_presession.ToString(), "WebLauncher");
                                    }
                                    if (!string.IsNullOrEmpty(newUserType.message.userComputerSettings.remote_print))
                                    {
                                        ini.Write("remote_print", newUserType.message.userComputerSettings.remote_print, "WebLauncher");
                                    }
                                }
                                else
                                {
                                    // Every type other than "sub user" gets all features enabled.
                                    ini.Write("FTAllowed", "1", "WebLauncher");
                                    ini.Write("concurrent_remote_sessions", "1", "WebLauncher");
                                    ini.Write("RemoteReboot", "1", "WebLauncher");
                                    ini.Write("session_recording", "1", "WebLauncher");
                                    ini.Write("video_chat_presession", "1", "WebLauncher");
                                    ini.Write("remote_print", "1", "WebLauncher");
                                    App.FTAllowed = true;
                                }
                            }
                        }
                    }
                }
                else
                {
                    Log.WriteErrorLog("Error getting user type: " + strResult);
                }
            }
            catch (Exception ex)
            {
                Log.WriteErrorLog("E @ GetUserType : " + ex.ToString());
            }
        }
        /// <summary>
        /// Runs on its own thread, started by InitializeRPCOpener once credentials are settled. The
        /// steps, in order: choose LAN or TCP, send the broker message on TCP, write the INI
        /// settings, finish the command line, start the event handlers, launch the core viewer,
        /// then wait for the close signal and exit.
        /// </summary>
        public void WorkThreadFunction()
        {
            try
            {
                IniFile ini = new IniFile("RPCSettings.ini");
                string[] cmd = App.strCmdLine.Split(' ');
                IniFile iniFile = null;

                string strHostDesc = string.Empty;

                strHostDesc = App.HostDescription;


                // A Unicode description is Base64-encoded as UTF-8 before it is used as an INI
                // section and in the event name; for example "Büro" gives "QsO8cm8=".
                if (App.isHostDescUnicode)
                {
                    strHostDesc = Base64Encode(App.HostDescription);
                }

                System.Security.AccessControl.EventWaitHandleSecurity eventWaitHandleSecurity = new System.Security.AccessControl.EventWaitHandleSecurity();
                String strMessageToLogString = TCP_CONNECTION;
                if (!string.IsNullOrEmpty(App._HostPublicIP))
                {
                    string hostPublic = string.Empty;
                    if (App._HostPublicIP.Contains(":"))
                    {
                        // The host IP may carry a port after a colon. Only the part before the
                        // first colon is compared.
                        hostPublic = App._HostPublicIP.Substring(0, App._HostPublicIP.IndexOf(':'));
                    }
                    else
                    {
                        hostPublic = App._HostPublicIP;
                    }
                    string viewerPublic = string.Empty;
                    // The viewer's public IP is read from the INI here, but MessageTo, which fills
                    // that value, runs only after this check. On a first run the value is empty,
                    // so the connection stays TCP without the ":UNATTENDED" suffix.
                    viewerPublic = ini.Read("IP", RPC_INI_SEC_GEN);
                    Log.WriteErrorLog("LAN Enhancement : Host Publp IP : " + hostPublic + " Viewer IP : " + viewerPublic);
                    if (!string.IsNullOrEmpty(viewerPublic) && !string.IsNullOrEmpty(hostPublic))
                    {
                        // Equal public IPs choose LAN and different ones choose TCP. ":UNATTENDED"
                        // is appended only when both addresses were known.
                        if (viewerPublic == hostPublic)
                        {
                            strMessageToLogString = LAN_CONNECTION;
                        }
                        else
                        {
                            strMessageToLogString = TCP_CONNECTION;
                        }
                        strMessageToLogString += ":UNATTENDED";
                        Log.WriteErrorLog("LAN Enhancement : Public IP of Viewer : " + viewerPublic +
                           ", Public IP of Host : " + hostPublic + ", Connection going through : " + strMessageToLogString);
                    }
                    else
                    {
                        Log.WriteErrorLog("LAN Enhancement : Public IP of Viewer is Empty (OR) "
                               + "Public IP of Host is Empty");
                    }
                }
                else
                {
                    Log.WriteErrorLog("LAN Enhancement : Host Public IP is Empty.");
                }
                if (!App.bGetUserTypeCalled)
                {
                    // The user type is fetched in parallel with MessageTo. The flag is true only
                    // when InitializePerformanceViewer already fetched it, and then
                    // App.GetUserTypeThread is never created here. Every later Join must keep this
                    // same guard.
                    App.GetUserTypeThread = new Thread(() => GetUserTypeJson());
                    App.GetUserTypeThread.Start();
                }
                // Contains rather than equality, because the TCP value may carry ":UNATTENDED".
                // Only the TCP flow sends the broker MESSAGE_TO; the LAN flow skips it. Join holds
                // this thread until that message has been sent or has failed.
                if (strMessageToLogString.Contains(TCP_CONNECTION))
                {
                    Log.WriteErrorLog("DEBUG_LOG : Its TCP flow");
                    App.MsgToThread = new Thread(() => MessageTo());
                    App.MsgToThread.Start();
                    App.MsgToThread.Join();
                }

                iniFile = new IniFile("Path.INI");
                iniFile = new IniFile("RPCSettings.ini");
                if (!App.bGetUserTypeCalled)
                {
                    App.GetUserTypeThread.Join();
                }
                // Share scenario: a non-empty owner topic that differs from the username. There,
                // FTAllowed is written only when a best proxy is known; otherwise the value
                // GetUserTypeJson wrote stays.
                if (!App.username.Equals(App.OwnerTopicId) && !string.IsNullOrEmpty(App.OwnerTopicId)) //For ShareDesktop Scenario
                {
                    if (!string.IsNullOrEmpty(App.FirstBestproxy))
                    {
                        if (App.FTAllowed)
                        {
                            iniFile.Write("FTAllowed", "1", "WebLauncher");
                        }
                        else
                        {
                            iniFile.Write("FTAllowed", "0", "WebLauncher");
                        }
                    }
                }
                else // For Personal Scenario
                {
                    iniFile.Write("FTAllowed", "1", "WebLauncher");
                    iniFile.Write("RemoteReboot", "1", "WebLauncher");
                    iniFile.Write("BRI", "1", "WebLauncher");
                    iniFile.Write("BHS", "1", "WebLauncher");
                }
                // This machine's deployment settings are written before the command line is
                // finished and the core viewer starts.
                PopulateFlag12Value();
                // Tokens are appended in this order: connection type, the optional Windows
                // credentials set by InitializeRPCOpener, HOSTDESC_UNICODE, then LAUNCH_WEB. The
                // credentials are added only when both are present.
                App.strCmdLine = App.strCmdLine + " " + strMessageToLogString;
                if (!String.IsNullOrEmpty(PKUsername) && !string.IsNullOrEmpty(PKPassword))
                    App.strCmdLine = App.strCmdLine + " " + PKUsername + " " + PKPassword;


                try
                {
                    Log.WriteErrorLog(App.HostDescription.ToString());

                    string s = string.Empty;
                    s = App.HostDescription;
                    bool encryptionErrorHappened = false;
                    ZaldaRio.Utilities.ConvertToBase64(s, ref encryptionErrorHappened);


                    byte[] data = Encoding.Unicode.GetBytes(s);
                    string hostDescKey = Base64Decode(App.MachineId);
                    Log.WriteErrorLog("Going to Connect Machine MID [" + hostDescKey + "]");
                    IniFileForUnicode programDataIni = new IniFileForUnicode("Path.INI");
                    App.ProgramDataPath = programDataIni.Read("path", "Path");

                    IniFileForUnicode iniFileForUnicode = new IniFileForUnicode("HostDesc.ini");
                    iniFileForUnicode.WriteUnicode("HostDesc", Encoding.Unicode.GetString(data), hostDescKey);
                    Log.WriteErrorLog("After ini updation");
                }
                catch (Exception ex)
                {
                    Log.WriteErrorLog("Exception in writing hostdesc in ini: " + ex.ToString());

                }
                if (App.isHostDescUnicode)
                {
                    App.strCmdLine += " HOSTDESC_UNICODE";
                }
                App.strCmdLine += " LAUNCH_WEB";

                try
                {
                    // Both handler threads start before the core viewer is launched, so their
                    // waits are already in place. They are foreground threads and keep the process
                    // alive until their wait ends or Environment.Exit runs.
                    Thread thHandle1032 = new Thread(new ThreadStart(Event1032Handle));
                    thHandle1032.Start();
                    Log.WriteErrorLog("Started Event1032Handle");
                }
                catch (Exception ex)
                {
                    Log.WriteErrorLog("Event10332Handle exception: " + ex.ToString());
                }
                try
                {
                    Thread thHandle1033 = new Thread(new ThreadStart(Event1033Handle));
                    thHandle1033.Start();
                    Log.WriteErrorLog("Started Event1033Handle");
                }
                catch (Exception ex)
                {
                    Log.WriteErrorLog("Event1033Handle exception: " + ex.ToString());
                }

                Log.WriteErrorLog("HostDesc: " + strHostDesc.ToString());
                // Both values are cleared before the core viewer starts. The values read after the
                // close event can then only come from this session, not from an earlier one for
                // the same host.
                ini.Write("Applauncher_ErrorMessage", "", strHostDesc);
                ini.Write("Applauncher_BlockConenctSeconds", "", strHostDesc);
                bool encryptionError = false;
                string passw = string.Empty;
                string hostName = string.Empty;
                // A missing flag is treated as "0". Only "10" replaces the launch below with the
                // max-connections message.
                if (string.IsNullOrEmpty(App._Flag5))
                {
                    App._Flag5 = "0";
                }
                bool encryptionErrorHappenedHotOSDetail = false;
                string hostOSDetail = string.Empty;
                ZaldaRio.Utilities.ConvertToBase64(App.HostDescription, ref encryptionErrorHappenedHotOSDetail);

                if (encryptionErrorHappenedHotOSDetail)
                {
                    ini.Write("HostOSDetails", App.HostOSVersionDetail, ZaldaRio.Utilities.ConvertToBase64(App.HostDescription, ref encryptionError));
                    encryptionError = false;
                    encryptionError = false;
                    ini.Write("HostOS", App.IsHostOSSet.ToString(), ZaldaRio.Utilities.ConvertToBase64(App.HostDescription, ref encryptionError));
                    encryptionError = false;
                    hostName = ZaldaRio.Utilities.ConvertToBase64(App.HostDescription, ref encryptionError);
                    encryptionError = false;
                    ini.Write("UnicodeHD", "1", Base64Decode(App.MachineId));
                    EncryptPasswords(hostName, ref passw);
                }
                else
                {
                    encryptionError = false;
                    if (ZaldaRio.Utilities.IsSpecialCharacter(App.HostDescription, ref encryptionError))
                    {
                        encryptionError = false;
                        ini.Write("HostOS", App.IsHostOSSet.ToString(), ZaldaRio.Utilities.ConvertToBase64(App.HostDescription, ref encryptionError));
                        ini.Write("UnicodeHD", "1", Base64Decode(App.MachineId));
                        encryptionError = false;
                        ini.Write("UnicodeHD", "1", ZaldaRio.Utilities.ConvertToBase64(App.HostDescription, ref encryptionError));
                        encryptionError = false;
                        ini.Write("HostOSDetails", App.HostOSVersionDetail, ZaldaRio.Utilities.ConvertToBase64(App.HostDescription, ref encryptionError));
                        encryptionError = false;
                    }
                    else
                    {
                        ini.Write("HostOS", App.IsHostOSSet.ToString(), App.HostDescription);
                        ini.Write("HostOSDetails", App.HostOSVersionDetail, App.HostDescription);
                        ini.Write("UnicodeHD", "0", App.HostDescription);
                    }
                    hostName = App.HostDescription;
                    EncryptPasswords(App.HostDescription, ref passw);
                }
                // These three values are always written under the decoded machine id too,
                // whichever branch ran above.
                ini.Write("HostOS", App.IsHostOSSet.ToString(), Base64Decode(App.MachineId));
                ini.Write("UnicodeHD", "1", Base64Decode(App.MachineId));
                ini.Write("HostOSDetails", App.HostOSVersionDetail, Base64Decode(App.MachineId));


                try
                {
                    Log.WriteErrorLog("Loggedinemail: " + App.WebLoggedinUser.ToString());
                    Log.WriteErrorLog("OwnerTopicId: " + App.OwnerTopicId.ToString());
                    string strUserTypebool = App.IsTopic.ToString();
                }
                catch (Exception ex)
                {
                    Log.WriteErrorLog("Exception @ writing ini values: " + ex.ToString());
                }
                try
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        var WindowsTitle = Array.ConvertAll(Process.GetProcessesByName("RPCCoreViewer"), p => p.MainWindowTitle);
                        try
                        {
                            foreach (var item in WindowsTitle)
                            {
                                try
                                {
                                    if (item != null)
                                    {
                                        // Drops the last 11 characters of the title and compares
                                        // the rest with the host description. A title shorter than
                                        // 11 characters throws and is skipped by the catch.
                                        string test = item.Substring(0, item.Length - 11);
                                        Log.WriteErrorLog("Hostdescription: " + App.HostDescription.ToString());
                                        if (test == App.HostDescription.ToString())
                                        {
                                            Application.Current.Dispatcher.Invoke(new Action(() =>
                                            {
                                                Am.Hide();
                                                RPCMessageBox myMessageBox1 = new RPCMessageBox(this);
                                                myMessageBox1.txtMessage.Text = ZaldaRio.Properties.strings.Strings_ConnAlreadyRun;
                                                myMessageBox1.ShowDialog();
                                            }));
                                            // return leaves only this lambda, not
                                            // WorkThreadFunction. After Invoke returns, the worker
                                            // still goes on to create the close event and wait on
                                            // it before the process exits.
                                            return;
                                        }
                                    }
                                }
                                catch (Exception ex)
                                { }
                            }
                        }
                        catch (Exception ex)
                        { }
                        if (App._Flag5 != null && App._Flag5 == "10")
                        {
                            Am.Hide();
                            RPCMessageBox myMessageBox = new RPCMessageBox(this);
                            myMessageBox.Width = 320;
                            myMessageBox.Height = 160;
                            myMessageBox.txtMessage.Width = 290;
                            myMessageBox.txtMessage.Text = ZaldaRio.Properties.strings.Strings_MaxConnReached;
                            myMessageBox.ShowDialog();
                            return;
                        }
                        else
                            LauchRPCCoreViewer(App.strCmdLine);
                    }));
                }
                catch (Exception ex)
                {
                    Log.WriteErrorLog("Exception @ launch/check coreviewer:" + ex.ToString());
                }
                eventWaitHandleSecurity.AddAccessRule(new System.Security.AccessControl.EventWaitHandleAccessRule("Everyone", System.Security.AccessControl.EventWaitHandleRights.FullControl, System.Security.AccessControl.AccessControlType.Allow));
                Log.WriteErrorLog("Host desc: " + strHostDesc.ToString());
                bool isNewlyCreated = false;
                // The event lives in the Global namespace and is manual-reset, so once signalled
                // it stays set for every waiter. WaitOne gives up after 180000 ms (3 minutes). The
                // code after it runs the same way on a timeout as on a signal. The name uses
                // strHostDesc, which is Base64 when the description is Unicode; the 1032 and 1033
                // events use the raw description.
                System.Threading.EventWaitHandle eventWaitHandle = new System.Threading.EventWaitHandle(false, System.Threading.EventResetMode.ManualReset, @"Global\WaitForAppLauncherClose" + strHostDesc, out isNewlyCreated, eventWaitHandleSecurity);
                Log.WriteErrorLog("WaitForAppLauncherClose Wait Event Created value " + isNewlyCreated.ToString());
                eventWaitHandle.WaitOne(180000);
                Log.WriteErrorLog("Got event from CoreViewer WaitForAppLauncherClose closing " + strHostDesc);
                String CloseValue = ini.Read("Applauncher_ErrorMessage", strHostDesc);
                Log.WriteErrorLog("Applauncher_ErrorMessage Value from INI : " + CloseValue.ToString());
                if (!string.IsNullOrEmpty(CloseValue))
                {
                    CloseCheck(CloseValue, strHostDesc);

                }
                // After an authentication failure the process is not ended here. CloseCheck has
                // already shown its message, because each Invoke blocks until its dialog closes.
                if (!App.IsAuthenticationFail)
                    Environment.Exit(0);
            }
            catch (Exception ex)
            {
                Log.WriteErrorLog("error wait for event " + ex.Message.ToString());
                Environment.Exit(0);
            }
        }
        public void EncryptPasswords(string plainPwd, ref string encPwd)
        {
            //Encode
            var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainPwd);
            // Plain Base64 of the UTF-8 bytes, which DecryptPasswords reverses; for example "abc"
            // becomes "YWJj".
            encPwd = System.Convert.ToBase64String(plainTextBytes);
        }

        public void DecryptPasswords(string encPwd, ref string decPwd)
        {
            //Decode
            var base64EncodedBytes = System.Convert.FromBase64String(encPwd);
            // Throws FormatException when encPwd is not valid Base64.
            decPwd = System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
        }

        public void CloseCheck(string value, string hostdesc)
        {
            try
            {
                // Values match exactly and are case-sensitive; an unknown value shows nothing.
                // Every failure value sets App.IsAuthenticationFail, which keeps
                // WorkThreadFunction from exiting.
                switch (value)
                {
                    case "WrongKey":
                        App.IsAuthenticationFail = true;
                        Log.WriteErrorLog("CloseValuecheck event Value: WrongKey");
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            IniFile appLauncherIni = new IniFile("RPCSettings.ini");
                            string secs = appLauncherIni.Read("Applauncher_BlockConenctSeconds", hostdesc);
                            int iValue = 0;
                            bool sVal = int.TryParse(secs, out iValue);
                            // The block length is in whole seconds; for example "125" is shown as
                            // "00:02:05s".
                            string strRetVal = ZaldaRio.Properties.strings.String_TooManyFailedAttempts + " " + TimeSpan.FromSeconds(iValue).ToString() + "s";
                            if (sVal && iValue > 0)
                            {
                                strRetVal = BlockTime(iValue, hostdesc);
                                Log.WriteErrorLog("SRetVal :" + strRetVal);
                                if (iValue > 0)
                                {
                                    // This code already runs on the UI thread, so the nested
                                    // Invoke executes at once.
                                    Application.Current.Dispatcher.Invoke(new Action(() =>
                                    {
                                        Am.Hide();
                                        RPCMessageBox myMessageBox = new RPCMessageBox(this);
                                        myMessageBox.txtMessage.Text = ZaldaRio.Properties.strings.String_TooManyFailedAttempts + " " + TimeSpan.FromSeconds(iValue).ToString() + "s";
                                        myMessageBox.ShowDialog();
                                    }));
                                }
                            }
                            else
                            {
                                // Without a positive block length, the fixed retry message is
                                // shown instead.
                                Am.Hide();
                                RPCMessageBox myMessageBox = new RPCMessageBox(this);
                                myMessageBox.txtMessage.Text = ZaldaRio.Properties.strings.String_InvalidKeyTryAfter2Minutes;
                                myMessageBox.ShowDialog();
                                return;
                            }
                        }));
                        break;
                    case "WrongAuth":
                        App.IsAuthenticationFail = true;
                        Log.WriteErrorLog("CloseValuecheck event Value: WrongAuth");
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            IniFile appLauncherIni = new IniFile("RPCSettings.ini");
                            string secs = appLauncherIni.Read("Applauncher_BlockConenctSeconds", hostdesc);
                            int iValue = 0;
                            bool sVal = int.TryParse(secs, out iValue);
                            string strRetVal = ZaldaRio.Properties.strings.String_TooManyFailedAttempts + " " + TimeSpan.FromSeconds(iValue).ToString() + "s";
                            Am.Hide();
                            RPCMessageBox myMessageBox = new RPCMessageBox(this);
                            myMessageBox.txtMessage.Text = ZaldaRio.Properties.strings.String_InvalidUSerOrPass;
                            myMessageBox.ShowDialog();
                            return;
                        }));
                        break;
                    case "UnableToConnect":
                        App.IsAuthenticationFail = true;
                        Log.WriteErrorLog("CloseValuecheck event Value: UnableToConnect");
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            IniFile appLauncherIni = new IniFile("RPCSettings.ini");
                            string strTempSecs = appLauncherIni.Read("Applauncher_BlockConenctSeconds", hostdesc);
                            int iValue = 0;
                            bool sVal = int.TryParse(strTempSecs, out iValue);
                            string strTempRetVal = ZaldaRio.Properties.strings.String_TooManyFailedAttempts + " " + TimeSpan.FromSeconds(iValue).ToString() + "s";
                            if (sVal && iValue > 0)
                            {
                                BlockTime(iValue, hostdesc);
                                if (iValue > 0)
                                {
                                    Am.Hide();
                                    RPCMessageBox myMessageBox = new RPCMessageBox(this);
                                    myMessageBox.txtMessage.Text = ZaldaRio.Properties.strings.String_TooManyFailedAttempts + " " + TimeSpan.FromSeconds(iValue).ToString() + "s";
                                    myMessageBox.ShowDialog();
                                }
                            }
                            else
                            {

                                Am.Hide();
                                RPCMessageBox myMessageBox = new RPCMessageBox(this);
                                myMessageBox.txtMessage.Text = ZaldaRio.Properties.strings.String_UnableToConnect;
                                myMessageBox.ShowDialog();
                            }
                        }));
                        break;
                    case "Blocked":
                        App.IsAuthenticationFail = true;
                        Log.WriteErrorLog("CloseValuecheck event Value: Blocked");
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            IniFile appLauncherIni = new IniFile("RPCSettings.ini");
                            string secs = appLauncherIni.Read("Applauncher_BlockConenctSeconds", hostdesc);
                            int iValue = 0;
                            bool sVal = int.TryParse(secs, out iValue);
                            string strRetVal = "Too many failed attempts. Try in " + TimeSpan.FromSeconds(iValue).ToString() + "s";
                            if (sVal && iValue > 0)
                            {
                                BlockTime(iValue, hostdesc);
                                if (iValue > 0)
                                {
                                    Am.Hide();
                                    RPCMessageBox myMessageBox = new RPCMessageBox(this);
                                    myMessageBox.txtMessage.Text = ZaldaRio.Properties.strings.String_TooManyFailedAttempts + " " + TimeSpan.FromSeconds(iValue).ToString() + "s";
                                    myMessageBox.ShowDialog();
                                }
                            }
                            else
                            {
                                Am.Hide();
                                RPCMessageBox myMessageBox = new RPCMessageBox(this);
                                myMessageBox.txtMessage.Text = ZaldaRio.Properties.strings.String_FailedAttemptsTryAgain;
                                myMessageBox.ShowDialog();
                            }
                        }));
                        // After the Blocked dialog closes, the worker waits another 10 seconds
                        // before returning.
                        Thread.Sleep(10000);
                        break;
                    case "Success":
                        Log.WriteErrorLog("CloseValuecheck event Value: Success");
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.WriteErrorLog("Close Check exception: " + ex.ToString());
            }


        }
        public string BlockTime(int secs, string HostDescription = "")
        {
            IniFile iniFile = new IniFile("RPCSettings.ini");
            int ss = 0;
            int mm = 0;
            int hh = 0;
            string strRetVal = string.Empty;
            Log.WriteErrorLog("Coreviewer PipeData - BlcokTime in seconds [" + secs.ToString() + "]");
            try
            {


                strRetVal = ZaldaRio.Properties.strings.String_TooManyFailedAttempts + " " + TimeSpan.FromSeconds(secs).ToString() + "s";
                Log.WriteErrorLog("Coreviewer PipeData - BlcokTime Format Message [" + strRetVal + "]");


                double DoubleVal = double.Parse(secs.ToString());
                DateTime addTime = DateTime.Now;
                var result = addTime.AddSeconds(DoubleVal);
                // Stores "<local time when connecting is allowed again>|<message>"; for 90 seconds
                // that is now plus 90 s and "00:01:30s" in the message. The time is formatted with
                // the current culture.
                iniFile.Write("ConnectAllowTime", result.ToString() + "|" + strRetVal.ToString(), HostDescription);

            }
            catch (Exception ex)
            {
                Log.WriteErrorLog("Exception @ BlockTime Parsing [" + ex.ToString() + "]");
                ss = secs % 60;
                secs = secs / 60;
                mm = secs % 60;
                hh = secs / 60;
                strRetVal = ZaldaRio.Properties.strings.String_TooManyFailedAttempts + " " + String.Format("{0:D2}:{1:D2}:{2:D2}", hh, mm, ss) + "s";
                if (!string.IsNullOrEmpty(HostDescription))
                {
                    double DoubleVal = double.Parse(secs.ToString());
                    DateTime addTime = DateTime.Now;
                    var result = addTime.AddSeconds(DoubleVal);
                    iniFile.Write("ConnectAllowTime", result.ToString() + "|" + secs.ToString(), HostDescription);
                }
            }

            return strRetVal;
        }
        public void Event1032Handle()
        {
            try
            {
                IniFile ini = new IniFile("RPCSettings.ini");
                string[] cmd = App.strCmdLine.Split(' ');

                String host = App.HostDescription;
                System.Security.AccessControl.EventWaitHandleSecurity eventWaitHandleSecurity = new System.Security.AccessControl.EventWaitHandleSecurity();

                eventWaitHandleSecurity.AddAccessRule(new System.Security.AccessControl.EventWaitHandleAccessRule("Everyone", System.Security.AccessControl.EventWaitHandleRights.FullControl, System.Security.AccessControl.AccessControlType.Allow));
                bool isNewlyCreated;
                // Waits on an event named with the raw description. When it fires, the refused
                // message is shown, and the process ends 10 seconds after the dialog closes.
                System.Threading.EventWaitHandle eventWaitHandle = new System.Threading.EventWaitHandle(false, System.Threading.EventResetMode.ManualReset, @"Global\SetAppLauncher1032" + host, out isNewlyCreated, eventWaitHandleSecurity);
                Log.WriteErrorLog("Created value 1032" + isNewlyCreated.ToString());
                Log.WriteErrorLog(host);
                eventWaitHandle.WaitOne(180000);
                Log.WriteErrorLog("Got event from CoreViewer WaitForAppLauncher1032Handle" + host);
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    Am.Hide();
                    RPCMessageBox myMessageBox = new RPCMessageBox(this);
                    myMessageBox.txtMessage.Text = ZaldaRio.Properties.strings.String_ConnFailedRemoteRefused;
                    myMessageBox.ShowDialog();
                }));
                Thread.Sleep(10000);
                Log.WriteErrorLog("Closing app launcher 1032Handle" + host);
                Environment.Exit(0);
            }
            catch (Exception ex)
            {
                Log.WriteErrorLog("Event 1032 exception: " + ex.ToString());
                Environment.Exit(0);
            }
        }
        public void Event1033Handle()
        {
            try
            {
                IniFile ini = new IniFile("RPCSettings.ini");
                string[] cmd = App.strCmdLine.Split(' ');

                String host = App.HostDescription;
                System.Security.AccessControl.EventWaitHandleSecurity eventWaitHandleSecurity = new System.Security.AccessControl.EventWaitHandleSecurity();

                eventWaitHandleSecurity.AddAccessRule(new System.Security.AccessControl.EventWaitHandleAccessRule("Everyone", System.Security.AccessControl.EventWaitHandleRights.FullControl, System.Security.AccessControl.AccessControlType.Allow));
                bool isNewlyCreated;
                System.Threading.EventWaitHandle eventWaitHandle = new System.Threading.EventWaitHandle(false, System.Threading.EventResetMode.ManualReset, @"Global\SetAppLauncher1033" + host, out isNewlyCreated, eventWaitHandleSecurity);
                Log.WriteErrorLog("Created value 1033" + isNewlyCreated.ToString());
                Log.WriteErrorLog(host);
                eventWaitHandle.WaitOne(180000);
                Log.WriteErrorLog("got event applauncher WaitForAppLauncher1033Handle" + host);
                // Only updates the status text, then sleeps 10 seconds and ends without exiting
                // the process.
                CodecMsgWaitingForRemoteUser();
                Thread.Sleep(10000);
                Log.WriteErrorLog("App launcher 1033Handle" + host);
            }
            catch (Exception ex)
            {
                Log.WriteErrorLog("Event 1033exception: " + ex.ToString());
            }
        }
        /// <summary>
        /// Tokens appended to the core viewer command line. WorkThreadFunction tests for TCP with
        /// Contains, so suffixes may follow.
        /// </summary>
        public const string LAN_CONNECTION = "GO_LAN";
        public const string TCP_CONNECTION = "GO_TCP";
        public const string UDP_CONNECTION = "GO_UDP";
        public const string RPC_INI_SEC_GEN = "General Settings";
        public static string Base64Encode(string plainText)
        {
            return System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(plainText));
        }
        private bool ExecuteGetURL(string url, ref string result)
        {
            bool blnRetVal = true;
            try
            {
                var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                httpWebRequest.Timeout = 12000;
                httpWebRequest.Method = "GET";
                httpWebRequest.UserAgent = "CalvaBex Windows:" + "7.6.21";
                // Error statuses throw and are caught, so the method returns false with result
                // unchanged.
                var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                if (httpResponse != null)
                {
                    string contentType = httpResponse.ContentType.ToString();
                    bool isContent = false;
                    // Accepts "application/json" with or without spaces around the slash. A 200
                    // response with any other content type is reported as "NO INTERNET".
                    if (contentType.Contains("application / json") || contentType.Contains("application/json"))
                    {
                        isContent = true;
                    }
                    if (httpResponse.StatusCode == HttpStatusCode.OK && isContent == true)
                    {
                        var appSettingsStreamReader = new System.IO.StreamReader(httpResponse.GetResponseStream());
                        result = appSettingsStreamReader.ReadToEnd();
                        // Close response
                        httpResponse.Close();
                        appSettingsStreamReader.Close();
                        blnRetVal = true;
                    }
                    else
                    {
                        httpResponse.Close();
                        result = "NO INTERNET";
                        blnRetVal = false;
                    }
                }
                else
                {
                    result = "NO INTERNET";
                    blnRetVal = false;
                }
            }
            catch (System.Exception)
            {
                blnRetVal = false;
            }
            return blnRetVal;
        }
        private void MessageTo()
        {
            Log.WriteErrorLog("Sending MESSAGE_TO to Host");
            String ipString = "";
            IniFile iniFile = new IniFile("RPCSettings.ini");

            Log.WriteErrorLog("RPC Writing PublicIP 1");
            // The public IP is cached in the INI and looked up only while it is empty: first from
            // the service's own endpoint, then from a plain-text lookup service. Trailing newlines
            // are trimmed.
            if (string.IsNullOrEmpty(iniFile.Read("IP", RPC_INI_SEC_GEN)))
            {
                String tempstr = GetPublicIP();
                Log.WriteErrorLog("RPC Writing PublicIP 2");
                if (!string.IsNullOrEmpty(tempstr))
                {
                    Log.WriteErrorLog("RPC Writing PublicIP ");
                    iniFile.Write("IP", tempstr.Trim('\n'), RPC_INI_SEC_GEN);
                    ipString = iniFile.Read("IP", RPC_INI_SEC_GEN);
                    Log.WriteErrorLog("RPC printing PublicIP " + ipString);
                }
                else
                {
                    try
                    {
                        tempstr = new System.Net.WebClient().DownloadString("http://icanhazip.com/");
                        Log.WriteErrorLog("RPC printing PublicIP 3 " + ipString);
                        if (!string.IsNullOrEmpty(tempstr))
                        {
                            iniFile.Write("IP", tempstr.Trim('\n'), RPC_INI_SEC_GEN);
                            ipString = iniFile.Read("IP", RPC_INI_SEC_GEN);
                        }
                    }
                    catch (Exception ex)
                    {
                        // On failure a fixed address is cached, so later runs skip the lookup
                        // because the value is no longer empty.
                        iniFile.Write("IP", "1.1.1.1", RPC_INI_SEC_GEN);
                        ipString = "1.1.1.1";
                    }
                }
            }
            else
            {
                ipString = iniFile.Read("IP", RPC_INI_SEC_GEN);
            }


            string _check = "0";

            String proxyUrl = string.Empty;
            String proxyIP = string.Empty, proxyPort = string.Empty, proxyUsername = string.Empty, proxyPassword = string.Empty;
            //Using proxy
            string ProxyType = iniFile.Read("proxytype", "Proxy Settings");

            // Proxy settings apply only for types "1" and "2". Without a proxy IP, no proxy URL is
            // passed.
            if (ProxyType == "1" || ProxyType == "2")
            {

                proxyIP = iniFile.Read("proxyip", "Proxy Settings");
                proxyPort = iniFile.Read("proxyport", "Proxy Settings");
                proxyUsername = iniFile.Read("username", "Proxy Settings");
                proxyPassword = iniFile.Read("password", "Proxy Settings");
                if (!string.IsNullOrEmpty(proxyIP))
                {
                    proxyUrl = "http://" + proxyIP + ":" + proxyPort;
                }
            }

            int VersionNo = 0;
            try
            {
                // Dots are removed before parsing; for example "7.6.21" gives 7621. A parse
                // failure leaves 0. The value is used only for the log.
                VersionNo = int.Parse(App.HostVersion.Replace(".", ""));

            }
            catch (Exception ex)
            {
                Log.WriteErrorLog("Exception @ " + ex.ToString());
            }
            Log.WriteErrorLog("HostVersionNo" + VersionNo.ToString());
            _check = "1";
            string brokerServer = Base64Decode(App.BrokerServer);
            var strUrl = string.Empty;
            // There are three URL shapes. Personal use (no owner, or owner equals user) sends only
            // username. With _Flag9 "1" the user stays in username and the owner goes into
            // token_owner. Otherwise the two roles are swapped.
            if (App.username.Equals(App.OwnerTopicId) || string.IsNullOrEmpty(App.OwnerTopicId))
            {
                strUrl = ("wss://" + brokerServer + "/proxy/remotehosts?username=" + Base64Decode(App.username)
                       + "&machine_id=" + GetMACAddress(string.Empty) + "&action=connect"
                       + "&token=" + App.ViewerToken);
            }
            else if (App._Flag9 == "1")
            {
                Log.WriteErrorLog("Share Computer Switch");
                strUrl = ("wss://" + brokerServer + "/proxy/remotehosts?username=" + Base64Decode(App.username)
                       + "&machine_id=" + GetMACAddress(string.Empty) + "&action=connect"
                       + "&token_owner=" + Base64Decode(App.OwnerTopicId)
                       + "&action=connect"
                       + "&token=" + App.ViewerToken);
            }
            else
            {
                strUrl = ("wss://" + brokerServer + "/proxy/remotehosts?username=" + Base64Decode(App.OwnerTopicId)
                       + "&machine_id=" + GetMACAddress(string.Empty) + "&action=connect"
                       + "&token_owner=" + Base64Decode(App.username)
                       + "&action=connect"
                       + "&token=" + App.ViewerToken);
            }

            Log.WriteErrorLog("strUrl:wss " + brokerServer);
            App.WebSocketClient = new WebSocketClient.RPCWebSocketClient(strUrl, proxyUrl, proxyUsername, proxyPassword);
            String isonoff = "0";
            App.ResValue = iniFile.Read("RemoteResolution", Base64Decode(App.MachineId));
            Log.WriteErrorLog("Resolution: " + App.ResValue.ToString());
            // Waits for GetUserTypeJson because the message below uses App.IsFirstName,
            // App.IsAllowDeny and the remote_print INI value, all of which that call sets.
            if (!App.bGetUserTypeCalled)
            {
                App.GetUserTypeThread.Join();
            }
            if (App.WebSocketClient.isConnected)
            {
                Log.WriteErrorLog("Connection Success");
                string systemdata = string.Empty;

                // The first frame from the broker is read before MESSAGE_TO is sent.
                App.WebSocketClient.RecieveDataAsString();

                string _unicode = "1";

                // unicode becomes "2" when VersionCheckForManyToOne reports the host at or above
                // its minimum version, and stays "1" otherwise.
                if (VersionCheckForManyToOne() >= 0)
                {
                    _unicode = "2";
                }

                string cmdLine = null;
                string strHostDescription = string.Empty;
                strHostDescription = App.HostDescription;
                String bnotifypermission = iniFile.Read("remote_print", "WebLauncher");
                // An unset remote_print value counts as "1".
                if (string.IsNullOrEmpty(bnotifypermission))
                {
                    bnotifypermission = "1";
                }
                if (App.isHostDescUnicode)
                {
                    strHostDescription = Base64Encode(App.HostDescription);
                }
                // The description is JSON-escaped because the message is built by string
                // concatenation. The Windows user and password below are escaped the same way.
                strHostDescription = System.Web.HttpUtility.JavaScriptStringEncode(strHostDescription);

                if (App.username.Equals(App.OwnerTopicId) || string.IsNullOrEmpty(App.OwnerTopicId))
                {
                    cmdLine = "{\"message_type\":\"MESSAGE_TO\",\"to_machine_id\":\"" + Base64Decode(App.MachineId) + "\",\"to_username\":\"" + Base64Decode(App.username) + "\",message_details:{\"type\":\"connect\",\"hostdesc\":\"" + strHostDescription + "\",\"conntype\":\"0\",\"viewer_u_desc\":\"" + GetMACAddress(string.Empty) + "\",\"ip\":\"" + ipString + "\",\"issoundenabled\":\"0\",\"viewer_username\":\"\",\"firstname\":\"" + App.IsFirstName + "\",\"viewer_topicid\":\"\",\"pno\":\"2\",\"vproxy\":\"" + App.FirstBestproxy + "\",\"pref\":\"1\",\"rscp\":\"1\",\"icon\":\"2\",\"dnd\":\"1\",\"blk\":\"1\",\"pri\":\"" + bnotifypermission + "\",\"res\":\"1\",\"hostOsname\":\"" + System.Web.HttpUtility.JavaScriptStringEncode(App.hostOSUser) + "\",\"hostOspass\":\"" + System.Web.HttpUtility.JavaScriptStringEncode(App.hostOSPass) + "\", \"res\":\"" + App.ResValue + "\"  ,\"icp\":\"4\", \"video_fmt\":\"" + _check + "\",\"allow_deny\":\"" + App.IsAllowDeny + "\",\"reconnect\":\"0\",\"WinL\":\"1\",\"unicode\":\"" + _unicode + "\",\"RDP\":\"1\"}}";
                }
                else
                {
                    // Differences from the personal message: to_username carries the owner,
                    // viewer_topicid carries the user, pref is "0", and issoundenabled comes from
                    // isonoff.
                    cmdLine = "{\"message_type\":\"MESSAGE_TO\",\"to_machine_id\":\"" + Base64Decode(App.MachineId) + "\",\"to_username\":\"" + Base64Decode(App.OwnerTopicId) + "\",message_details:{\"type\":\"connect\",\"hostdesc\":\"" + strHostDescription + "\",\"conntype\":\"0\",\"viewer_u_desc\":\"" + GetMACAddress(string.Empty) + "\",\"ip\":\"" + ipString + "\",\"issoundenabled\":\"" + isonoff + "\",\"viewer_username\":\"\",\"firstname\":\"" + App.IsFirstName + "\",\"viewer_topicid\":\"" + Base64Decode(App.username) + "\",\"pno\":\"2\",\"vproxy\":\"" + App.FirstBestproxy + "\",\"pref\":\"0\",\"rscp\":\"1\",\"icon\":\"2\",\"dnd\":\"1\",\"blk\":\"1\",\"pri\":\"" + bnotifypermission + "\",\"res\":\"1\",\"hostOsname\":\"" + System.Web.HttpUtility.JavaScriptStringEncode(App.hostOSUser) + "\",\"hostOspass\":\"" + System.Web.HttpUtility.JavaScriptStringEncode(App.hostOSPass) + "\", \"res\":\"" + App.ResValue + "\"  ,\"icp\":\"4\", \"video_fmt\":\"" + _check + "\",\"allow_deny\":\"" + App.IsAllowDeny + "\",\"reconnect\":\"0\",\"WinL\":\"1\",\"unicode\":\"" + _unicode + "\",\"RDP\":\"1\"}}";

                }
                Log.WriteErrorLog("RPC Broadcast sttring sent for " + Base64Decode(App.MachineId));
                App.WebSocketClient.SendData(cmdLine);
                string recv = string.Empty;
                recv = App.WebSocketClient.RecieveDataAsString();
                Log.WriteErrorLog("RPC - Broker response " + recv);
            }
            else
            {
                Log.WriteErrorLog("Connection Failed");
            }
        }
        public static int VersionCheckForManyToOne()
        {
            // Minimum host version by OS type: "6" needs 4.6.0, "2" needs 7.7.10, and all others
            // need 7.6.63. The result is the sign of the comparison, and callers test for >= 0.
            Version minimumVersion = new Version("7.6.63");
            // App.HostVersion must be a valid Version string, or this constructor throws.
            Version hostVersion = new Version(App.HostVersion);
            if (App.HostOSType == "6")
            {
                minimumVersion = new Version("4.6.0");
            }
            else if (App.HostOSType == "2")
            {
                minimumVersion = new Version("7.7.10");
            }
            if (App.HostOSType == "1")
            {
                string[] osVersionParts = App.HostOSVersionDetail.Split('.');
                // For OS type "1" the host OS version must be above 6.0: "6.1" and "10.0" pass,
                // while "6.0" and "5.1" return -1. HostOSVersionDetail needs at least two numeric
                // parts.
                if (int.Parse(osVersionParts[0]) > 5 && (int.Parse(osVersionParts[0]) != 6 || int.Parse(osVersionParts[1]) > 0))
                {
                    Log.WriteErrorLog("HostOS  [" + App.HostOSVersionDetail + " ] " + osVersionParts[0] + " " + osVersionParts[1]);
                }
                else
                {
                    Log.WriteErrorLog("HostOS outside [" + App.HostOSVersionDetail + " ] " + osVersionParts[0] + " " + osVersionParts[1]);
                    return -1;
                }
            }
            return hostVersion.CompareTo(minimumVersion);
        }
        public string GetPublicIP()
        {
            string publicIP = string.Empty;
            try
            {
                string response = string.Empty;
                if (ExecuteGetURL("https://web1.vendor.example/rpcnew/getRemoteIP", ref response))
                {
                    // Expects a JSON object with a "remoteIp" member. Any other shape makes the
                    // cast throw, which returns an empty string.
                    ICollection responseData = new JavaScriptSerializer() { MaxJsonLength = int.MaxValue }.DeserializeObject(response) as ICollection;
                    object remoteIp = new object();
                    if (((Dictionary<string, object>)responseData).TryGetValue("remoteIp", out remoteIp))
                    {
                        publicIP = remoteIp.ToString();
                    }
                }
            }
            catch (Exception)
            {
                publicIP = "";
            }
            return publicIP;
        }
        public void InitializeRPCOpener()
        {
            try
            {
                try
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        var WindowsTitle = Array.ConvertAll(Process.GetProcessesByName("RPCCoreViewer"), p => p.MainWindowTitle);
                        foreach (var item in WindowsTitle)
                        {
                            try
                            {
                                if (item != null)
                                {
                                    string test = item.Substring(0, item.Length - 11);
                                    Log.WriteErrorLog("Hostdescription: " + App.HostDescription.ToString());
                                    if (test == App.HostDescription.ToString())
                                    {
                                        Application.Current.Dispatcher.Invoke(new Action(() =>
                                        {
                                            Am.Hide();
                                            RPCMessageBox myMessageBox1 = new RPCMessageBox(this);
                                            myMessageBox1.txtMessage.Text = ZaldaRio.Properties.strings.Strings_ConnAlreadyRun;
                                            myMessageBox1.ShowDialog();
                                        }));
                                        break;
                                    }
                                }
                            }
                            catch (Exception ex)
                            { }
                        }
                    }));
                }
                catch (Exception ex)
                {
                    Log.WriteErrorLog("Exception @ launch/check coreviewer:" + ex.ToString());
                }
                Am.Show();
                Log.WriteErrorLog("RPC - before CreateCustomProtocol");
                bool isRpcAppInstalled = IsRpcApplicationInstalled();
                bool downloadLatestSetup = true;
                if (isRpcAppInstalled)
                {
                    IniFile ini = new IniFile("Path.INI");
                    App.ProgramDataPath = ini.Read("path", "Path");
                    IniFile appLauncherIni = new IniFile("RPCSettings.ini");
                    // Setupname is a field because the download-completed handler reads it later.
                    if (appLauncherIni.Read("RPCType", RPC_INI_SEC_GEN) == "hybrid")
                    {
                        Setupname = "CalvaBex.exe";
                    }
                    else
                    {
                        Setupname = "CalvaBexViewer.exe";
                    }
                    // Dots are removed before comparing; for example "7.5.2" gives 752. Only an
                    // installed product at or above that value skips the download. The value must
                    // be all digits once the dots are gone; anything else throws into the outer
                    // catch, which ends the launcher.
                    string strThresholdVersion = appLauncherIni.Read("ProductVersion", RPC_INI_SEC_GEN).Replace(".", "");
                    if (!string.IsNullOrEmpty(strThresholdVersion) && Convert.ToInt32(strThresholdVersion) >= 752)
                    {
                        downloadLatestSetup = false;
                    }
                }
                else
                {
                    Setupname = "CalvaBexViewer.exe";
                }
                if (!downloadLatestSetup)
                {
                    IniFile ini = new IniFile("Path.INI");
                    ini = new IniFile("RPCSettings.ini");
                    if (!String.IsNullOrEmpty(App.FirstBestproxy))
                    {
                        ini.Write("WebLauncherFirstBestProxy", App.FirstBestproxy, "RPCAppLauncher");
                        ini.Write("WebLauncherSecondBestProxy", App.Secondbestproxy, "RPCAppLauncher");
                        ini.Write("WebLauncherThirdBestProxy", App.Thirdbestproxy, "RPCAppLauncher");
                        ini.Write("WebLauncherFourthBestProxy", App.Fourthbestproxy, "RPCAppLauncher");
                        ini.Write("WebLauncherFifthBestProxy", App.Fifthbestproxy, "RPCAppLauncher");
                    }
                    #region user Encrypt
                    bool error = false;
                    if (App.isHostDescUnicode)
                    {
                        ini.Write("HostBestProxy1", App.FirstBestproxy, ZaldaRio.Utilities.ConvertToBase64(App.HostDescription, ref error));
                        ini.Write("HostBestProxy2", App.Secondbestproxy, ZaldaRio.Utilities.ConvertToBase64(App.HostDescription, ref error));
                        ini.Write("HostBestProxy3", App.Thirdbestproxy, ZaldaRio.Utilities.ConvertToBase64(App.HostDescription, ref error));
                        ini.Write("HostBestProxy4", App.Fourthbestproxy, ZaldaRio.Utilities.ConvertToBase64(App.HostDescription, ref error));
                        ini.Write("HostBestProxy5", App.Fifthbestproxy, ZaldaRio.Utilities.ConvertToBase64(App.HostDescription, ref error));
                    }
                    else
                    {
                        ini.Write("HostBestProxy1", App.FirstBestproxy, ZaldaRio.Utilities.ConvertToBase64(App.HostDescription, ref error));
                        ini.Write("HostBestProxy2", App.Secondbestproxy, ZaldaRio.Utilities.ConvertToBase64(App.HostDescription, ref error));
                        ini.Write("HostBestProxy3", App.Thirdbestproxy, ZaldaRio.Utilities.ConvertToBase64(App.HostDescription, ref error));
                        ini.Write("HostBestProxy4", App.Fourthbestproxy, ZaldaRio.Utilities.ConvertToBase64(App.HostDescription, ref error));
                        ini.Write("HostBestProxy5", App.Fifthbestproxy, ZaldaRio.Utilities.ConvertToBase64(App.HostDescription, ref error));
                    }
                    #endregion
                    if (App.isHostDescUnicode)
                    {
                        bool encryptionError = false;
                        ini.Write("TokenOwner", Base64Decode(App.username), ZaldaRio.Utilities.ConvertToBase64(App.HostDescription, ref encryptionError));
                        ini.Write("HostOS", App.IsHostOSSet.ToString(), ZaldaRio.Utilities.ConvertToBase64(App.HostDescription, ref encryptionError));
                    }
                    else
                    {
                        bool encryptionError = false;
                        ini.Write("TokenOwner", Base64Decode(App.username), ZaldaRio.Utilities.ConvertToBase64(App.HostDescription, ref encryptionError));
                        ini.Write("HostOS", App.IsHostOSSet.ToString(), ZaldaRio.Utilities.ConvertToBase64(App.HostDescription, ref encryptionError));
                        ini.Write("TokenOwner", Base64Decode(App.username), ZaldaRio.Utilities.ConvertToBase64(App.HostDescription, ref encryptionError));
                        ini.Write("HostOS", App.IsHostOSSet.ToString(), ZaldaRio.Utilities.ConvertToBase64(App.HostDescription, ref encryptionError));
                    }
                    ini.Write("Inactivity", App._InactivityTimeOut, "RPCAppLauncher");
                    ini.Write("EnableLan", "1", "Network Settings");
                    ini.Write("userTopicID", App.username, "WebLauncher");
                    App._result = true; ;

                    // Check whether the host has host key or Windows authentication enabled.
                    if (App.IsHostKeySet.Equals("1") || App.IsWinAuthSet.Equals("1"))
                    {
                        // The animation is hidden while a credential popup may appear, and shown
                        // again before the worker starts.
                        Am.Hide();
                        bool isAuthenticationStored = false;
                        string[] HostConnectionDetails = new string[4];

                        // Store and verify the host key, windows username and password
                        String strRetStoredRem = string.Empty;
                        String s = string.Empty; ;
                        String t = string.Empty;


                        // VerifyStoredCred also clears stale stored values before it reads them,
                        // so what comes back already respects the host's current features.
                        HostConnectionDetails = VerifyStoredCred(App.HostDescription, App.IsHostKeySet, App.IsWinAuthSet); // check whether any host key has been stored on the host description.
                        if (!String.IsNullOrEmpty(HostConnectionDetails[0]) || !string.IsNullOrEmpty(HostConnectionDetails[1]) || !string.IsNullOrEmpty(HostConnectionDetails[2]))
                        {
                            isAuthenticationStored = true;

                        }

                        strRetStoredRem = HostConnectionDetails[0];
                        s = HostConnectionDetails[1];
                        t = HostConnectionDetails[2];
                        
                        // If all options are on (host key, winuser and winpass) and also 
                        // if none of the values are stored, then prompt the popup.

                        string strConsent = string.Empty;
                        // With both features on, the popup appears only when nothing at all is
                        // stored. Each popup variant gets its own consent value: "2" for both, "1"
                        // for host key only, "0" for Windows authentication only.
                        if (App.IsHostKeySet.Equals("1") && App.IsWinAuthSet.Equals("1") && String.IsNullOrEmpty(strRetStoredRem) && String.IsNullOrEmpty(s) && String.IsNullOrEmpty(t))
                        {
                            strConsent = "2";
                            HostKeyPopUp hostKeyPopUp = new HostKeyPopUp(App.HostDescription, string.Empty,
                            strConsent, App.IsHostOSSet);
                            hostKeyPopUp.ShowDialog();
                            if (hostKeyPopUp.DialogResult.Value)
                            {
                                isAuthenticationStored = true;
                                HostConnectionDetails[0] = hostKeyPopUp.NewHostKey;
                                HostConnectionDetails[1] = hostKeyPopUp.NewWinUser;
                                HostConnectionDetails[2] = hostKeyPopUp.NewWinPass;
                                if (hostKeyPopUp.isKeySet)
                                    HostConnectionDetails[3] = "true";
                                else
                                    HostConnectionDetails[3] = "false";
                            }
                        }
                        // if host key is on, windows authentication is off and no host key is stored
                        // then launch the host key popup window.
                        else if (App.IsHostKeySet.Equals("1") && String.IsNullOrEmpty(strRetStoredRem) && App.IsWinAuthSet.Equals("0"))
                        {
                            strConsent = "1";
                            HostKeyPopUp hostKeyPopUp = new HostKeyPopUp(App.HostDescription, string.Empty,
                            strConsent, App.IsHostOSSet);
                            hostKeyPopUp.ShowDialog();
                            if (hostKeyPopUp.DialogResult.Value)
                            {
                                isAuthenticationStored = true;
                                HostConnectionDetails[0] = hostKeyPopUp.NewHostKey;
                                HostConnectionDetails[1] = hostKeyPopUp.NewWinUser;
                                HostConnectionDetails[2] = hostKeyPopUp.NewWinPass;
                                if (hostKeyPopUp.isKeySet)
                                    HostConnectionDetails[3] = "true";
                                else
                                    HostConnectionDetails[3] = "false";
                            }
                        }
                        // if windows authentication is on, host key is off and no windows credentials are stored
                        // then launch the host key popup window.
                        else if (App.IsWinAuthSet.Equals("1") && String.IsNullOrEmpty(s) && String.IsNullOrEmpty(t) && App.IsHostKeySet.Equals("0"))
                        {
                            strConsent = "0";
                            HostKeyPopUp hostKeyPopUp = new HostKeyPopUp(App.HostDescription, string.Empty,
                            strConsent, App.IsHostOSSet);
                            hostKeyPopUp.ShowDialog();
                            if (hostKeyPopUp.DialogResult.Value)
                            {
                                isAuthenticationStored = true;
                                HostConnectionDetails[0] = hostKeyPopUp.NewHostKey;
                                HostConnectionDetails[1] = hostKeyPopUp.NewWinUser;
                                HostConnectionDetails[2] = hostKeyPopUp.NewWinPass;
                                if (hostKeyPopUp.isKeySet)
                                    HostConnectionDetails[3] = "true";
                                else
                                    HostConnectionDetails[3] = "false";
                            }
                        }
                        if (isAuthenticationStored)
                        {
                            // Element 3 is "true" when a host key is available. The key replaces
                            // the third space-separated token of App.strCmdLine, which must
                            // therefore have at least three tokens.
                            if (HostConnectionDetails[3].ToLower() == "true")
                            {
                                string[] cmdLine = App.strCmdLine.Split(' ');
                                Version hostVersionNumber = new Version(App.HostVersion);
                                // Hosts at or above these versions for their OS type get
                                // EncryptHostKey; older hosts get plain Base64 of the UTF-8 key.
                                if ((App.IsHostOSSet == "1" && hostVersionNumber >= new Version("7.6.49")) || (App.IsHostOSSet == "2" && hostVersionNumber >= new Version("7.6.34")))
                                {
                                    ZaldaRio.Utilities.EncryptHostKey(HostConnectionDetails[0], ref cmdLine[2]);
                                }
                                else
                                {
                                    byte[] data = System.Text.Encoding.UTF8.GetBytes(HostConnectionDetails[0]);
                                    cmdLine[2] = System.Convert.ToBase64String(data);
                                }
                                App.strCmdLine = string.Join(" ", cmdLine);
                                Log.WriteErrorLog("PK Value updated in command line");
                            }
                            else
                            {
                                // Without a host key, the key slot carries Base64 of "0000"
                                // ("MDAwMA=="). The Windows credentials travel separately: as
                                // Base64 in PKUsername and PKPassword, which WorkThreadFunction
                                // appends, and as plain text in the broker message.
                                string[] cmdLine = App.strCmdLine.Split(' ');
                                byte[] data = System.Text.Encoding.UTF8.GetBytes("0000");
                                cmdLine[2] = System.Convert.ToBase64String(data);
                                App.strCmdLine = string.Join(" ", cmdLine);
                                PKUsername = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(HostConnectionDetails[1]));
                                PKPassword = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(HostConnectionDetails[2]));
                                App.hostOSUser = HostConnectionDetails[1];
                                App.hostOSPass = HostConnectionDetails[2];
                            }
                        }
                        else
                        {
                            Log.WriteErrorLog("Else Block durin host key" + HostConnectionDetails[0]);
                            // If the popup was dismissed and nothing is stored, the launcher ends
                            // here.
                            Environment.Exit(0);
                        }

                        /* based on HOST key is used or not */
                        ini.Write("ispkdefault", "false", Base64Decode(App.MachineId));
                    }
                    else
                    {
                        ini.Write("ispkdefault", "true", Base64Decode(App.MachineId));
                    }
                    Am.Show();
                    // The worker starts only after the command line and the Windows credentials
                    // are final, because it reads both.
                    Thread initializeThread = new Thread(new ThreadStart(WorkThreadFunction));
                    initializeThread.Start();
                    Log.WriteErrorLog("Started wait for event ");
                    Log.WriteErrorLog("RPC application exist - launched RPCCoreViewer.exe, and exit the RPCAppLauncher.exe ");
                }
                else
                {
                    Log.WriteErrorLog("RPC application not exist - Downloading " + Setupname);
                    // The product is not installed, or is below the threshold. Launching continues
                    // from the download-completed handler after installation.
                    StartDownloadViewerSetup(Setupname);
                }
            }
            catch (Exception ex)
            {
                Am.Close();
                Log.WriteErrorLog("Exception in InitializeRPCOpener" + ex.ToString());
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// Checks whether the hostdescription is present on the list of hostdescriptions stored on Hostdescriptions.xml and verifies the stored CalvaBex host key
        /// and windows username and password.
        /// </summary>
        /// <param name="HostDesc"></param>
        /// <param name="isHostKeySet"></param>
        /// <param name="isWinAuthSet"></param>
        /// <returns>Returns a string array containing the calvabex host key and windows authentication username and password if stored.</returns>
        public string[] VerifyStoredCred(string HostDesc, string isHostKeySet, string isWinAuthSet)
        {
            string[] strcred = new string[4];
            try
            {
                string strPersonalKeyValue = string.Empty;
                string strUsernameKey = HostDesc + "OSUser";
                string strPasswordKey = HostDesc + "OSPass";
                string usernameVal = string.Empty;
                string passwordVal = string.Empty;
                bool credExists = false;

                IniFile iniCreds = new IniFile("RPCSettings.ini");
                // When remember-me is "0", the stored entry is overwritten with empty values
                // before the lookup, so credentials that were not remembered are never reused.
                if (iniCreds.Read("RMValue", HostDesc) == "0")
                {
                    ZaldaRio.ReadWriteHostDetails.AddToHostDescriptionXML(HostDesc, "", "", "");
                }

                // Features switched off on the host clear the matching stored values before
                // reading. For accounts of type "user", the stored host key is kept even when the
                // key feature is off.
                if (isHostKeySet == "0" && !App.IsUser && isWinAuthSet == "0")
                {
                    ZaldaRio.ReadWriteHostDetails.AddToHostDescriptionXML(HostDesc, "", "", "");
                }
                else if (isHostKeySet == "0" && !App.IsUser) // host key feature is off for the connecting machine: delete the stored host key
                {
                    ZaldaRio.ReadWriteHostDetails.DeleteHostDesc(HostDesc, "APC");
                }
                else if (isWinAuthSet == "0") // windows authentication feature is off for the connecting machine: delete the stored windows credentials
                {
                    ZaldaRio.ReadWriteHostDetails.DeleteHostDesc(HostDesc, "AWL");
                }

                Dictionary<string, string> dcHostDescKeyValue = new Dictionary<string, string>();

                ZaldaRio.ReadWriteHostDetails.ReadHostDescriptionsXML(out dcHostDescKeyValue); // read the values from Hostdescriptions.xml

                if (dcHostDescKeyValue.Count > 0)
                {
                    dcHostDescKeyValue.TryGetValue(HostDesc, out strPersonalKeyValue);
                    if (!string.IsNullOrEmpty(strPersonalKeyValue))
                    {
                        strcred[0] = strPersonalKeyValue;
                        credExists = true;
                    }
                    dcHostDescKeyValue.TryGetValue(strUsernameKey, out usernameVal);
                    if (!string.IsNullOrEmpty(usernameVal))
                    {
                        strcred[1] = usernameVal;
                    }
                    dcHostDescKeyValue.TryGetValue(strPasswordKey, out passwordVal);
                    if (!string.IsNullOrEmpty(passwordVal))
                    {
                        strcred[2] = passwordVal;
                    }
                }
                // Element 3 reflects only whether a host key is stored. Elements 1 and 2 stay null
                // when nothing is stored for them.
                if (credExists)
                {
                    strcred[3] = "true";
                }
                else
                {
                    strcred[3] = "false";
                }
                return strcred;
            }
            catch (Exception ex)
            {
                Log.WriteErrorLog("Verify cred exception: " + ex.ToString());
                return strcred;
            }

        }

        private void CreateCustomProtocol()
        {
            try
            {
                Log.WriteErrorLog("CreateCustomProtocol start");
                Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.ClassesRoot;
                // The empty name writes the key's default value. An empty "URL Protocol" value is
                // what Windows looks for to treat the key as a URL scheme handler.
                new ModifyRegistry().Write("", "URL:RPC Protocol", regKey, App.AppLauncherProtocol);
                new ModifyRegistry().Write("URL Protocol", "", regKey, App.AppLauncherProtocol);

                string RPCPath = string.Empty;
                string applicationPath = string.Empty;
                string programDataPath = string.Empty;
                string _keyPath = string.Empty;
                bool isApplicationAvailable = false;

                applicationPath = System.Environment.ExpandEnvironmentVariables("%ProgramFiles(x86)%");

                // Without ProgramFiles(x86), the normal Program Files folder is searched;
                // otherwise the x86 one is. Either way, two product folders are tried in turn.
                if (string.IsNullOrEmpty(applicationPath) || applicationPath.Equals("%ProgramFiles(x86)%"))
                {
                    programDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                    Log.WriteErrorLog("before program files ");
                    Log.WriteErrorLog(programDataPath);
                    Log.WriteErrorLog("after program files ");
                    _keyPath = programDataPath + @"\RemotePC\";
                    if (Directory.Exists(_keyPath))
                    {
                        _keyPath = programDataPath + @"\RemotePC\";
                        RPCPath = _keyPath + "ZaldaRio.exe";
                        if (Directory.Exists(_keyPath))
                        {
                            RPCPath = _keyPath + "ZaldaRio.exe";
                            if (!File.Exists(RPCPath))
                            {
                                Log.WriteErrorLog("Unable to find application path");
                            }
                            else
                            {
                                isApplicationAvailable = true;
                            }

                        }
                    }

                    if (isApplicationAvailable == false)
                    {
                        _keyPath = programDataPath + @"\RemotePC Viewer\";
                        if (Directory.Exists(_keyPath))
                        {
                            RPCPath = _keyPath + "ZaldaRio.exe";
                            if (!File.Exists(RPCPath))
                            {
                                Log.WriteErrorLog("Unable to find application path");
                            }
                            else
                            {
                                isApplicationAvailable = true;
                            }
                        }
                    }
                }
                else // if OS is 64 bit
                {
                    _keyPath = applicationPath + @"\RemotePC\";
                    Log.WriteErrorLog("before program files ");
                    Log.WriteErrorLog(applicationPath);
                    Log.WriteErrorLog("after program files ");
                    if (Directory.Exists(_keyPath))
                    {
                        _keyPath = applicationPath + @"\RemotePC\";
                        RPCPath = _keyPath + "ZaldaRio.exe";
                        if (Directory.Exists(_keyPath))
                        {
                            RPCPath = _keyPath + "ZaldaRio.exe";
                            if (!File.Exists(RPCPath))
                            {
                                Log.WriteErrorLog("Unable to find application path");
                            }
                            else
                            {
                                isApplicationAvailable = true;
                            }
                        }
                    }
                    if (isApplicationAvailable == false)
                    {
                        _keyPath = applicationPath + @"\RemotePC Viewer\";
                        if (Directory.Exists(_keyPath))
                        {
                            RPCPath = _keyPath + "ZaldaRio.exe";
                            if (!File.Exists(RPCPath))
                            {
                                Log.WriteErrorLog("Unable to find application path");
                            }
                            else
                            {
                                isApplicationAvailable = true;
                            }
                        }
                    }
                }

                new ModifyRegistry().Write("", RPCPath, regKey, App.AppLauncherProtocol + "\\DefaultIcon");
                new ModifyRegistry().Write("", "", regKey, App.AppLauncherProtocol + "\\Shell");
                new ModifyRegistry().Write("", "", regKey, App.AppLauncherProtocol + "\\Shell\\Open");
                // "%1" receives the full URL the scheme was opened with.
                new ModifyRegistry().Write("", RPCPath + " %1", regKey, App.AppLauncherProtocol + "\\Shell\\Open\\command");
            }
            catch (Exception ex)
            {
                Log.WriteErrorLog("Exception in CreateCustomProtocol " + ex.ToString());
            }
        }
        private void RemoveCustomProtocol()
        {
            Microsoft.Win32.RegistryKey regKey3 = Microsoft.Win32.Registry.ClassesRoot;
            try
            {
                // Deletes the whole scheme tree. A missing key throws, and that is ignored.
                regKey3.DeleteSubKeyTree(App.AppLauncherProtocol);
            }
            catch (Exception ex)
            {

            }
        }
        public void StartDownloadViewerSetup(String Setupname)
        {
            if (Setupname == "CalvaBexViewer.exe")
            {
                // DownloadURL is stored in the field because a failed download is retried with it.
                // Client_DownloadFileCompleted reads the Setupname field, not this parameter, so
                // both must name the same file in the temp folder.
                DownloadURL = "https://www.vendor.example/downloads/CalvaBexViewer.exe";
            }
            else
            {
                DownloadURL = "https://www.vendor.example/downloads/CalvaBex.exe";
            }
            System.Net.WebClient objWebClient = new System.Net.WebClient();
            Uri uri = new Uri(DownloadURL);
            objWebClient.DownloadProgressChanged += new System.Net.DownloadProgressChangedEventHandler(WebClientDownloadProgressChanged);
            objWebClient.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(Client_DownloadFileCompleted);
            objWebClient.DownloadFileAsync(uri, Path.GetTempPath() + Setupname);
        }
        private void Client_DownloadFileCompleted(Object sender, AsyncCompletedEventArgs e)
        {
            try
            {
                if (e.Error != null)
                {
                    // Handlers are removed before the single retry through BackupForDownload; a
                    // failure there ends the launcher.
                    if (sender is System.Net.WebClient)
                    {
                        (sender as System.Net.WebClient).DownloadFileCompleted -= new System.ComponentModel.AsyncCompletedEventHandler(Client_DownloadFileCompleted);
                        (sender as System.Net.WebClient).DownloadProgressChanged -= new System.Net.DownloadProgressChangedEventHandler(WebClientDownloadProgressChanged);
                    }
                    BackupForDownload(Setupname, DownloadURL);
                    return;
                }
                callOnDownloadComplete(Setupname);
            }
            catch (System.Net.WebException ex)
            {
                Log.WriteErrorLog("WebException in DownloadFile [" + ex.ToString() + "]");
            }
            catch (Exception ex)
            {
                Log.WriteErrorLog("Exception in DownloadFile [" + ex.ToString() + "]");
            }
        }
        public void DownloadGartaZa()
        {
            bool isWin10 = false;
            if (IsWindows10() == true)
                isWin10 = true;

            string tOSName = string.Empty;

            if (isWin10 == false)
            {
                OperatingSystem OS = Environment.OSVersion;
                Version OSver = OS.Version;
                if (OSver.Major == 5)
                {
                    if (OSver.Minor == 0)
                    {
                        tOSName = OSver.Minor.ToString();
                    }
                    else if (OSver.Minor == 1)
                    {
                        tOSName = OSver.Minor.ToString();
                    }

                    isWin10 = false;
                }
                else if (OSver.Major == 6)
                {
                    if (OSver.Minor == 0)
                    {
                        tOSName = OSver.Minor.ToString();
                    }
                    else if (OSver.Minor == 1)
                    {
                        tOSName = OSver.Minor.ToString();
                    }
                    else if (OSver.Minor == 2)
                    {
                        tOSName = OSver.Minor.ToString();
                    }
                    isWin10 = true;
                }
                else if (OSver.Major == 10)
                {
                    if (OSver.Minor == 0)
                    {
                    }
                }
            }
            else
                isWin10 = true;

            // Windows 10 (by registry) or Windows 6.x gets one build, and everything else gets the
            // other. The download's completion goes through callOnDownloadComplete, which ends the
            // process.
            if (isWin10 == true)
            {
                OpenerDownloadUrl = "https://www.vendor.example/downloads/GartaZa/WOM/45/GartaZa.exe";
            }
            else
            {
                OpenerDownloadUrl = "https://www.vendor.example/downloads/GartaZa/WOM/40/GartaZa.exe";
            }

            System.Net.WebClient objWebClient = new System.Net.WebClient();
            objWebClient.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(Client_OPenerDownloadFileCompleted);
            objWebClient.DownloadProgressChanged += new System.Net.DownloadProgressChangedEventHandler(WebClientOPenerDownloadProgressChanged);
            if (!System.IO.Directory.Exists(App.dataPath + "\\GartaZa"))
            {
                System.IO.Directory.CreateDirectory(App.dataPath + "\\GartaZa");
            }

            objWebClient.DownloadFileAsync(new Uri(OpenerDownloadUrl), App.dataPath + "\\GartaZa\\ZaldaRio.exe");
        }
        public void DownloadRPCOpenerFromWeb()
        {
            bool isWin10 = false;
            if (IsWindows10() == true)
                isWin10 = true;

            OpenerDownloadUrl = "https://www.vendor.example/rpcnew/api/opener/setup/download/pull?identifier=YOUR_OPENER_IDENTIFIER&osType=";

            String osType = "Windows NT";
            String osTypeVersion = string.Empty;
            if (isWin10 == false)
            {
                OperatingSystem OS = Environment.OSVersion;
                Version OSver = OS.Version;

                if (OSver.Major == 5)
                {
                    if (OSver.Minor == 0)
                    {
                        osTypeVersion = " 5.0";
                    }
                    else if (OSver.Minor == 1)
                    {
                        osTypeVersion = " 5.1";
                    }

                    else if (OSver.Minor == 2)
                    {
                        osTypeVersion = " 5.2";
                    }
                }
                else if (OSver.Major == 6)
                {
                    if (OSver.Minor == 0)
                    {
                        osTypeVersion = " 6.0";
                    }
                    else if (OSver.Minor == 1)
                    {
                        osTypeVersion = " 6.1";
                    }
                    else if (OSver.Minor == 2)
                    {
                        osTypeVersion = " 6.2";
                    }
                    else if (OSver.Minor == 3)
                    {
                        osTypeVersion = " 6.3";
                    }

                }
                else if (OSver.Major == 10)
                {
                    if (OSver.Minor == 0)
                    {
                        osTypeVersion = " 10.0";
                    }

                }
            }
            else
            {
                osTypeVersion = " 10.0";
            }
            // For example, Windows 6.1 gives "Windows NT 6.1". The Uri escapes the space when the
            // request is built. An unrecognised version sends "Windows NT" alone.
            osType += osTypeVersion;
            OpenerDownloadUrl += osType;


            byte[] body = Encoding.UTF8.GetBytes(osType);
            Log.WriteErrorLog("DownloadRPCOpenerFromWeb  OS version[" + osType + "]");
            System.Net.WebClient objWebClient = new System.Net.WebClient();
            objWebClient.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(Client_OPenerDownloadFileCompleted);
            objWebClient.DownloadProgressChanged += new System.Net.DownloadProgressChangedEventHandler(WebClientOPenerDownloadProgressChanged);
            // CreateDirectory does nothing when the folder already exists.
            System.IO.Directory.CreateDirectory(App.dataPath + "\\GartaZa");
            objWebClient.DownloadFileAsync(new Uri(OpenerDownloadUrl), App.dataPath + "\\GartaZa\\ZaldaRio.exe");
        }
        private void WebClientOPenerDownloadProgressChanged(Object sender, System.Net.DownloadProgressChangedEventArgs e)
        {
            Log.WriteErrorLog("Downloading  " + e.ProgressPercentage.ToString() + " % ");
        }
        private void Client_OPenerDownloadFileCompleted(Object sender, AsyncCompletedEventArgs e)
        {
            try
            {
                // A failed download returns silently without ending the process.
                if (e.Error != null)
                {
                    return;
                }
                else
                {
                    if (sender is System.Net.WebClient)
                    {
                        (sender as System.Net.WebClient).DownloadFileCompleted -= new System.ComponentModel.AsyncCompletedEventHandler(Client_OPenerDownloadFileCompleted);
                        (sender as System.Net.WebClient).DownloadProgressChanged -= new System.Net.DownloadProgressChangedEventHandler(WebClientOPenerDownloadProgressChanged);
                    }
                    // Any name other than the two installer names makes callOnDownloadComplete end
                    // the process after one second.
                    callOnDownloadComplete("ZaldaRio.exe");
                    Log.WriteErrorLog("RPCAppLauncher.exe Downloaded Successfully for protocol!");
                }
            }
            catch (Exception ex)
            {
                Log.WriteErrorLog("Exception in Client_OPenerDownloadFileCompleted [" + ex.ToString() + "]");
                Environment.Exit(0);
            }
        }
        private void callOnDownloadComplete(string exeName)
        {
            try
            {
                if ((exeName == "CalvaBexViewer.exe") || (exeName == "CalvaBex.exe"))
                {
                    Log.WriteErrorLog("Installation Start ");
                    // The installer runs on a new foreground thread. "Installation End" is logged
                    // when that thread starts, not when installation finishes.
                    new Thread(() => InstallCalvaBex(exeName)).Start();
                    Log.WriteErrorLog("Installation End ");
                }
                else
                {
                    Log.WriteErrorLog("RPCAppLauncher Exit!!");
                    Thread.Sleep(1000);
                    Environment.Exit(0);
                }



            }
            catch (Exception ex)
            {

                Log.WriteErrorLog(" Exception in - Client_DownloadFileCompleted" + ex.ToString());
            }
        }
        private void InstallCalvaBex(string exename)
        {
            try
            {
                Log.WriteErrorLog(" Downloaded exe path  " + Path.GetTempPath() + exename);
                if (System.IO.File.Exists(Path.GetTempPath() + exename))
                {
                    string InsPath = Path.GetTempPath() + exename;
                    ProcessStartInfo start = new ProcessStartInfo();
                    start.FileName = Path.GetTempPath() + exename;
                    // Runs the installer without UI and blocks until it exits.
                    start.Arguments = "/SILENT /VERYSILENT /SUPPRESSMSGBOXES /NORESTART /WEB";
                    System.Diagnostics.Process.Start(start).WaitForExit();
                    // Called for its side effect: it reloads App.RPCInstallationPath from the
                    // registry now that the product is installed.
                    IsRpcApplicationInstalled();
                    Log.WriteErrorLog(" Installation Completed - before launching RPC");
                    IniFile ini = new IniFile("Path.INI");
                    ini = new IniFile("RPCSettings.ini");

                    if (!string.IsNullOrEmpty(App.FirstBestproxy))
                    {
                        ini.Write("WebLauncherFirstBestProxy", App.FirstBestproxy, "RPCAppLauncher");
                        ini.Write("WebLauncherSecondBestProxy", App.Secondbestproxy, "RPCAppLauncher");
                    }
                    // Waits 10 seconds after installing before the duplicate-window check and the
                    // launch.
                    Thread.Sleep(10000);
                    try
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            var WindowsTitle = Array.ConvertAll(Process.GetProcessesByName("RPCCoreViewer"), p => p.MainWindowTitle);
                            try
                            {
                                foreach (var item in WindowsTitle)
                                {
                                    try
                                    {
                                        if (item != null && item.Substring(0, item.Length - 11) == App.HostDescription.ToString())
                                        {
                                            Application.Current.Dispatcher.Invoke(new Action(() =>
                                            {
                                                Am.Hide();
                                                RPCMessageBox myMessageBox1 = new RPCMessageBox(this);
                                                myMessageBox1.txtMessage.Text = ZaldaRio.Properties.strings.Strings_ConnAlreadyRun;
                                                myMessageBox1.ShowDialog();
                                            }));
                                            return;
                                        }
                                    }
                                    catch (Exception ex)
                                    { }
                                }
                            }
                            catch (Exception ex)
                            { }
                            if (App._Flag5 != null && App._Flag5 == "10")
                            {
                                Am.Hide();
                                RPCMessageBox myMessageBox = new RPCMessageBox(this);
                                myMessageBox.Width = 320;
                                myMessageBox.Height = 160;
                                myMessageBox.txtMessage.Width = 290;
                                myMessageBox.txtMessage.Text = ZaldaRio.Properties.strings.Strings_MaxConnReached;
                                myMessageBox.ShowDialog();
                                return;
                            }
                            else
                                LauchRPCCoreViewer(App.strCmdLine);
                        }));
                    }
                    catch (Exception ex)
                    {
                        Log.WriteErrorLog("Exception @ launch/check coreviewer:" + ex.ToString());
                    }
                    //added for custom protocol
                    if (App.bCustomProtocol)
                    {
                        Log.WriteErrorLog("Creating CustomProtocol");
                        CreateCustomProtocol();
                    }
                }
                else
                {
                    Log.WriteErrorLog(" Download error in - InstallCalvaBex");
                }
                // Runs even when the installer file was missing. Its completion handler is what
                // ends the process on this path.
                DownloadGartaZa();
            }
            catch (Exception ex)
            {
                Log.WriteErrorLog(" Exception in - InstallCalvaBex" + ex.ToString());
                Environment.Exit(0);
            }
        }
        private void BackupForDownload(string exeName, string DownloadUrl)
        {
            try
            {
                // Process-wide setting, applied before the retry download starts.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

                if (System.IO.Directory.Exists(App.dataPath))
                {
                    if (System.IO.Directory.Exists(App.dataPath + "\\CalvaBex"))
                    {
                        try
                        {
                            if (System.IO.File.Exists(App.dataPath + "\\CalvaBex\\RPCAppLauncherLogFile.txt"))
                            {
                                System.IO.File.Delete(App.dataPath + "\\CalvaBex\\RPCAppLauncherLogFile.txt");
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.WriteErrorLog(" Exception while deleting the  RPCAppLauncherLogFile [" + ex.ToString() + "]");
                        }
                    }
                    else
                    {
                        System.IO.Directory.CreateDirectory(App.dataPath + "\\CalvaBex");
                        System.IO.DirectoryInfo DirInfo = new System.IO.DirectoryInfo(App.dataPath + "\\CalvaBex");
                        System.Security.AccessControl.DirectorySecurity DirSec = System.IO.Directory.GetAccessControl(App.dataPath + "\\CalvaBex");
                        DirSec.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule("Everyone", System.Security.AccessControl.FileSystemRights.FullControl, System.Security.AccessControl.AccessControlType.Allow));
                        System.IO.Directory.SetAccessControl(App.dataPath + "\\CalvaBex", DirSec);
                    }
                }
                else
                {
                    Log.WriteErrorLog(" App.dataPath not exists [" + App.dataPath + "]");
                }
                Uri uri1 = new Uri(DownloadUrl);
                System.Net.WebClient objWebClient1 = new System.Net.WebClient();
                if ((exeName == "CalvaBexViewer.exe") || (exeName == "CalvaBex.exe"))
                {
                    objWebClient1.DownloadProgressChanged += new System.Net.DownloadProgressChangedEventHandler((object send1, System.Net.DownloadProgressChangedEventArgs e1) => WebClientDownloadProgressChanged(send1, e1));
                    objWebClient1.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler((object send1, AsyncCompletedEventArgs e1) =>
                    {
                        if (e1.Error != null)
                        {
                            // A failed backup download ends the launcher. Environment.Exit does
                            // not return, so callOnDownloadComplete runs only after a successful
                            // download.
                            Log.WriteErrorLog(" Backup download failed [" + e1.Error.Message + "]");
                            Environment.Exit(0);
                        }
                        callOnDownloadComplete(exeName);
                    });
                }
                else
                {
                    // Other names go through the opener handlers, which end the process after a
                    // successful download.
                    objWebClient1.DownloadProgressChanged += new System.Net.DownloadProgressChangedEventHandler(WebClientOPenerDownloadProgressChanged);
                    objWebClient1.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(Client_OPenerDownloadFileCompleted);
                }
                objWebClient1.DownloadFileAsync(uri1, Path.GetTempPath() + exeName);
            }
            catch (Exception ex)
            {
                Log.WriteErrorLog(" Exception in - BackupForDownload" + ex.ToString());
                Environment.Exit(0);
            }
        }
        private void WebClientDownloadProgressChanged(Object sender, System.Net.DownloadProgressChangedEventArgs e)
        {
        }
        public bool IsRpcApplicationInstalled()
        {
            bool bretval = false;
            try
            {
                bool isSystem64 = false;
                // IntPtr.Size tells the process bitness. A 64-bit process reads the WOW6432Node
                // view, where 32-bit installers register.
                if (IntPtr.Size == 4)
                    isSystem64 = false;
                else if (IntPtr.Size == 8)
                    isSystem64 = true;
                if (isSystem64) // if 64 bit os
                {

                    #region For CalvaBex
                    string rpcx64Key = @"SOFTWARE\WOW6432Node\CalvaBex";
                    using (var rpcx64RegKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(rpcx64Key))
                    {
                        if (rpcx64RegKey != null)
                        {
                            object swid = rpcx64RegKey.GetValue("InstallPath");
                            if (swid != null)
                            {
                                // InstallPath gets a trailing backslash so file names can be
                                // appended directly. A key without InstallPath counts as not
                                // installed, and the next key is tried.
                                App.RPCInstallationPath = swid + "\\";
                            }
                            if (swid != null)
                            {
                                Log.WriteErrorLog("Application is installed path [" + App.RPCInstallationPath + "]");
                                bretval = true;
                            }
                            else
                            {
                                bretval = false;
                            }
                        }
                    }
                    #endregion
                    #region For CalvaBex Viewer
                    if (bretval == false)
                    {
                        string rpcx64Key1 = @"SOFTWARE\\Wow6432Node\\CalvaBex Viewer";
                        using (var rpcx64RegKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(rpcx64Key1))
                        {
                            if (rpcx64RegKey != null)
                            {
                                object swid = rpcx64RegKey.GetValue("InstallPath");
                                if (swid != null)
                                {
                                    App.RPCInstallationPath = swid + "\\";
                                }
                                if (swid != null)
                                {
                                    Log.WriteErrorLog("Application is installed path [" + App.RPCInstallationPath + "]");
                                    bretval = true;
                                }
                                else
                                {
                                    bretval = false;
                                }
                            }
                        }
                    }
                    #endregion

                }
                else // if 32 bit os
                {
                    #region For CalvaBex
                    string rpcx86Key1 = @"SOFTWARE\\CalvaBex";
                    using (var rpcx86RegKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(rpcx86Key1))
                    {
                        if (rpcx86RegKey != null)
                        {
                            object swid = rpcx86RegKey.GetValue("InstallPath");
                            if (swid != null)
                            {
                                App.RPCInstallationPath = swid + "\\";
                            }
                            if (swid != null)
                            {
                                Log.WriteErrorLog("Application is installed path [" + App.RPCInstallationPath + "]");
                                bretval = true;
                            }
                            else
                            {
                                bretval = false;
                            }
                        }
                    }
                    #endregion
                    #region For CalvaBex Viewer
                    if (bretval == false)
                    {
                        string rpcx86Key2 = @"SOFTWARE\\CalvaBex Viewer";
                        using (var rpcx86RegKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(rpcx86Key2))
                        {
                            if (rpcx86RegKey != null)
                            {
                                object swid = rpcx86RegKey.GetValue("InstallPath");
                                if (swid != null)
                                {
                                    App.RPCInstallationPath = swid + "\\";
                                }
                                if (swid != null)
                                {
                                    Log.WriteErrorLog("Application is installed path [" + App.RPCInstallationPath + "]");
                                    bretval = true;
                                }
                                else
                                {
                                    bretval = false;
                                }
                            }
                        }
                    }
                    #endregion
                }
            }
            catch (Exception ex)
            {
                Log.WriteErrorLog("Exception in IsRpcApplication  [" + ex.ToString() + "]");
            }
            return bretval;
        }
        #region Flag12
        private void PopulateFlag12Value()
        {
            try
            {
                IniFile wlIni = new IniFile("RPCSettings.ini");
                if (!string.IsNullOrEmpty(App.CmdLineArgs.flag12))
                {
                    // Decodes App.CmdLineArgs.flag12 in place, so this must run only once per
                    // launch. A second call would try to Base64-decode the already decoded JSON.
                    App.CmdLineArgs.flag12 = Base64Decode(App.CmdLineArgs.flag12);
                    Log.WriteErrorLog("flag 12 : " + App.CmdLineArgs.flag12);
                    Flag12Class flag12Class = null;
                    try
                    {
                        flag12Class = JsonConvert.DeserializeObject<Flag12Class>(App.CmdLineArgs.flag12);
                    }
                    catch (Exception ex)
                    { }
                    // Invalid JSON leaves flag12Class null, and then nothing is written.
                    if (flag12Class != null)
                    {
                        // Missing fields are written as "0".
                        if (!String.IsNullOrEmpty(flag12Class.bhs))
                        {
                            wlIni.Write("bhs_deploy_insession", flag12Class.bhs, Base64Decode(App.MachineId));
                            wlIni.Write("bhs_deployment", flag12Class.bhs, Base64Decode(App.MachineId));
                        }
                        else
                        {
                            wlIni.Write("bhs_deploy_insession", "0", Base64Decode(App.MachineId));
                            wlIni.Write("bhs_deployment", "0", Base64Decode(App.MachineId));
                        }

                        if (!String.IsNullOrEmpty(flag12Class.rs))
                        {
                            wlIni.Write("rs_deployment", flag12Class.rs, Base64Decode(App.MachineId));
                        }
                        else
                        {
                            wlIni.Write("rs_deployment", "0", Base64Decode(App.MachineId));
                        }

                        if (!String.IsNullOrEmpty(flag12Class.ft))
                        {
                            wlIni.Write("file_transfer", flag12Class.ft, Base64Decode(App.MachineId));
                        }
                        else
                        {
                            wlIni.Write("file_transfer", "0", Base64Decode(App.MachineId));
                        }

                        // ft "2" disables file transfer; any other value, including a missing one,
                        // allows it.
                        if (flag12Class.ft == "2")
                        {
                            wlIni.Write("FTAllowed", "0", Base64Decode(App.MachineId));
                            Log.WriteErrorLog("file_transfervalue = " + flag12Class.ft + " Updating FTAllowed To 0 ");
                        }
                        else
                        {
                            wlIni.Write("FTAllowed", "1", Base64Decode(App.MachineId));
                            Log.WriteErrorLog("file_transfervalue = " + flag12Class.ft + " Updating FTAllowed To 1 ");
                        }


                        if (!String.IsNullOrEmpty(flag12Class.ls))
                        {
                            wlIni.Write("ls_deployment", flag12Class.ls, Base64Decode(App.MachineId));
                        }
                        else
                        {
                            wlIni.Write("ls_deployment", "0", Base64Decode(App.MachineId));
                        }

                        if (!String.IsNullOrEmpty(flag12Class.bri))
                        {
                            wlIni.Write("bri_deployment", flag12Class.bri, Base64Decode(App.MachineId));
                        }
                        else
                        {
                            wlIni.Write("bri_deployment", "0", Base64Decode(App.MachineId));
                        }
                    }
                }
                else
                {
                    // Without flag12, file transfer is allowed and the other keys are cleared. All
                    // keys go under the decoded machine id's section.
                    wlIni.Write("FTAllowed", "1", Base64Decode(App.MachineId));
                    wlIni.Write("bhs_deploy_insession", "", Base64Decode(App.MachineId));
                    wlIni.Write("bhs_deployment", "", Base64Decode(App.MachineId));
                    wlIni.Write("rs_deployment", "", Base64Decode(App.MachineId));
                    wlIni.Write("file_transfer", "", Base64Decode(App.MachineId));
                    wlIni.Write("ls_deployment", "", Base64Decode(App.MachineId));
                    wlIni.Write("bri_deployment", "", Base64Decode(App.MachineId));
                }
            }
            catch (Exception ex)
            {
                Log.WriteErrorLog("E @ Fiag12 parsing [" + ex.ToString() + "][" + App.CmdLineArgs.flag12 + "]");
            }

        }
        #endregion
    }
}
