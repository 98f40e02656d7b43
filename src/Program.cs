/*
 * Main prepares configuration and assembly loading, runs the COMPONENT update form, and then acts
 * on the status file that the update leaves behind. The first status character decides the next
 * step. It can stop there, or go on to the release note, or force a run of further update forms
 * for each version. The forced run takes its version list from Version.xml, or from a fixed range
 * when that file does not parse. Any exception in Main is written to ClsDistribution.ErrorLog
 * rather than shown, and ends the run.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using System.Configuration;
using System.Security.AccessControl;
using System.Security;
using System.Xml;

namespace UpdateEngine
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        private static void Main(string[] Args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            try
            {
                ClsVersion objClsVer = new ClsVersion();
                // m_sCorporation is static, so the Corp setting applies to every ClsVersion
                // instance, not only objClsVer.
                ClsVersion.m_sCorporation = ConfigurationSettings.AppSettings["Corp"];
                string sCurrPath = System.IO.Path.GetDirectoryName(Application.ExecutablePath);
                string sServiceScrnEXE = System.IO.Path.Combine(sCurrPath, "ServiceScreen.exe");
                string sServiceScrnEXECfg = System.IO.Path.Combine(sCurrPath, "ServiceScreen.exe.config");
                // Both files must exist for the flags to be set to "1"; if either is missing, both
                // flags are set to "0".
                if (System.IO.File.Exists(sServiceScrnEXE) && System.IO.File.Exists(sServiceScrnEXECfg))
                {
                    objClsVer.UpdateConfigFile("AutoScrutiny", "1");
                    objClsVer.UpdateConfigFile("ProjectSingleRun", "1");
                }
                else
                {
                    objClsVer.UpdateConfigFile("AutoScrutiny", "0");
                    objClsVer.UpdateConfigFile("ProjectSingleRun", "0");
                }

                // Both steps happen before any Update form runs, so a later request for
                // SharpZipLib reaches CurrentDomain_AssemblyResolve.
                EmbeddedAssembly.Load("UpdateEngine.SharpZipLib.dll", "SharpZipLib.dll");
                AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);

                // With no arguments, the config flags are still written, but no update form runs.
                if (Args.Length == 0)
                {
                    return;
                }

                // Application.Run blocks until the form closes, so UStat.txt is read only after
                // the COMPONENT update has finished.
                Application.Run(new Update("COMPONENT"));

                string sFName = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UStat.txt");
                
                if (System.IO.File.Exists(sFName))
                {
                    int iRetVal = -1;
                    string sTemp = System.IO.File.ReadAllText(sFName);
                    // Only the first character of UStat.txt counts, read as the raw status byte
                    // (0, 1 or 2) that ClsUpdateMgmt writes; an empty file leaves the value at -1.
                    foreach (char c in sTemp)
                    {
                        iRetVal = c;
                        break;
                    }
                    // Status 0 returns and leaves UStat.txt in place; any other value deletes the
                    // file first. Only 2 triggers the forced update, while 1 or -1 go straight on
                    // to the release note check.
                    if (iRetVal == 0)
                        return;

                    System.IO.File.Delete(sFName);

                    if (iRetVal == 2)      // force GALROZA update
                    {
                        // Clears the AutoDCR*.galroza files from the base directory before any
                        // forced update form runs.
                        DeleteExisting();
                        string path = sCurrPath + "\\Version.xml";
                        string sErr = string.Empty;
                        bool bValid = IsValidXml(path, ref sErr);
                        if (bValid)
                        {
                            XmlDocument xmldoc = new XmlDocument();
                            xmldoc.Load(path);
                            // Each AcadVer Name attribute must be empty or an integer; a missing
                            // attribute or non-numeric text throws, and the outer catch logs it and
                            // ends the whole run.
                            XmlNodeList xnList = xmldoc.SelectNodes("//Versions/AcadVers/AcadVer");
                            foreach (XmlNode xn in xnList)
                            {
                                string sAcad = xn.Attributes["Name"].InnerXml;
                                int iAcad = 0;
                                if (sAcad != string.Empty)
                                {
                                    iAcad = Convert.ToInt32(sAcad);
                                }
                                // For example, Name "2004" is skipped and "2010" runs an update.
                                // An empty Name gives 0, which is below 2000, so it runs with an
                                // empty version string.
                                if (iAcad < 2000 || iAcad > 2006)
                                {
                                    Application.Run(new Update("GALROZA", sAcad));
                                }
                            }
                        }
                        else
                        {
                            // When Version.xml does not parse, i runs from 7 to 19. This gives
                            // "2007" to "2009", then "2010" to "2019": thirteen runs, each using
                            // Args[0] as the update type.
                            for (int i = 0; i < 20; i++)
                            {
                                string sAcad = "";
                                if (i > 6)
                                {
                                    if (i <= 9)
                                    {
                                        sAcad = "200" + i.ToString();
                                    }
                                    else
                                    {
                                        sAcad = "20" + i.ToString();
                                    }
                                    Application.Run(new Update(Args[0], sAcad));
                                }
                            }
                        }
                    }
                }

                // LaunchReleaseNote is a static flag on Update, read only after every update form
                // has closed.
                if (Update.LaunchReleaseNote)
                {
                    string sReleaseNote = System.IO.Path.Combine(sCurrPath, "ReleaseNote.html");
                    if (System.IO.File.Exists(sReleaseNote))
                    {
                        System.Diagnostics.Process.Start(sReleaseNote);
                    }
                    // The three-second pause runs even when ReleaseNote.html is missing.
                    System.Threading.Thread.Sleep(3000);
                }
            }
            catch (Exception ex)
            {
                ClsDistribution.ErrorLog("Error in Main() in Program.cs\n" + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Reads the directory's access list, removes the rule matching the account, rights and
        /// type, then writes it back. Without SetAccessControl the change would exist only in
        /// memory.
        /// </summary>
        public static void RemoveDirectorySecurity(string FolderPath, string Account, FileSystemRights Rights, AccessControlType ControlType)
        {
            System.IO.DirectoryInfo dInfo = new System.IO.DirectoryInfo(FolderPath);
            DirectorySecurity dSecurity = dInfo.GetAccessControl();
            dSecurity.RemoveAccessRule(new FileSystemAccessRule(Account, Rights, ControlType));

            dInfo.SetAccessControl(dSecurity);
        }

        private static void DeleteExisting()
        {
            string sCurrPath = AppDomain.CurrentDomain.BaseDirectory;
            if (System.IO.Directory.Exists(sCurrPath))
            {
                string[] files = System.IO.Directory.GetFiles(sCurrPath, "AutoDCR*.galroza");
                foreach (string file in files)
                {
                    if (System.IO.File.Exists(file))
                    {
                        System.IO.File.Delete(file);
                    }
                }
            }
        }

        static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            // Passes the full requested assembly name through; a null result lets the runtime's
            // normal load failure happen.
            return EmbeddedAssembly.Get(args.Name);
        }

        /// <summary>
        /// xmlFilePath is loaded; the reload through LoadXml only confirms the same content parses again.
        /// </summary>
        public static bool IsValidXml(string xmlFilePath, ref string sErr)
        {
            // Any exception, such as a missing file or malformed XML, becomes false with its
            // message in sErr. On success, sErr is left unchanged.
            try
            {
                XmlDocument doc1 = new XmlDocument();
                doc1.Load(xmlFilePath);
                string s = doc1.InnerXml;
                doc1.LoadXml(s);
                return true;
            }
            catch (Exception eErr)
            {
                sErr = eErr.Message.ToString();
                return false;
            }
        }
    }
}
