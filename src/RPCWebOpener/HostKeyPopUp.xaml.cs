using System.Windows;
using ZaldaRio;

namespace RPCWebOpener
{
    /// <summary>
    /// Asks for the host key (consent "1"), the Windows credentials ("0") or both ("2").
    /// </summary>
    public partial class HostKeyPopUp : Window
    {
        public string NewHostKey = string.Empty;
        public string NewWinUser = string.Empty;
        public string NewWinPass = string.Empty;
        public bool isKeySet;
        private readonly string hostDesc;

        public HostKeyPopUp(string hostDesc, string error, string consent = "1", string hostOS = "1")
        {
            InitializeComponent();
            this.hostDesc = hostDesc;
            Title = hostDesc;
            txtHeader.Text = "Connect to " + hostDesc;
            if (!string.IsNullOrEmpty(error))
            {
                txtError.Text = error;
                txtError.Visibility = Visibility.Visible;
            }
            // Consent "0" hides the key and "1" hides the credentials; any other value, such as
            // "2", shows both.
            pnlHostKey.Visibility = consent == "0" ? Visibility.Collapsed : Visibility.Visible;
            pnlWinCredentials.Visibility = consent == "1" ? Visibility.Collapsed : Visibility.Visible;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            NewHostKey = pwdHostKey.Password;
            NewWinUser = txtWinUser.Text;
            NewWinPass = pwdWinPass.Password;
            // Only the key field decides this; Windows credentials alone leave isKeySet false.
            isKeySet = !string.IsNullOrEmpty(NewHostKey);
            string remember = chkRemember.IsChecked == true ? "1" : "0";
            // When remember is ticked, only the parts that were filled in are stored, each in a
            // call that passes null for the other.
            if (remember == "1")
            {
                if (!string.IsNullOrEmpty(NewWinUser) || !string.IsNullOrEmpty(NewWinPass))
                {
                    ReadWriteHostDetails.AddToHostDescriptionXML(hostDesc, null, NewWinUser, NewWinPass);
                }
                if (isKeySet)
                {
                    ReadWriteHostDetails.AddToHostDescriptionXML(hostDesc, NewHostKey, null, null);
                }
            }
            // The remember choice is recorded even when it is "0": in the RM XML and in the INI
            // section named by the host description.
            ReadWriteHostDetails.AddToHostDescriptionRMXML(hostDesc, remember);
            new IniFile("RPCSettings.ini").Write("RMValue", remember, hostDesc);
            // Setting DialogResult closes a window shown with ShowDialog, and ShowDialog returns
            // this value.
            DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
