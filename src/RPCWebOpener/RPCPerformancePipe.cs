using System;
using System.IO;
using System.IO.Pipes;
using System.Threading;

namespace RPCWebOpener
{
    /// <summary>
    /// The client of the performance launcher's named pipe: its messages are lines of "&lt;status&gt;|&lt;machine id&gt;".
    /// </summary>
    public class RPCPerformancePipe
    {
        public const string PipeName = "CalvaBexPerformanceWebLauncher";
        public event Action<string> MessageNotify;
        private NamedPipeClientStream pipe;
        private StreamWriter writer;

        /// <summary>
        /// Connects on a thread of its own, then raises MessageNotify for each message until the pipe closes.
        /// </summary>
        public void Start()
        {
            new Thread(() =>
            {
                try
                {
                    pipe = new NamedPipeClientStream(".", PipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
                    pipe.Connect(20000);
                    writer = new StreamWriter(pipe) { AutoFlush = true };
                    App.IsPerformancePipeConnectionSuccess = true;
                    Log.WriteErrorLog("Performance pipe connected");
                    using (StreamReader reader = new StreamReader(pipe))
                    {
                        string message;
                        while ((message = reader.ReadLine()) != null)
                        {
                            MessageNotify?.Invoke(message);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.WriteErrorLog("Exception @ RPCPerformancePipe [" + ex.Message + "]");
                }
            }) { IsBackground = true }.Start();
        }

        public void CancelConnection(string machineId)
        {
            writer.WriteLine((int)ConnectionProgressStatus.AuthenticationCancelled + "|" + machineId);
        }

        public void closePipe()
        {
            pipe?.Dispose();
        }
    }
}
