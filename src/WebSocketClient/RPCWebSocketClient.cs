/*
 * Wraps a WebSocketSharp client that connects in its constructor, using TLS 1.0 to 1.2 and an
 * optional proxy. The library's event handlers update isConnected and put binary frames and text
 * messages on two concurrent queues. Callers poll those queues with the two receive methods, which
 * sleep in 100 ms steps. Text status messages carrying code 202 or 404 change the connection state
 * instead of being queued. A ping flag links the message handler to the string reader, which uses
 * it to detect a silent server.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using WebSocketSharp;
using System.Security.Authentication;
namespace WebSocketClient
{
    public class RPCWebSocketClient
    {
        private WebSocket ws = null;
        /// <summary>
        /// Used as a lock only in the binary branch of ws_OnMessage.
        /// </summary>
        private Object _handle = new Object();
        private ConcurrentQueue<Byte[]> _binaryMessageQueue;
        private ConcurrentQueue<string> _textMessageQueue;
        /// <summary>
        /// These public fields are written by the socket's event handlers and read by the polling
        /// loops on the caller's thread.
        /// </summary>
        public bool isConnected = false;
        public bool isPingRevd = false;
        /// <summary>
        /// Counts consecutive 100 ms polls in RecieveDataAsString with no ping seen.
        /// </summary>
        public int pingNotRevdCounter = 0;

        /// <summary>
        /// Raised with a null sender and null arguments when the server reports error 404.
        /// </summary>
        public event EventHandler onDisconnected;

        public RPCWebSocketClient(string url, string urlProxy, string username, string password)
        {
            // Set the TLS version.
            System.Security.Authentication.SslProtocols sslProtocolVersion = SslProtocols.Tls | SslProtocols.Tls11 | SslProtocols.Tls12;

            // Initilize the webSocket object.
            ws = new WebSocket(url);
            if (ws != null)
            {
                _handle = new Object();
                ws.OnOpen += new EventHandler(ws_OnOpen);
                ws.OnMessage += new EventHandler<MessageEventArgs>(ws_OnMessage);
                ws.OnError += new EventHandler<WebSocketSharp.ErrorEventArgs>(ws_OnError);
                ws.OnClose += new EventHandler<CloseEventArgs>(ws_OnClose);

                //We need Control Message
                ws.EmitOnPing = true;

                _binaryMessageQueue = new ConcurrentQueue<Byte[]>();
                _textMessageQueue = new ConcurrentQueue<string>();

                // Set the TLS version.
                ws.SslConfiguration.EnabledSslProtocols = sslProtocolVersion;
                // The proxy is used only when urlProxy is non-null, and the credentials are passed
                // on as given.
                if (urlProxy != null)
                {
                    ws.SetProxy(urlProxy, username, password);
                }
                ws.Connect();
                Thread.Sleep(50);
            }
            else
            {
                isConnected = false;                
            }
        }

        private void ws_OnClose(object sender, CloseEventArgs e)
        {
            isConnected = false;
        }

        private void ws_OnError(object sender, WebSocketSharp.ErrorEventArgs e)
        {
            isConnected = false;
        }
        private void ws_OnMessage(object sender, WebSocketSharp.MessageEventArgs e)
        {
            if (e.IsBinary)
            {
                // The queues are concurrent: a reader tests for a message and takes it in one step.
                lock (_handle)
                {
                    try
                    {
                        //Q it to main receiver
                        if (e.RawData != null)
                        {
                            _binaryMessageQueue.Enqueue(e.RawData);
                        }

                    }
                    catch (Exception)
                    {
                        //ignore this exception for Q
                    }
                }
            }
            else if (e.IsText)
            {
                // Status is found by substring match, so the text must contain the key and the
                // quoted value exactly; any other text is queued for RecieveDataAsString.
                if (e.Data.Contains("\"success_code\":\"202\""))
                {
                    isConnected = true;//Connected successfully
                }
                else if (e.Data.Contains("\"error_code\":\"404\""))
                {
                    isConnected = false;
                    try
                    {
                        // With no subscriber the event is null and the call throws, and the empty
                        // catch absorbs that.
                        onDisconnected(null, null);
                    }
                    catch (Exception t) { }
                }
                else//Q normal control msg
                {
                    _textMessageQueue.Enqueue(e.Data);
                }
            }
            else if (e.IsPing)
            {
                isPingRevd = true;
            }
            return;
        }
        private void ws_OnOpen(object sender, EventArgs e)
        {
            isConnected = true;
        }
        public byte[] RecieveDataAsBinary(int nTimeout = 0)
        {
            byte[] data;
            if (nTimeout > -1)
            {
                //Timeout
                int nCounter = 0;
                // A positive timeout becomes a count of 100 ms sleeps equal to timeout/100, so
                // 2000 gives 20 polls or about 2 s; zero gives 200 polls, about 20 s. A negative
                // timeout skips this branch and waits with no limit.
                nTimeout = nTimeout > 0 ? nTimeout / 100 : 200;
                // With nTimeout 2000 the limit is 20, and the throw comes on the 21st empty poll,
                // after about 2.1 s.
                while (!_binaryMessageQueue.TryDequeue(out data))
                {
                    nCounter++;
                    Thread.Sleep(100);
                    if (nCounter > nTimeout)
                        throw new SocketException();
                }
            }
            else
            {
                while (!_binaryMessageQueue.TryDequeue(out data))
                {
                    Thread.Sleep(100);
                }
            }
            return data;
        }
        /// <summary>
        /// Blocks until a text message arrives and returns it, or returns the string
        /// "ConnectionClosed" once isConnected is false or "Ping Failed..." on a silent server, so
        /// callers must check for these strings.
        /// </summary>
        public string RecieveDataAsString()
        {
            string data;
            while (!_textMessageQueue.TryDequeue(out data))
            {
                if (isConnected)
                {
                    //if the server sends no ping for about two minutes it is considered a connection failure.
                    if (isPingRevd == true)
                    {
                        // Seeing a ping clears both the flag and the counter, so only an unbroken
                        // run of polls without a ping can reach the limit.
                        isPingRevd = false;
                        pingNotRevdCounter = 0;
                    }
                    else

                    {
                        pingNotRevdCounter++;
                        if(pingNotRevdCounter > 1200)
                        {
                            return "Ping Failed...";
                        }
                    }
                    Thread.Sleep(100);
                }
                else
                {
                    return "ConnectionClosed";
                }
            }
            if (_textMessageQueue != null)
            {
                return data;
            }
            else
            {
                return "Reconnect....";
            }
        }

        public bool SendData(string strData)
        {
            // A null argument returns false without sending; any failure in Send reaches the
            // caller only as a new SocketException.
            if (strData == null)
                return false;
            try
            {
                ws.Send(strData);
            }
            catch (Exception e)
            {
                throw new SocketException();
            }
            return true;
        }

        public bool SendData(Byte[] byteData)
        {
            if (byteData == null)
                return false;
            try
            {
                ws.Send(byteData);
            }
            catch (Exception e)
            {
                throw new SocketException();
            }
            return true;
        }

        public void CloseConnection()
        {
            // The flag is cleared here directly rather than left to ws_OnClose.
            ws.Close();
            isConnected = false;
        }


    }

}
