/*
 * Checks how the program keeps Config.adcr. Started with no argument, it writes the service-screen
 * flags from whether ServiceScreen.exe exists. A downloaded config decides which keys
 * UpdateConfigFile writes to the installed one, and an unreadable config is rebuilt from
 * Config.org.
 */
using System.IO;
using Xunit;

namespace UpdateEngine.Tests
{
    public class ConfigTests
    {
        [Fact]
        public void NoArgumentStartAddsThenChangesTheServiceScreenFlags()
        {
            using (Install install = new Install())
            {
                // The first run, without ServiceScreen.exe, sets both flags to 0; the second,
                // after creating it, sets both to 1 and leaves version, UStat.txt and Update
                // folder alone.
                install.Run();
                Assert.Equal("0", install.Setting("AutoScrutiny"));
                Assert.Equal("0", install.Setting("ProjectSingleRun"));

                File.WriteAllText(install["ServiceScreen.exe"], "");
                File.WriteAllText(install["ServiceScreen.exe.config"], "<configuration />");
                install.Run();
                Assert.Equal("1", install.Setting("AutoScrutiny"));
                Assert.Equal("1", install.Setting("ProjectSingleRun"));
                Assert.Equal("1.0.0", install.Setting("Version_Name"));
                Assert.False(File.Exists(install["UStat.txt"]));
                Assert.False(Directory.Exists(install["Update"]));
            }
        }

        [Fact]
        public void DownloadedConfigDecidesWhetherTheInstalledSettingIsWritten()
        {
            // the settings of the folder that the test runner loads the program from
            string sConfig = Path.Combine(ClsVersion.GetAutoDCRPath(), "Config.adcr");
            // This test works on the runner's own program folder rather than an Install, so the
            // shipped Config.adcr is restored in finally.
            File.Copy(Path.Combine(Install.Built, "Config.org"), Path.Combine(ClsVersion.GetAutoDCRPath(), "Config.org"), true);
            byte[] shipped = File.ReadAllBytes(Path.Combine(Install.Built, "Config.adcr"));
            File.WriteAllBytes(sConfig, shipped);
            using (Install downloaded = new Install())
            {
                try
                {
                    downloaded.WriteSettings("<SETTINGS><SETTING KEY=\"NewKey\" VALUE=\"server\" /></SETTINGS>");
                    // OtherKey is absent from the downloaded config, so the installed file must
                    // stay byte for byte the same; NewKey is present, so its local value is
                    // written while the version stays 1.0.0.
                    ClsVersion.UpdateConfigFile(downloaded["Config.adcr"], "OtherKey", "local");
                    Assert.Equal(shipped, File.ReadAllBytes(sConfig));
                    ClsVersion.UpdateConfigFile(downloaded["Config.adcr"], "NewKey", "local");
                    Assert.Equal("local", new ClsVersion().GetConfigValue("NewKey"));
                    Assert.Equal("1.0.0", new ClsVersion().GetVersion());
                }
                finally
                {
                    File.WriteAllBytes(sConfig, shipped);
                }
            }
        }

        [Fact]
        public void ConfigThatDoesNotReadIsReplacedFromConfigOrg()
        {
            using (Install install = new Install())
            {
                // After a run on a corrupt config, Corpo_Name DEMO and AutoScrutiny 0 are readable
                // again.
                File.WriteAllText(install["Config.adcr"], "not a settings file");
                install.Run();
                Assert.Equal("DEMO", install.Setting("Corpo_Name"));
                Assert.Equal("0", install.Setting("AutoScrutiny"));
            }
        }
    }
}
