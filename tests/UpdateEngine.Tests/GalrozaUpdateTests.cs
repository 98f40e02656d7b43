/*
 * Runs the whole program against a stub server whose update list ends with a GALROZA line, then
 * checks which AutoDCR version .galroza files land in the install. Run seeds two installed add-on
 * files and a Version.xml, publishes one add-on per version and runs the program. It returns the
 * install for the test to dispose. Placed lists the versions whose file exists where the add-on
 * list points, with 2021 under Addons.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace UpdateEngine.Tests
{
    /// <summary>
    /// The add-on update that Program forces when the component update says the add-on files changed.
    /// </summary>
    public class GalrozaUpdateTests
    {
        static readonly string[] Versions = { "2004", "2006", "2007", "2018", "2019", "2021" };

        static Install Run(string sVersionXml, string sArgument)
        {
            Install install = new Install();
            using (StubServer server = new StubServer())
            {
                // Both pre-existing add-on files count in the results only if the update places
                // them again; the tests expect AutoDCROld.galroza, which no list names, to be
                // gone.
                File.WriteAllText(install["AutoDCR2004.galroza"], "installed");
                File.WriteAllText(install["AutoDCROld.galroza"], "installed");
                File.WriteAllText(install["Version.xml"], sVersionXml);
                server.File("DEMO/Update/1.1.0.txt", "1;;[APP_PATH]\nGALROZA\n");
                server.File("DEMO/Update/1.1.0/1_App.txt", "application");
                // Only the 2021 line adds \Addons to its target folder.
                server.File("DEMO/Galroza.txt", string.Concat(Versions.Select(v =>
                    "AutoDCR" + v + ".galroza;[APP_PATH]" + (v == "2021" ? "\\Addons" : "") + "\n")));
                foreach (string sVersion in Versions)
                {
                    server.File("DEMO/Galroza/AutoDCR" + sVersion + ".galroza", "server " + sVersion);
                }
                server.Start(install);
                install.Run(sArgument);
            }
            return install;
        }

        static string[] Placed(Install install)
        {
            return Versions.Where(v => File.Exists(install[(v == "2021" ? "Addons/" : "") + "AutoDCR" + v + ".galroza"])).ToArray();
        }

        [Fact]
        public void VersionXmlNamesTheVersionsAndSkips2000To2006()
        {
            using (Install install = Run("<Versions><AcadVers><AcadVer Name=\"2004\" /><AcadVer Name=\"2018\" /><AcadVer Name=\"2021\" />"
                + "</AcadVers></Versions>", "COMPONENT"))
            {
                // 2004 is named but lies in 2000 to 2006, so it is skipped and its installed copy
                // does not survive; 2018 gets the server's content, and the component file is
                // placed too.
                Assert.Equal(new[] { "2018", "2021" }, Placed(install));
                Assert.Equal("server 2018", File.ReadAllText(install["AutoDCR2018.galroza"]));
                Assert.False(File.Exists(install["AutoDCROld.galroza"]));
                Assert.Equal("application", File.ReadAllText(install["App.txt"]));
            }
        }

        [Fact]
        public void EmptyNameUpdatesEveryAddOnFile()
        {
            // An empty Name places all six files, 2004 and 2006 included.
            using (Install install = Run("<Versions><AcadVers><AcadVer Name=\"\" /></AcadVers></Versions>", "COMPONENT"))
            {
                Assert.Equal(Versions, Placed(install));
            }
        }

        [Fact]
        public void MissingAddOnFilesOnTheServerEndInTheErrorLog()
        {
            // No add-on list or files are published, so the add-on step fails and is logged under
            // ClsGalrozaMgmt.
            using (Install install = new Install())
            using (StubServer server = new StubServer())
            {
                File.WriteAllText(install["Version.xml"], "<Versions><AcadVers><AcadVer Name=\"2018\" /></AcadVers></Versions>");
                server.File("DEMO/Update/1.1.0.txt", "1;;[APP_PATH]\nGALROZA\n");
                server.File("DEMO/Update/1.1.0/1_App.txt", "application");
                server.Start(install);
                install.Run("COMPONENT");
                Assert.Contains("Error in PerformOperation() in ClsGalrozaMgmt.cs", install.ErrorLogs());
            }
        }

        [Fact]
        public void BrokenVersionXmlFallsBackTo2007To2019()
        {
            // An unreadable Version.xml falls back to 2007 to 2019, which of the six published
            // versions gives 2007, 2018 and 2019; the GALROZA argument starts the add-on update
            // directly.
            using (Install install = Run("<Versions><AcadVers>", "GALROZA"))
            {
                Assert.Equal(new[] { "2007", "2018", "2019" }, Placed(install));
                Assert.False(File.Exists(install["AutoDCROld.galroza"]));
            }
        }
    }
}
