/*
 * Sets up a throwaway copy of the built program and drives it from tests. The constructor creates
 * a unique temporary folder and copies four built files into it. Start and Run launch the program
 * under mono from that folder. The remaining methods read and rewrite the copied Config.adcr and
 * UpdateEngine.exe.config, so tests can set up a run and then check what it produced. Dispose
 * removes the folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

// The runs share the machine's processes: a CAD stand-in of one test would stop another's update.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace UpdateEngine.Tests
{
    /// <summary>
    /// A temporary install folder holding the built program, started as a user starts it.
    /// </summary>
    sealed class Install : IDisposable
    {
        /// <summary>
        /// The test assembly's output folder, which holds the files the constructor copies.
        /// </summary>
        public static readonly string Built = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// A new GUID in "N" format keeps each instance in its own folder.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "UpdateEngine-" + Guid.NewGuid().ToString("N"));

        public Install()
        {
            Directory.CreateDirectory(Folder);
            foreach (string sFile in new[] { "UpdateEngine.exe", "UpdateEngine.exe.config", "Config.adcr", "Config.org" })
            {
                File.Copy(Path.Combine(Built, sFile), Path.Combine(Folder, sFile));
            }
        }

        public string this[string sFile]
        {
            get { return Path.Combine(Folder, sFile); }
        }

        public Process Start(params string[] args)
        {
            // The arguments are joined with single spaces and not quoted, so an argument
            // containing a space reaches the program as several arguments.
            ProcessStartInfo info = new ProcessStartInfo("mono", "UpdateEngine.exe " + string.Join(" ", args));
            // The program is started from the install folder, so relative paths it uses resolve
            // there.
            info.WorkingDirectory = Folder;
            info.UseShellExecute = false;
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            return Process.Start(info);
        }

        public void Run(params string[] args)
        {
            using (Process p = Start(args))
            {
                // The limit is 120000 ms, which is two minutes. The process is killed before the
                // exception is thrown, so a hung run cannot keep going into the next test.
                if (!p.WaitForExit(120000))
                {
                    p.Kill();
                    throw new TimeoutException("UpdateEngine.exe did not end");
                }
            }
        }

        public string ErrorLogs()
        {
            // Joins the text of every file in the install's ErrorLogs folder into one string.
            return string.Concat(Directory.GetFiles(this["ErrorLogs"]).Select(File.ReadAllText));
        }

        /// <summary>A setting of the installed Config.adcr, read by the program's own decryption.</summary>
        public string Setting(string sKey)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(ClsVersion.GetDecryptConfigValue("DCR", this["Config.adcr"]));
            // The key is placed between single quotes in the XPath, so a key containing a quote
            // cannot be matched. The method returns null when no SETTING has that KEY.
            XmlNode node = doc.SelectSingleNode("//SETTINGS/SETTING[@KEY='" + sKey + "']");
            return node == null ? null : node.Attributes["VALUE"].Value;
        }

        public void WriteSettings(string sXml)
        {
            byte[] plain = Encoding.ASCII.GetBytes(sXml);
            for (int i = 0; i < plain.Length; i++)
            {
                // Repeating three-character XOR: byte i uses character i % 3, so bytes 0, 3 and 6
                // all use the first character.
                plain[i] ^= (byte)"DCR"[i % 3];
            }
            File.WriteAllBytes(this["Config.adcr"], plain);
        }

        public void AppSetting(string sKey, string sValue)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(this["UpdateEngine.exe.config"]);
            XmlElement node = (XmlElement)doc.SelectSingleNode("//appSettings/add[@key='" + sKey + "']");
            // If the key is missing, a new add element is created under appSettings. This relies
            // on the config already having an appSettings element.
            if (node == null)
            {
                node = doc.CreateElement("add");
                node.SetAttribute("key", sKey);
                doc.SelectSingleNode("//appSettings").AppendChild(node);
            }
            node.SetAttribute("value", sValue);
            doc.Save(this["UpdateEngine.exe.config"]);
        }

        public void Dispose()
        {
            try
            {
                // An IOException, for example from a file still held open, is ignored, and the
                // folder is then left behind.
                Directory.Delete(Folder, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
