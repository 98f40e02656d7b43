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
        public void ConfigThatDoesNotReadIsReplacedFromConfigOrg()
        {
            using (Install install = new Install())
            {
                File.WriteAllText(install["Config.adcr"], "not a settings file");
                install.Run();
                Assert.Equal("DEMO", install.Setting("Corpo_Name"));
                Assert.Equal("0", install.Setting("AutoScrutiny"));
            }
        }
    }
}
