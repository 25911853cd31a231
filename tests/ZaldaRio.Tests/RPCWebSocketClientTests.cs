using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using WebSocketClient;
using WebSocketSharp.Server;
using Xunit;

namespace ZaldaRio.Tests
{
    /// <summary>
    /// The broker client against the stand-in broker, started on a free loopback port.
    /// </summary>
    public class RPCWebSocketClientTests : IDisposable
    {
        private readonly WebSocketServer broker;
        private readonly string url;

        public RPCWebSocketClientTests()
        {
            // Port 0 makes the OS pick a free loopback port; the listener is stopped at once so
            // the broker can bind that same port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            broker = Broker.Program.Start(port);
            // machine_id is left empty here and Connect appends one per client, so every client in
            // a test shares the same broker.
            url = "wss://127.0.0.1:" + port + "/proxy/remotehosts?username=user&action=connect&token=t&machine_id=";
        }

        public void Dispose()
        {
            broker.Stop();
        }

        private RPCWebSocketClient Connect(string machineId)
        {
            var client = new RPCWebSocketClient(url + machineId, null, null, null);
            Assert.True(WaitFor(() => client.isConnected));
            // The first message a client receives must name its own machine id, which shows the
            // broker has registered it.
            Assert.Contains(machineId, client.RecieveDataAsString());
            return client;
        }

        /// <summary>
        /// Polls every 50 ms for up to 10 s and checks the condition once more, so one that turns
        /// true right at the deadline still passes.
        /// </summary>
        private static bool WaitFor(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition() && watch.ElapsedMilliseconds < 10000)
            {
                Thread.Sleep(50);
            }
            return condition();
        }

        [Fact]
        public void MessageToReachesTheHostAndTheViewerHearsItWasDelivered()
        {
            RPCWebSocketClient host = Connect("HOST1");
            RPCWebSocketClient viewer = Connect("VIEWER1");

            string request = "{\"message_type\":\"MESSAGE_TO\",\"to_machine_id\":\"HOST1\",\"to_username\":\"user\",message_details:{\"type\":\"connect\"}}";
            Assert.True(viewer.SendData(request));

            // The host must get the viewer's request unchanged, byte for byte.
            Assert.Equal(request, host.RecieveDataAsString());
            Assert.Contains("DELIVERED", viewer.RecieveDataAsString());
            viewer.CloseConnection();
            host.CloseConnection();
        }

        [Fact]
        public void MessageToAnAbsentMachineDisconnects()
        {
            RPCWebSocketClient viewer = Connect("VIEWER2");
            bool disconnected = false;
            viewer.onDisconnected += (s, e) => disconnected = true;

            viewer.SendData("{\"message_type\":\"MESSAGE_TO\",\"to_machine_id\":\"NOBODY\"}");

            // With no such target machine, the next receive returns the text "ConnectionClosed"
            // rather than throwing.
            Assert.Equal("ConnectionClosed", viewer.RecieveDataAsString());
            Assert.False(viewer.isConnected);
            Assert.True(disconnected);
            viewer.CloseConnection();
        }

        [Fact]
        public void BinaryWaitEndsAfterItsTimeoutAndPingsAreSeen()
        {
            RPCWebSocketClient viewer = Connect("VIEWER3");
            // A null string is refused and reported as false.
            Assert.False(viewer.SendData((string)null));

            var watch = Stopwatch.StartNew();
            Assert.Throws<SocketException>(() => viewer.RecieveDataAsBinary(2000));
            // 2000 ms timeout; the 1500–3500 ms window allows for timer and scheduling slack.
            Assert.InRange(watch.ElapsedMilliseconds, 1500, 3500);

            Assert.True(WaitFor(() => viewer.isPingRevd));
            viewer.CloseConnection();
        }
    }
}
