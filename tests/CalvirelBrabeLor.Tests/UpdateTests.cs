/*
 * Runs the update client end to end against a local HTTP server started from UpdateServer.exe in a
 * separate AppDomain, with a temporary folder as the server's argument. The domain's config file
 * points update_host at a chosen loopback port. A Client created in that domain calls
 * SoftwareUpdate there and blocks until its events fire. The facts cover version comparison across
 * setup file names, reuse of a local installer of matching length, a download over a partial
 * leftover, an unanswered host, and the response parser. Each test gets a new folder and starts
 * with no setup files in the update directory, and Dispose unloads the domain and deletes the
 * folder.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Calvirel.BrabeLor.Common;
using Calvirel.BrabeLor.Update;
using Microsoft.CSharp;
using Xunit;

namespace Calvirel.BrabeLor.Tests
{
    public class UpdateTests : IDisposable
    {
        /// <summary>
        /// A new GUID for each test instance keeps one run's folder apart from leftovers of
        /// another.
        /// </summary>
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "UpdateTests" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// StartProgram sets this, and only the last domain it created is kept for Dispose to
        /// unload.
        /// </summary>
        private AppDomain m_program;

        /// <summary>
        /// Drives the program's SoftwareUpdate inside the program's domain and waits for its events.
        /// </summary>
        public class Client : MarshalByRefObject
        {
            /// <summary>
            /// One event serves both the state callback and download completion, so Check and
            /// Download each wait for whichever signal comes next; an AutoResetEvent resets itself
            /// after releasing one wait.
            /// </summary>
            private readonly AutoResetEvent m_event = new AutoResetEvent(false);
            /// <summary>
            /// This is nullable so that Check can return null when no state event arrives before
            /// the timeout.
            /// </summary>
            private SoftwareUpdateState? m_state;
            private double m_percentage;

            public Exception Error { get; private set; }
            public SoftwareUpdate.DownloadState State { get { return SoftwareUpdate.GetInstance().State; } }

            public Client()
            {
                // The handlers run in the program's domain and only record values for the waiting
                // calls; an error state also sets the event, so a failed download stops Download's
                // wait early.
                SoftwareUpdate.GetInstance().SoftwareUpdateEvent += (sender, state, ex) => { m_state = state; Error = ex; m_event.Set(); };
                // Only a report of 100 or more releases the wait, and lower progress just updates
                // the value that Download returns.
                SoftwareUpdate.GetInstance().DownloadProgressChanged += (sender, percentage) => { m_percentage = percentage; if (percentage >= 100) m_event.Set(); };
            }

            public SoftwareUpdateState? Check()
            {
                // The state is cleared first so that a state left by an earlier check is not taken
                // as this check's answer.
                m_state = null;
                SoftwareUpdate.GetInstance().Start();
                // The result of the wait is ignored, so on timeout the method returns whatever
                // state has been set, possibly null.
                m_event.WaitOne(20000);
                return m_state;
            }

            public double Download()
            {
                SoftwareUpdate.GetInstance().DownloadSoftwareUpdate();
                // The last reported percentage is returned even if the wait timed out or ended on
                // an error.
                m_event.WaitOne(20000);
                return m_percentage;
            }
        }

        public UpdateTests()
        {
            Directory.CreateDirectory(m_folder);
            // Check also looks for local installers in this shared directory, so setup files left
            // by earlier tests are removed first.
            foreach (string file in Directory.GetFiles(Constants.GetUpdateDirectory(), "setup*.exe"))
                File.Delete(file);
        }

        public void Dispose()
        {
            // The domain is null when a test never calls StartProgram, as in the parser test.
            if (m_program != null)
                AppDomain.Unload(m_program);
            Directory.Delete(m_folder, true);
        }

        [Fact]
        public void StartFindsANewerInstallerAndDownloadsIt()
        {
            // The program's version is its entry assembly's: 1.0.0.0 here (see StartProgram).
            File.WriteAllText(Path.Combine(m_folder, "setup0.9.exe"), "older");
            File.WriteAllText(Path.Combine(m_folder, "setup1.0.0.0.exe"), "same");
            int port = FreePort();
            // Both ports are the same, so update_host names the running server.
            Client program = StartProgram(port, port);
            Assert.Equal(SoftwareUpdateState.NoUpdate, program.Check());

            // 3,000,004 bytes: in single precision 100 times that over itself is below 100.
            byte[] installer = new byte[3000004];
            new Random(1).NextBytes(installer);
            File.WriteAllBytes(Path.Combine(m_folder, "setup1.10.exe"), installer);
            File.WriteAllText(Path.Combine(m_folder, "setup1.9.exe"), "older than 1.10");
            // Here 1.10 must win over 1.9, which shows that versions compare part by part as
            // numbers rather than as text.
            Assert.Equal(SoftwareUpdateState.FoundOnWeb, program.Check());
            // What an earlier download left, too short to be read as an installer.
            File.WriteAllText(Path.Combine(Constants.GetUpdateDirectory(), "setup1.10.exe"), "partial");
            // This file is written after the check, so the download must replace it rather than
            // reuse it.
            Assert.Equal(100, program.Download());
            Assert.Equal(SoftwareUpdate.DownloadState.Downloaded, program.State);
            Assert.Equal(installer, File.ReadAllBytes(Path.Combine(Constants.GetUpdateDirectory(), "setup1.10.exe")));
        }

        [Fact]
        public void AnInstallerHereIsKnownByItsVersionAndLength()
        {
            // The installers take UpdateServer.exe's product name so that they count as installers
            // of the same product.
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            string product = FileVersionInfo.GetVersionInfo(Path.Combine(bin, "UpdateServer.exe")).ProductName;
            string update = Constants.GetUpdateDirectory();
            MakeInstaller(Path.Combine(update, "setup1.9.0.0.exe"), product, "1.9.0.0");
            MakeInstaller(Path.Combine(update, "setup1.10.0.0.exe"), product, "1.10.0.0");
            File.Copy(Path.Combine(update, "setup1.10.0.0.exe"), Path.Combine(m_folder, "setup1.10.0.0.exe"));
            int port = FreePort();
            Client program = StartProgram(port, port);
            // 1.10 is above 1.9, and the one here is as long as the server's.
            Assert.Equal(SoftwareUpdateState.FoundInLocal, program.Check());

            // With no length from the server the one here cannot be told complete, and none can be downloaded.
            File.WriteAllText(Path.Combine(m_folder, "setup1.10.0.0.exe"), "");
            Assert.Equal(SoftwareUpdateState.ErrorWhenCheckingUpdate, program.Check());
            // With no local installers left, the check falls through to the server, which still
            // lists the empty 1.10 file.
            foreach (string file in Directory.GetFiles(update, "setup*.exe"))
                File.Delete(file);
            Assert.Equal(SoftwareUpdateState.FoundOnWeb, program.Check());
            program.Download();
            Assert.Equal(SoftwareUpdate.DownloadState.Error, program.State);
        }

        [Fact]
        public void CheckWithNothingListeningReportsNoInternet()
        {
            // Two separate calls are made, so the server listens on one port while update_host
            // names another, where nothing is expected to answer.
            Client program = StartProgram(FreePort(), FreePort());
            Assert.Equal(SoftwareUpdateState.NoInternet, program.Check());
            // The error passed with the state is the WebException from the failed request.
            Assert.IsType<WebException>(program.Error);
        }

        [Fact]
        public void ParseTellsNotAvailableFromMalformedAnswers()
        {
            // Plain text reports not available, while a truncated tag, a self-closed Update
            // element or another root element all yield null.
            Assert.False(UpdateResponse.Parse("not available").Available);
            Assert.Null(UpdateResponse.Parse("<Update NewVersion=\"2.0\""));
            Assert.Null(UpdateResponse.Parse("<Update NewVersion=\"2.0\"/>"));
            Assert.Null(UpdateResponse.Parse("<Other/>"));
        }

        /// <summary>
        /// Runs the stand-in server from its command line in an application domain whose config file sets update_host
        /// to hostPort; the update code runs in that domain too, where the server is the entry assembly, as the program is
        /// in its own process (the test host's domain has none, and SoftwareUpdate reads the version from it).
        /// </summary>
        private Client StartProgram(int serverPort, int hostPort)
        {
            // A config file is written for each call, with update_host as a loopback URL on
            // hostPort and update_pid as a fixed value.
            string config = Path.Combine(m_folder, "program.config");
            File.WriteAllText(config, string.Format("<configuration><appSettings><add key=\"update_host\" value=\"http://127.0.0.1:{0}/\"/>"
                + "<add key=\"update_pid\" value=\"R4093\"/></appSettings></configuration>", hostPort));
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            // ApplicationBase is the test's bin folder, so the new domain loads the same
            // assemblies, including the one that defines Client.
            m_program = AppDomain.CreateDomain("program", null, new AppDomainSetup { ApplicationBase = bin, ConfigurationFile = config });
            string[] args = { serverPort.ToString(), m_folder };
            AppDomain program = m_program;
            // ExecuteAssembly blocks for as long as the server runs, so it runs on a background
            // thread that does not keep the test process alive.
            new Thread(() =>
            {
                try { program.ExecuteAssembly(Path.Combine(bin, "UpdateServer.exe"), args); }
                catch (Exception) { } // ends with the domain's unload
            }) { IsBackground = true }.Start();
            // Polls up to 100 times at 50 ms intervals, about five seconds, for the server to
            // accept a connection; if it never does, the loop just ends and the test goes on.
            for (int i = 0; i < 100 && !Listening(serverPort); i++)
                Thread.Sleep(50);
            // Client derives from MarshalByRefObject, so it is created inside the program's domain
            // and returned as a proxy, and its calls run there.
            return (Client)m_program.CreateInstanceAndUnwrap(typeof(Client).Assembly.FullName, typeof(Client).FullName);
        }

        private static void MakeInstaller(string path, string product, string version)
        {
            // Builds a minimal executable with the given product name and file version; the
            // doubled braces become literal braces in string.Format.
            string source = string.Format("[assembly: System.Reflection.AssemblyProduct(\"{0}\")]"
                + "[assembly: System.Reflection.AssemblyFileVersion(\"{1}\")] class Setup {{ static void Main() {{ }} }}", product, version);
            CompilerParameters options = new CompilerParameters { GenerateExecutable = true, OutputAssembly = path };
            Assert.False(new CSharpCodeProvider().CompileAssemblyFromSource(options, source).Errors.HasErrors);
        }

        private static bool Listening(int port)
        {
            try
            {
                // A successful connection is the only sign of a listener, and it is closed at
                // once.
                new TcpClient("127.0.0.1", port).Close();
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        private static int FreePort()
        {
            // Port 0 lets the operating system choose a free port, which is read back and then
            // released.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
