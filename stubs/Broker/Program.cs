// A stand-in for the broker, the outside server that relays the launcher's requests to the hosts. Written from
// RPCWebSocketClient's and MainWindow.MessageTo's side of the exchange; it serves
// wss://127.0.0.1:<port>/proxy/remotehosts with the certificate localhost.pfx beside it.
using System;
using System.IO;
using System.Linq;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Newtonsoft.Json.Linq;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace Broker
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            WebSocketServer server = Start(int.Parse(args[0]));
            Console.WriteLine("Broker stand-in on wss://127.0.0.1:" + server.Port + "/proxy/remotehosts; Enter stops it.");
            Console.ReadLine();
            server.Stop();
        }

        /// <summary>
        /// Starts the server on the loopback port, with a ping to every connection every few seconds.
        /// </summary>
        public static WebSocketServer Start(int port)
        {
            var server = new WebSocketServer(System.Net.IPAddress.Loopback, port, true);
            server.SslConfiguration.ServerCertificate = new X509Certificate2(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "localhost.pfx"), "");
            server.SslConfiguration.EnabledSslProtocols = SslProtocols.Tls12;
            server.AddWebSocketService<RemoteHosts>("/proxy/remotehosts");
            server.Start();
            WebSocketSessionManager sessions = server.WebSocketServices["/proxy/remotehosts"].Sessions;
            new Thread(() =>
            {
                while (server.IsListening)
                {
                    Thread.Sleep(3000);
                    foreach (string id in sessions.ActiveIDs.ToList())
                    {
                        sessions.PingTo(id);
                    }
                }
            }) { IsBackground = true }.Start();
            return server;
        }
    }

    /// <summary>
    /// A connection, known by its machine_id query value.
    /// </summary>
    public class RemoteHosts : WebSocketBehavior
    {
        public string MachineId => Context.QueryString["machine_id"];

        protected override void OnOpen()
        {
            Send("{\"success_code\":\"202\"}");
            Send(new JObject { ["message_type"] = "CONNECTED", ["machine_id"] = MachineId }.ToString());
        }

        /// <summary>
        /// A MESSAGE_TO goes on to the connection of its to_machine_id; the sender is told it was delivered, or 404.
        /// </summary>
        protected override void OnMessage(MessageEventArgs e)
        {
            JObject message = JObject.Parse(e.Data);
            if ((string)message["message_type"] != "MESSAGE_TO")
            {
                return;
            }
            string to = (string)message["to_machine_id"];
            RemoteHosts target = Sessions.Sessions.OfType<RemoteHosts>().FirstOrDefault(s => s.MachineId == to);
            if (target == null)
            {
                Send("{\"error_code\":\"404\"}");
                return;
            }
            Sessions.SendTo(e.Data, target.ID);
            Send(new JObject { ["message_type"] = "DELIVERED", ["to_machine_id"] = to }.ToString());
        }
    }
}
