/*
 * Uploads a firmware file over FTP, both to a pyftpdlib server started on this machine and to a
 * port where nothing listens. The successful case waits on the state's completion event, then
 * checks its status, its progress, that no exception was recorded and that the bytes arrived
 * unchanged. The failing case expects Failed with an exception set. Each test works in its own
 * temporary folder and deletes it at the end.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace RednetControl.Tests
{
    /// <summary>
    /// The copy of a firmware file to a device, as FirmwareUpdater.CopyFtpFile starts it, against an
    /// FTP server on this machine (Debian's python3-pyftpdlib) that takes the user and password
    /// Upload sends.
    /// </summary>
    public class FirmwareUploadTests
    {
        static int FreePort()
        {
            // Binding to port 0 makes the system pick an unused port; it is read back and the
            // listener is stopped so the server can bind it.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "rnc-" + Guid.NewGuid().ToString("N"));
            // The FTP root is this folder, and the upload URL writes into its tmp subfolder, which
            // must already exist.
            Directory.CreateDirectory(Path.Combine(folder, "tmp"));
            return folder;
        }

        [Fact]
        public void UploadCopiesTheFileWholeToTheDevicesTmpFolder()
        {
            string root = NewFolder();
            byte[] firmware = new byte[100000];
            // A fixed seed gives the same 100000 bytes on every run.
            new Random(7).NextBytes(firmware);
            string source = Path.Combine(root, "update.dnt");
            File.WriteAllBytes(source, firmware);

            int port = FreePort();
            ProcessStartInfo start = new ProcessStartInfo("/usr/bin/python3",
                "-m pyftpdlib -i 127.0.0.1 -p " + port + " -w -d " + root + " -u root -P FTP_PASSWORD_PLACEHOLDER");
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.RedirectStandardError = true;
            using (Process server = Process.Start(start))
            {
                // Reading the redirected output keeps the server from stalling once its output
                // pipe fills.
                server.BeginOutputReadLine();
                server.BeginErrorReadLine();
                try
                {
                    // Polls every 100 ms until the server accepts a connection. Once tries reaches
                    // 100 the filter no longer matches, so the SocketException ends the test after
                    // about ten seconds.
                    for (int tries = 0; ; tries++)
                    {
                        try { new TcpClient("127.0.0.1", port).Close(); break; }
                        catch (SocketException) when (tries < 100) { Thread.Sleep(100); }
                    }

                    FtpState state = AsynchronousFtpUpLoader.Upload(source, "ftp://127.0.0.1:" + port + "/tmp/update.dnt");

                    // WaitOne returns false after 30 seconds if the upload never signals
                    // completion.
                    Assert.True(state.OperationComplete.WaitOne(30000));
                    Assert.Null(state.OperationException);
                    Assert.Equal(FtpState.FtpStatus.Completed, state.Status);
                    Assert.Equal(100, state.PercentWritten);
                    Assert.Equal(firmware, File.ReadAllBytes(Path.Combine(root, "tmp", "update.dnt")));
                }
                finally
                {
                    // Runs even when an assertion fails, so no server process or temporary folder
                    // is left behind.
                    server.Kill();
                    Directory.Delete(root, true);
                }
            }
        }

        [Fact]
        public void UploadToAPortWithNoServerEndsFailed()
        {
            string root = NewFolder();
            string source = Path.Combine(root, "update.dnt");
            File.WriteAllBytes(source, new byte[10]);

            FtpState state = AsynchronousFtpUpLoader.Upload(source, "ftp://127.0.0.1:" + FreePort() + "/tmp/update.dnt");

            Assert.True(state.OperationComplete.WaitOne(30000));
            Assert.Equal(FtpState.FtpStatus.Failed, state.Status);
            Assert.NotNull(state.OperationException);
            Directory.Delete(root, true);
        }
    }
}
