// Stand-in for the Microsoft.Shell SingleInstance helper, which no package registry serves here:
// the first process holds a named mutex and listens on a named pipe; a later launch sends it its
// command-line arguments and ends, and the first process hands them to the app on its UI thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Windows;

namespace Microsoft.Shell
{
    public interface ISingleInstanceApp
    {
        bool SignalExternalCommandLineArgs(IList<string> args);
    }

    public static class SingleInstance<TApplication> where TApplication : Application, ISingleInstanceApp
    {
        private const int ConnectTimeoutMs = 3000;
        private static readonly object sync = new object();
        private static Mutex mutex;
        private static ManualResetEvent stopListening;
        private static Thread listener;

        /// <summary>True for the first process of this user; a later one sends its arguments there and gets false.</summary>
        public static bool InitializeAsFirstInstance(string uniqueName)
        {
            string id = (uniqueName + "-" + Environment.UserName).Replace('\\', '_');
            lock (sync)
            {
                // The named mutex exists as long as the first process keeps its handle open;
                // not owning it means Cleanup may run on any thread.
                bool createdNew;
                var candidate = new Mutex(false, id, out createdNew);
                if (!createdNew)
                {
                    candidate.Dispose();
                    SendArgs(id, Environment.GetCommandLineArgs());
                    return false;
                }
                mutex = candidate;
                var stop = new ManualResetEvent(false);
                stopListening = stop;
                listener = new Thread(() => Listen(id, stop)) { IsBackground = true, Name = "SingleInstance" };
                listener.Start();
                return true;
            }
        }

        /// <summary>Releases the mutex and stops the listener; safe to call twice or in a later process.</summary>
        public static void Cleanup()
        {
            lock (sync)
            {
                if (mutex == null)
                    return;
                stopListening.Set();
                listener.Join(ConnectTimeoutMs);
                stopListening.Dispose();
                mutex.Dispose();
                mutex = null;
                stopListening = null;
                listener = null;
            }
        }

        private static void SendArgs(string pipeName, string[] args)
        {
            try
            {
                using (var client = new NamedPipeClientStream(".", pipeName, PipeDirection.Out))
                {
                    client.Connect(ConnectTimeoutMs);
                    var writer = new BinaryWriter(client);
                    writer.Write(args.Length);
                    foreach (string arg in args)
                        writer.Write(arg);
                    writer.Flush();
                }
            }
            catch (Exception e) when (e is IOException || e is TimeoutException || e is UnauthorizedAccessException)
            {
                // The first process is not listening (e.g. it is closing): nothing to tell it.
            }
        }

        private static void Listen(string pipeName, WaitHandle stop)
        {
            try
            {
                while (true)
                {
                    using (var server = new NamedPipeServerStream(pipeName, PipeDirection.In, 1,
                        PipeTransmissionMode.Byte, PipeOptions.Asynchronous))
                    {
                        IAsyncResult connecting = server.BeginWaitForConnection(null, null);
                        if (WaitHandle.WaitAny(new[] { connecting.AsyncWaitHandle, stop }) == 1)
                            return; // Cleanup: disposing the server ends the pending wait
                        try
                        {
                            server.EndWaitForConnection(connecting);
                            var reader = new BinaryReader(server);
                            int count = reader.ReadInt32();
                            var args = new List<string>(count);
                            for (int i = 0; i < count; i++)
                                args.Add(reader.ReadString());
                            Deliver(args);
                        }
                        catch (IOException)
                        {
                            // A broken message: drop it and wait for the next launch.
                        }
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ObjectDisposedException)
            {
                // The pipe cannot be served: later launches then just end without being heard.
            }
        }

        private static void Deliver(IList<string> args)
        {
            var app = Application.Current as TApplication;
            if (app == null)
                return; // no application yet (or any more): ignore the message
            app.Dispatcher.BeginInvoke(new Action(() => app.SignalExternalCommandLineArgs(args)));
        }
    }
}
