using System;
using System.Windows;
using Newtonsoft.Json;

namespace RPCWebOpener
{
    /// <summary>
    /// The progress window shown while the launcher connects.
    /// </summary>
    public partial class AnimationWindow : Window
    {
        public AnimationWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sends the host a cancel of the pending connect, in the MESSAGE_TO form of MainWindow.MessageTo.
        /// </summary>
        public void CancelMessageTo()
        {
            try
            {
                string toUsername = App.username.Equals(App.OwnerTopicId) || string.IsNullOrEmpty(App.OwnerTopicId) ? App.username : App.OwnerTopicId;
                App.WebSocketClient.SendData(JsonConvert.SerializeObject(new
                {
                    message_type = "MESSAGE_TO",
                    to_machine_id = MainWindow.Base64Decode(App.MachineId),
                    to_username = MainWindow.Base64Decode(toUsername),
                    message_details = new { type = "cancel", hostdesc = App.isHostDescUnicode ? MainWindow.Base64Encode(App.HostDescription) : App.HostDescription, viewer_u_desc = MainWindow.GetMACAddress(string.Empty) }
                }));
                Log.WriteErrorLog("Cancel sent for " + MainWindow.Base64Decode(App.MachineId));
            }
            catch (Exception ex)
            {
                Log.WriteErrorLog("Exception @ CancelMessageTo [" + ex.ToString() + "]");
            }
        }
    }
}
