/*
 * Runs the Python update stub for a test. Files are written into a temporary data folder, and the
 * stub is started on two free loopback ports, one for HTTP and one for FTP. Start then writes
 * those addresses into the Install's URL and userserver app settings. Stop closes the stub's
 * standard input and waits for it to end. Dispose stops the stub and deletes the data folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace UpdateEngine.Tests
{
    /// <summary>
    /// stubs/updateserver.py started on free ports, serving a data folder that the test writes.
    /// </summary>
    sealed class StubServer : IDisposable
    {
        public readonly string Data = Path.Combine(Path.GetTempPath(), "UpdateData-" + Guid.NewGuid().ToString("N"));
        public readonly int HttpPort = FreePort();
        public readonly int FtpPort = FreePort();
        private Process m_Process;

        public void File(string sPath, string sText)
        {
            // sPath is relative to Data. Any missing folders on the way are created first.
            string sFull = Path.Combine(Data, sPath);
            Directory.CreateDirectory(Path.GetDirectoryName(sFull));
            System.IO.File.WriteAllText(sFull, sText);
        }

        /// <summary>Starts the server and points the install at it.</summary>
        public void Start(Install install)
        {
            string sRoot = Install.Built;
            // Climbs from the build output folder toward the root until a folder containing
            // stubs/updateserver.py is found.
            while (!System.IO.File.Exists(Path.Combine(sRoot, "stubs", "updateserver.py")))
            {
                // BaseDirectory ends with '/'. Without the trim, GetDirectoryName("/a/b/") would
                // return "/a/b" and the loop would stay on the same folder.
                sRoot = Path.GetDirectoryName(sRoot.TrimEnd('/'));
            }
            ProcessStartInfo info = new ProcessStartInfo("/usr/bin/python3",
                string.Format("{0} {1} {2} {3}", Path.Combine(sRoot, "stubs", "updateserver.py"), Data, HttpPort, FtpPort));
            info.UseShellExecute = false;
            info.RedirectStandardInput = true;
            info.RedirectStandardOutput = true;
            m_Process = Process.Start(info);
            // Blocks until the stub writes one line of output, before the install is pointed at
            // it.
            m_Process.StandardOutput.ReadLine();
            install.AppSetting("URL", "http://127.0.0.1:" + HttpPort);
            install.AppSetting("userserver", "127.0.0.1:" + FtpPort);
        }

        public static int FreePort()
        {
            // Port 0 makes the system choose an unused loopback port. The port is read back and
            // then released.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int iPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return iPort;
        }

        public void Stop()
        {
            if (m_Process != null)
            {
                // Closing the stub's standard input is the signal for it to end. Setting the
                // reference to null afterwards makes a second Stop do nothing.
                m_Process.StandardInput.Close();
                m_Process.WaitForExit(10000);
                m_Process = null;
            }
        }

        public void Dispose()
        {
            Stop();
            Directory.Delete(Data, true);
        }
    }
}
