/*
 * Drives the built UpdateEngine.exe end to end. Each test builds a throwaway install folder,
 * publishes files on a stub update server and runs the program with the COMPONENT argument. It
 * then checks which files, settings and logs the program left behind. Serve lays out the least a
 * server needs: a config naming version and corporation, a numbered list and one numbered file.
 * SingleRun marks the install as single-run by creating ServiceScreen.exe and its config. Files
 * are published before the server is started for the install, and the run comes last; the final
 * test drives the progress form in-process instead.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Xunit;

namespace UpdateEngine.Tests
{
    /// <summary>
    /// UpdateEngine.exe started with an argument, against stubs/updateserver.py.
    /// </summary>
    public class ComponentUpdateTests
    {
        /// <summary>
        /// Template for Config.adcr settings: {0} fills Version_Name and {1} fills Corpo_Name, for
        /// both the server and the install.
        /// </summary>
        const string Settings = "<SETTINGS><SETTING KEY=\"Version_Name\" VALUE=\"{0}\" /><SETTING KEY=\"Corpo_Name\" VALUE=\"{1}\" /></SETTINGS>";

        /// <summary>
        /// Each list line is number;new name;target folder, with [APP_PATH] for the install folder;
        /// an empty middle field keeps the name, so 1_App.txt under entry 1 lands as App.txt.
        /// </summary>
        static void Serve(StubServer server, string sVersion, string sList)
        {
            server.File("DEMO/Config/Config.adcr.xml", string.Format(Settings, sVersion, "DEMO"));
            server.File("DEMO/Update/" + sVersion + ".txt", sList);
            server.File("DEMO/Update/" + sVersion + "/1_App.txt", "application");
        }

        /// <summary>
        /// The tests treat the presence of ServiceScreen.exe as single-run mode; the config starts
        /// with SERVER=local and LOGS=1 so the merge assertions can tell which values survive.
        /// </summary>
        static void SingleRun(Install install)
        {
            File.WriteAllText(install["ServiceScreen.exe"], "service screen");
            File.WriteAllText(install["ServiceScreen.exe.config"],
                "<configuration><appSettings><add key=\"SERVER\" value=\"local\" /><add key=\"LOGS\" value=\"1\" /></appSettings></configuration>");
        }

        [Fact]
        public void OlderServerVersionByNumberIsUpToDate()
        {
            using (Install install = new Install())
            using (StubServer server = new StubServer())
            {
                // Installed 1.0.10 against server 1.0.9: by number 10 beats 9, though as text
                // "1.0.10" sorts before "1.0.9", so nothing is downloaded and no Update folder or
                // UStat.txt appears.
                install.WriteSettings(string.Format(Settings, "1.0.10", "DEMO"));
                Serve(server, "1.0.9", "1;;[APP_PATH]");
                server.Start(install);
                install.Run("COMPONENT");
                Assert.False(File.Exists(install["App.txt"]));
                Assert.False(Directory.Exists(install["Update"]));
                Assert.False(File.Exists(install["UStat.txt"]));
                Assert.Equal("1.0.10", install.Setting("Version_Name"));
            }
        }

        [Fact]
        public void NewerVersionIsDownloadedInChunksAndPlacedByTheServersList()
        {
            using (Install install = new Install())
            using (StubServer server = new StubServer())
            {
                SingleRun(install);
                // MachineGUID4LocalRun differs between install and server; the assertions expect
                // the local value to win.
                install.WriteSettings("<SETTINGS><SETTING KEY=\"Version_Name\" VALUE=\"1.0.0\" /><SETTING KEY=\"Corpo_Name\" VALUE=\"DEMO\" />"
                    + "<SETTING KEY=\"MachineGUID4LocalRun\" VALUE=\"local-guid\" /></SETTINGS>");
                File.WriteAllText(install["LoadArx.exe"], "installed loader");
                File.WriteAllText(install["Scrutiny.xml"], "<ScrutinyFile><File Name=\"a\" Status=\"2\" ExecStatus=\"1\" /></ScrutinyFile>");
                // The running engine's bytes are kept, because the server's 4_UpdateEngine.exe is
                // expected not to replace the executable doing the update.
                byte[] exe = File.ReadAllBytes(install["UpdateEngine.exe"]);
                Random random = new Random(7);
                // 20000 eight-digit hex numbers make 160000 characters, almost ten times 16384, so
                // App.txt has to arrive over several requests; the fixed seed keeps the content
                // the same on each run.
                string sBig = string.Concat(Enumerable.Range(0, 20000).Select(i => random.Next().ToString("x8")));

                Serve(server, "1.1.0", "1;;[APP_PATH]\n2;;[APP_PATH]\\Sub\n3;Renamed.txt;[APP_PATH]\n4;;[APP_PATH]\n5;;[APP_PATH]\n"
                    + "6;;[APP_PATH]\n7;;[APP_PATH]\n8;;[APP_PATH]\n9;;[APP_PATH]\n");
                server.File("DEMO/Update/1.1.0/1_App.txt", sBig);
                server.File("DEMO/Update/1.1.0/2_Helper.txt", "helper");
                server.File("DEMO/Update/1.1.0/3_Old.txt", "renamed");
                server.File("DEMO/Update/1.1.0/4_UpdateEngine.exe", "server engine");
                server.File("DEMO/Update/1.1.0/5_LoadArx.exe", "server loader");
                server.File("DEMO/Update/1.1.0/6_Config.adcr.xml", "<SETTINGS><SETTING KEY=\"Version_Name\" VALUE=\"1.1.0\" />"
                    + "<SETTING KEY=\"MachineGUID4LocalRun\" VALUE=\"server-guid\" /><SETTING KEY=\"NewKey\" VALUE=\"new\" /></SETTINGS>");
                server.File("DEMO/Update/1.1.0/7_Version.xml", "<Versions />");
                server.File("DEMO/Update/1.1.0/8_Scrutiny.xml", "<ScrutinyFile />");
                server.File("DEMO/Update/1.1.0/9_ServiceScreen.exe.config", "<configuration><appSettings><add key=\"SERVER\" value=\"server\" />"
                    + "<add key=\"LOGS\" value=\"0\" /><add key=\"NEW\" value=\"1\" /></appSettings></configuration>");
                server.Start(install);
                // URL names a port where nothing listens and URL2 names the stub, so the update
                // has to reach the server through URL2.
                install.AppSetting("URL", "http://127.0.0.1:" + StubServer.FreePort());
                install.AppSetting("URL2", "http://127.0.0.1:" + server.HttpPort);

                install.Run("COMPONENT");

                Assert.Equal(sBig, File.ReadAllText(install["App.txt"]));
                Assert.Equal("helper", File.ReadAllText(install["Sub/Helper.txt"]));
                Assert.Equal("renamed", File.ReadAllText(install["Renamed.txt"]));
                Assert.False(File.Exists(install["Old.txt"]));
                Assert.Equal(exe, File.ReadAllBytes(install["UpdateEngine.exe"]));
                // LoadArx.exe also keeps its installed content.
                Assert.Equal("installed loader", File.ReadAllText(install["LoadArx.exe"]));
                // Config.adcr is merged: Version_Name and NewKey come from the server, while
                // Corpo_Name and MachineGUID4LocalRun stay local.
                Assert.Equal("1.1.0", install.Setting("Version_Name"));
                Assert.Equal("DEMO", install.Setting("Corpo_Name"));
                Assert.Equal("new", install.Setting("NewKey"));
                Assert.Equal("local-guid", install.Setting("MachineGUID4LocalRun"));
                // In single-run mode Version.xml is not placed; the next test shows the opposite
                // case.
                Assert.False(File.Exists(install["Version.xml"]));
                XmlDocument scrutiny = new XmlDocument();
                scrutiny.Load(install["Scrutiny.xml"]);
                // The installed Scrutiny.xml is kept, not replaced by the server's empty one, and
                // each File has Status reset to 0 and ExecStatus to -1.
                Assert.Equal("0", scrutiny.SelectSingleNode("//File/@Status").Value);
                Assert.Equal("-1", scrutiny.SelectSingleNode("//File/@ExecStatus").Value);
                XmlDocument config = new XmlDocument();
                config.Load(install["ServiceScreen.exe.config"]);
                // ServiceScreen.exe.config keeps the installed SERVER and LOGS values and gains
                // the server's NEW key.
                Assert.Equal("local", config.SelectSingleNode("//add[@key='SERVER']/@value").Value);
                Assert.Equal("1", config.SelectSingleNode("//add[@key='LOGS']/@value").Value);
                Assert.Equal("1", config.SelectSingleNode("//add[@key='NEW']/@value").Value);
                // The Update folder remains but is emptied, and no UStat.txt is written on
                // success.
                Assert.Empty(Directory.GetFiles(install["Update"]));
                Assert.False(File.Exists(install["UStat.txt"]));
            }
        }

        [Fact]
        public void WithoutSingleRunVersionXmlIsPlacedAndServiceScreenIsNot()
        {
            using (Install install = new Install())
            using (StubServer server = new StubServer())
            {
                // Without ServiceScreen.exe the same kind of list places Version.xml and leaves
                // ServiceScreen.exe out.
                Serve(server, "1.1.0", "1;;[APP_PATH]\n2;;[APP_PATH]\n3;;[APP_PATH]\n");
                server.File("DEMO/Update/1.1.0/2_ServiceScreen.exe", "server screen");
                server.File("DEMO/Update/1.1.0/3_Version.xml", "<Versions />");
                server.Start(install);
                install.Run("COMPONENT");
                Assert.Equal("application", File.ReadAllText(install["App.txt"]));
                Assert.Equal("<Versions />", File.ReadAllText(install["Version.xml"]));
                Assert.False(File.Exists(install["ServiceScreen.exe"]));
            }
        }

        /// <summary>
        /// The server config names corporation OTHER while the install is DEMO; under either config
        /// file name the update stops before placing App.txt.
        /// </summary>
        [Theory]
        [InlineData("Config.adcr.xml", true)]
        [InlineData("NewConfig.adcr.xml", false)]
        public void AnotherCorporationOnTheServerStopsTheUpdate(string sServerConfig, bool bHadUpdate)
        {
            using (Install install = new Install())
            using (StubServer server = new StubServer())
            {
                SingleRun(install);
                if (bHadUpdate)
                {
                    // Update must exist and be empty afterwards in both cases, so in the first
                    // case the stale zip must be removed.
                    Directory.CreateDirectory(install["Update"]);
                    File.WriteAllText(install["Update/stale.zip"], "stale");
                }
                Serve(server, "1.1.0", "1;;[APP_PATH]");
                server.File("DEMO/Config/" + sServerConfig, string.Format(Settings, "1.1.0", "OTHER"));
                server.File("DEMO/LoadAutoDCR/LoadAutoDCR.exe", "loader");
                server.Start(install);
                install.Run("COMPONENT");
                // A stopped update leaves UStat.txt holding a single zero byte, places
                // LoadAutoDCR.exe and logs the installed corporation name.
                Assert.Equal(new byte[] { 0 }, File.ReadAllBytes(install["UStat.txt"]));
                Assert.Empty(Directory.GetFiles(install["Update"]));
                Assert.Equal("loader", File.ReadAllText(install["LoadAutoDCR.exe"]));
                Assert.False(File.Exists(install["App.txt"]));
                Assert.Equal("1.0.0", install.Setting("Version_Name"));
                Assert.Contains("DEMO", File.ReadAllText(install["Update_Engine_Log.txt"]));
            }
        }

        [Fact]
        public void RunningCadProgramIsClosedInSingleRunMode()
        {
            using (Install install = new Install())
            using (StubServer server = new StubServer())
            {
                SingleRun(install);
                Serve(server, "1.1.0", "1;;[APP_PATH]");
                server.Start(install);
                // a CAD stand-in that saves its drawing when it is asked to close
                File.Copy("/bin/bash", install["acad-standin"]);
                // The bash script backgrounds sleep 60 and waits; on TERM it kills the sleep,
                // writes saved to drawing.txt and exits, so the file's content shows it was asked
                // to close rather than killed.
                using (Process cad = Process.Start(install["acad-standin"],
                    "-c \"trap 'kill $!; sleep 0.2; echo saved > " + install["drawing.txt"] + "; exit' TERM; sleep 60 & wait\""))
                {
                    install.Run("COMPONENT");
                    Assert.True(cad.WaitForExit(5000));
                }
                Assert.Equal("application", File.ReadAllText(install["App.txt"]));
                Assert.Equal("saved\n", File.ReadAllText(install["drawing.txt"]));
            }
        }

        [Fact]
        public void ServerThatStopsDuringTheDownloadEndsTheUpdateWithNothingPlaced()
        {
            using (Install install = new Install())
            using (StubServer server = new StubServer())
            {
                Serve(server, "1.1.0", "1;;[APP_PATH]");
                // 32 << 20 is 32 MiB of random bytes, enough that the download is still running
                // when the server is stopped.
                byte[] big = new byte[32 << 20];
                new Random(7).NextBytes(big);
                File.WriteAllBytes(Path.Combine(server.Data, "DEMO/Update/1.1.0/1_App.txt"), big);
                server.Start(install);
                using (Process update = install.Start("COMPONENT"))
                {
                    // Polls every 10 ms until a zip appears in Update, the first sign that the
                    // download has started, or until the program exits.
                    while (!update.HasExited && !(Directory.Exists(install["Update"]) && Directory.GetFiles(install["Update"], "*.zip").Any()))
                    {
                        System.Threading.Thread.Sleep(10);
                    }
                    server.Stop();
                    // A program still running after 60 s is killed so it does not outlive the
                    // test, and the assertion below still fails.
                    bool bEnded = update.WaitForExit(60000);
                    if (!bEnded)
                    {
                        update.Kill();
                    }
                    Assert.True(bEnded);
                }
                Assert.False(File.Exists(install["App.txt"]));
                // The failure is logged both by the downloader and by the outer operation.
                Assert.Contains("Error in UpdateDownLoader() in ClsUpdateMgmt.cs", install.ErrorLogs());
                Assert.Contains("Error in PerformOperation() in ClsUpdateMgmt.cs", install.ErrorLogs());
            }
        }

        [Fact]
        public void ServerThatDoesNotAnswerEndsInTheErrorLog()
        {
            using (Install install = new Install())
            {
                // No server is started and URL names a free port, so the first request fails;
                // unlike the corporation mismatch, no UStat.txt is written.
                install.AppSetting("URL", "http://127.0.0.1:" + StubServer.FreePort());
                install.Run("COMPONENT");
                Assert.Contains("Error in PerformOperation() in ClsUpdateMgmt.cs", install.ErrorLogs());
                Assert.False(File.Exists(install["UStat.txt"]));
            }
        }

        [Fact]
        public void StatusThatTheUpdateWritesIsPaintedAtOnce()
        {
            using (Update form = new Update("COMPONENT"))
            {
                // Removing the Update_Shown handler, found by its private name, keeps Show from
                // starting a real update.
                form.Shown -= (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), form, "Update_Shown");
                form.Show();
                Label status = (Label)form.Controls.Find("lblCurrStatus", true)[0];
                string sPainted = null;
                // The Paint handler records text and colour; the checks pass only if painting
                // happens inside the property setters themselves, which the form's Invalidated
                // handler forces, and not on a later message loop turn.
                status.Paint += delegate { sPainted = status.Text + " " + status.ForeColor.Name; };
                status.Text = "Downloading update files.";
                // ControlText is the label's default ForeColor name.
                Assert.Equal("Downloading update files. ControlText", sPainted);
                status.ForeColor = System.Drawing.Color.Red;
                Assert.Equal("Downloading update files. Red", sPainted);
            }
        }
    }
}
