/*
 * Unpacks a downloaded update zip beside itself, then copies each extracted file to its install
 * folder, deleting each source file once it has been copied or dropped. ExtractZipFile runs first;
 * after LogList or GalrozaList and SetControls are set, DistributeUpdateComponents or
 * DistributeGalrozaComponents find each file in the zip's folder and resolve its target through
 * GetDefaultSystemFolder. Config files are not always copied as they are: the XOR-encoded
 * Config.adcr is merged setting by setting, and two .config files keep their local SERVER and LOGS
 * values. FileIsInUse tests for a lock and may end a process with the same name, and DownloadFile
 * fetches single files over FTP. Failures are mostly written by ErrorLog to a daily file rather
 * than thrown.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Collections.Generic;
using System.Text;
using UpdateEngine.UpdateService;
using ICSharpCode.SharpZipLib.Zip;
using System.Windows.Forms;
using System.Xml;
using System.Web.Services;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Configuration;
using System.Net;
using UpdateEngine.GalrozaService;
using System.Linq;


namespace UpdateEngine
{
    /// <summary>
    /// All paths are anchored on m_FIZip's folder or on the folder of the running executable. The
    /// label passed to SetControls is the only UI state the instance shares across methods.
    /// </summary>
    class ClsDistribution
    {
        /// <summary>
        /// Holds the downloaded zip. Its DirectoryName is both where entries are extracted and
        /// where the distribute methods search for files.
        /// </summary>
        System.IO.FileInfo m_FIZip = null;
        string m_Status = "";
        /// <summary>
        /// Entries to distribute. This must be set before DistributeUpdateComponents runs; a null
        /// list throws in its loop, and the outer catch logs it.
        /// </summary>
        DLog[]  m_LogList=null;
        /// <summary>
        /// Entries for DistributeGalrozaComponents, which has the same precondition as m_LogList.
        /// </summary>
        DGalroza[] m_GalrozaList = null;
        /// <summary>
        /// SetLableText dereferences this label, so SetControls must be called before extracting or
        /// distributing.
        /// </summary>
        Label m_lblCurrStatus=null;
        /// <summary>
        /// Counts the " ." marks SetLableText has appended, from 0 to 5, before they are cleared.
        /// </summary>
        int iDotCnt = 0;

        public ClsDistribution(System.IO.FileInfo FIZip)
        {
            m_FIZip = FIZip;
        }
        public void SetControls(Label lblCurrStatus)
        { 
            this.m_lblCurrStatus= lblCurrStatus;
        }
        public DLog[] LogList
        {
            set { m_LogList = value; }
        }
        public DGalroza[] GalrozaList
        {
            set { m_GalrozaList = value; }
        }
        /// <summary>
        /// Returns 1 when every entry is written and the zip is deleted. Returns -1 after logging
        /// any exception; in that case the zip stays on disk and entries already written remain.
        /// Each entry keeps its relative path under the zip's folder, and an existing file with the
        /// same name is overwritten.
        /// </summary>
        public int ExtractZipFile()
        {
            try
            {
                using (ZipInputStream s = new ZipInputStream(File.OpenRead(m_FIZip.FullName)))
                {
                    ZipEntry theEntry;

                    while ((theEntry = s.GetNextEntry()) != null)
                    {
                        string directoryName = m_FIZip.DirectoryName;
                        string fileName = System.IO.Path.GetFileName(theEntry.Name);

                        // Builds the target by concatenation rather than Path.Combine, so an entry
                        // name starting with a separator still lands under the folder.
                        string completepath = directoryName + "\\" + theEntry.Name;
                        // Drops one space that follows a backslash, so an entry "sub\ a.dll" in
                        // folder "C:\Upd" becomes "C:\Upd\sub\a.dll".
                        completepath = completepath.Replace("\\ ", "\\");

                        // Directory entries have an empty file name and are skipped.
                        // IsPathInsideFolder rejects entries such as "..\x.dll" that would resolve
                        // outside the zip's folder.
                        if (fileName != string.Empty && IsPathInsideFolder(completepath, directoryName))
                        {

                            // Creates any nested folders the entry needs before File.Create opens
                            // the file.
                            string directoryName1 = Path.GetDirectoryName(completepath);
                            if (Directory.Exists(directoryName1) == false)
                            {
                                Directory.CreateDirectory(directoryName1);
                            }

                            using (FileStream streamWriter = File.Create(completepath))
                            {
                                int size = 2048;
                                byte[] data = new byte[2048];
                                while (true)
                                {
                                    // ZipInputStream.Read returns the current entry's decompressed
                                    // bytes and 0 at the end of that entry, which ends the copy
                                    // loop.
                                    size = s.Read(data, 0, data.Length);
                                    if (size > 0)
                                    {
                                        streamWriter.Write(data, 0, size);
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                                streamWriter.Close();
                            }
                        }
                        // Called once for every entry, including skipped ones, so the status label
                        // moves on even for folders.
                        SetLableText();
                    }
                    s.Close();
                }
                // This is reached only after the loop finishes without an exception, so a partly
                // extracted zip is kept.
                File.Delete(m_FIZip.FullName);
                return 1;
            }
            catch (Exception ex)
            {
                ErrorLog("Error in ExtractZipFile() in ClsDistribution.cs\n" + ex.Message.ToString());
                return -1;
            }
        }

        /// <summary>
        /// Both paths are normalised with GetFullPath, so ".." segments resolve before the
        /// comparison.
        /// </summary>
        private static bool IsPathInsideFolder(string sPath, string sFolder)
        {
            string sFullPath = Path.GetFullPath(sPath);
            // A separator is trimmed and then re-appended so that the prefix test matches whole
            // folder names: "C:\Upd" becomes "C:\Upd\", and "C:\Update\x" does not match it.
            string sFullFolder = Path.GetFullPath(sFolder).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
            // The comparison ignores case, as Windows file names do.
            return sFullPath.StartsWith(sFullFolder, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Fetches six executables from the server's LoadAutoDCR folder into the application
        /// folder. DownloadFile logs its own errors, so one failed download does not stop the ones
        /// after it.
        /// </summary>
        public void DownloadUpdateRequiredComponents()
        {
            string sDestFolder = GetAutoDCRPath();
            DownloadFile("LoadAutoDCR\\NewLoadAutoDCR.exe", sDestFolder + "\\NewLoadAutoDCR.exe");
            DownloadFile("LoadAutoDCR\\LoadAutoDCR.exe", sDestFolder + "\\LoadAutoDCR.exe");
            DownloadFile("LoadAutoDCR\\LoadPreDCR.exe", sDestFolder + "\\LoadPreDCR.exe");
            DownloadFile("LoadAutoDCR\\NewLoadPreDCR.exe", sDestFolder + "\\NewLoadPreDCR.exe");
            DownloadFile("LoadAutoDCR\\NewUpdateEngine.exe", sDestFolder + "\\NewUpdateEngine.exe");
            DownloadFile("LoadAutoDCR\\NewLoadGALROZA.exe", sDestFolder + "\\NewLoadGALROZA.exe");

        }
        /// <summary>
        /// Each DLog entry's ID selects the extracted files named "&lt;ID&gt;_...". Each file is
        /// either dropped, merged, or copied to its destination and then deleted. Files whose
        /// destination is locked are left in place, and their names are collected for one message
        /// at the end.
        /// </summary>
        public void DistributeUpdateComponents()
        {
            try
            {
                ClsVersion objVersion = new ClsVersion();

                int iSinRun = 0;
                // In single-run mode ("AutoScrutiny" equal to 1), version.xml and scrutiny.xml are
                // handled specially and two config files are merged. A non-numeric value throws
                // here, so the outer catch logs it and nothing is distributed.
                String sSingleRun = objVersion.GetConfigValue("AutoScrutiny");
                if (sSingleRun != string.Empty)
                {
                    iSinRun = System.Convert.ToInt32(sSingleRun);
                }
                // Collects the destination names of locked files, separated by newlines, for the
                // message shown after the loop.
                string fileInUse = "";
                foreach (DLog objLog in m_LogList)
                {
                    int iFileID = objLog.ID;
                    // For ID 42 the pattern is "42_*", which matches extracted files such as
                    // "42_Setup.dll".
                    string sSearch = iFileID.ToString() + "_" + "*";
                    string[] arrFiles = System.IO.Directory.GetFiles(m_FIZip.DirectoryName, sSearch);
                    foreach (String sFile in arrFiles)
                    { 

                        // Finds "\42_" in the full path so that the substring starts at the
                        // separator before the ID prefix.
                        int iIndex = sFile.IndexOf(Path.DirectorySeparatorChar + iFileID.ToString() + "_");
                        string sDestFileName = sFile.Substring(iIndex);
                        // Any name containing THUMBS, in any case, is never installed. It is
                        // deleted when nothing holds it open and otherwise left behind.
                        if (sDestFileName.ToUpper().Contains("THUMBS"))
                        {
                            FileInfo fInfo = new FileInfo(sFile); // To Get File Information
                            bool bFileInUse = FileIsInUse(fInfo);
                            if (bFileInUse == false)
                            {
                                File.Delete(sFile);
                            }
                        }
                        else
                        {
                            // Removes the separator and ID prefix, so "\42_Setup.dll" becomes
                            // "Setup.dll".
                            sDestFileName = sDestFileName.Replace(Path.DirectorySeparatorChar + iFileID.ToString() + "_", "");

                            // A non-empty DestFile renames the file at its destination, replacing
                            // the name taken from the zip.
                            if (objLog.DestFile.Length != 0)
                            {
                                sDestFileName = objLog.DestFile;
                            }
                            // DestFolder is a token such as "[APP_PATH]\sub", which
                            // GetDefaultSystemFolder maps to a real folder.
                            string sSystemFolder = GetDefaultSystemFolder(objLog.DestFolder);
                            if (!Directory.Exists(sSystemFolder))
                            {
                                Directory.CreateDirectory(sSystemFolder);
                            }
                            
                            string sDestFilePath = Path.Combine(sSystemFolder, sDestFileName);
                            System.IO.FileInfo fInfo = new FileInfo(sDestFilePath); // To Get File Information

                            string lower_DestFileName = sDestFileName.ToLower();
                            // These two executables are never copied by this method; their
                            // extracted copies are only deleted.
                            if (lower_DestFileName == "updateengine.exe" ||  lower_DestFileName == "loadarx.exe")
                            {
                                File.Delete(sFile);
                                continue;
                            }
                            // In single-run mode version.xml is discarded. In normal mode the two
                            // service screen executables are discarded instead.
                            if (iSinRun == 1 && lower_DestFileName == "version.xml")
                            {
                                File.Delete(sFile);
                                continue;
                            }
                            else
                            if (iSinRun != 1)
                            {
                                if (lower_DestFileName == "servicescreen.exe" || lower_DestFileName == "newservicescreen.exe")
                                {
                                    File.Delete(sFile);
                                    continue;
                                }
                            }


                            // FileIsInUse may end processes named like the file and wait about a
                            // second before its final answer, so this check can change running
                            // programs.
                            bool bFileInUse = FileIsInUse(fInfo);
                            if (bFileInUse == true)
                            {
                                // Appends the name with a newline separator, so the message lists
                                // one locked file per line.
                                if (fileInUse == string.Empty || fileInUse == null)
                                    fileInUse = sDestFileName;
                                else
                                    fileInUse = fileInUse + "\n" + sDestFileName;
                            }
                            else
                            {
                                // Config.adcr is never copied over. Its settings are merged into
                                // the installed file, and then the download is removed.
                                if (lower_DestFileName == "config.adcr")
                                {
                                    UpdateConfigFile(sFile);
                                    File.Delete(sFile);
                                }
                                else if (iSinRun == 1 && lower_DestFileName == "scrutiny.xml")
                                {
                                    File.Delete(sFile);
                                    AddLocalProposalStatus();
                                }
                                else 
                                {
                                    // In single-run mode these two downloaded config files first
                                    // take SERVER and LOGS from the installed copies, so the copy
                                    // below keeps the local values.
                                    if (iSinRun == 1)
                                    {
                                        if (lower_DestFileName == "servicescreen.exe.config")
                                        {
                                            UpdateServiceScreenConfigFile(sFile);
                                        }
                                        if (lower_DestFileName == "exe_app.exe.config")
                                        {
                                            UpdateExeAppConfigFile(sFile);
                                        }
                                    }

                                    // Overwrites the destination and stamps its creation time with
                                    // the entry's FileDate. The source is deleted only after both
                                    // steps succeed.
                                    File.Copy(sFile, sDestFilePath, true);
                                    File.SetCreationTime(sDestFilePath, objLog.FileDate);
                                    File.Delete(sFile);
                                    SetLableText();
                                }
                            }
                        }
                    }
                }
                // The locked-files message is shown only in normal mode. In single-run mode locked
                // files are skipped without notice, and their sources stay in the folder.
                if (iSinRun != 1)
                {
                    if (fileInUse != string.Empty)
                    {
                        MessageBox.Show("Files are not distributed because those files may be in used.\n" + fileInUse);
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog("Error in DistributeUpdateComponents() in ClsDistribution.cs\n" + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Selects each DGalroza entry whose ServerFile contains one of the comma-separated
        /// versions and copies it to its destination folder. Each copy has its own catch, so one
        /// failed file does not stop the rest.
        /// </summary>
        public void DistributeGalrozaComponents(string sACADVersions)
        {
            try
            {
                // Split does not trim: "2018, 2019" yields " 2019" with a leading space, and that
                // must appear as written inside ServerFile to match.
                string[] expectedversion = sACADVersions.Split(',');
                List<DGalroza> listsDGalroza = new List<DGalroza>();
                foreach(string strvesion in expectedversion)
                {
                    foreach (DGalroza objLog in m_GalrozaList)
                    {
                        // An entry that contains two listed versions is added twice. On the second
                        // pass its source is already deleted, so the copy error is logged.
                        if(objLog.ServerFile.Contains(strvesion))
                        {
                            listsDGalroza.Add(objLog);
                        }   
                    }
                }
                foreach (DGalroza objLog in listsDGalroza)
                {
                    // ServerFile is relative to the zip's folder. The destination keeps only the
                    // file name part of it.
                    string sSourcePath = Path.Combine(m_FIZip.DirectoryName, objLog.ServerFile);
                    FileInfo fInfoSource = new FileInfo(sSourcePath); // To Get File Information

                    string sSystemFolder = GetDefaultSystemFolder(objLog.DestFolder);
                    if (!Directory.Exists(sSystemFolder))
                    {
                        Directory.CreateDirectory(sSystemFolder);
                    }

                    string sDestFilePath = Path.Combine(sSystemFolder, fInfoSource.Name);
                    FileInfo fInfoDest = new FileInfo(sDestFilePath); // To Get File Information
                    bool bFileInUse = FileIsInUse(fInfoDest);

                    try
                    {
                        // Copies with overwrite, sets the creation time from FileDate, then
                        // removes the extracted source.
                        File.Copy(sSourcePath, sDestFilePath, true);
                        File.SetCreationTime(sDestFilePath, objLog.FileDate);
                        File.Delete(sSourcePath);
                    }
                    catch (Exception ex)
                    {
                        ErrorLog("Error in DistributeGalrozaComponents() in ClsDistribution.cs\n" + ex.Message.ToString());
                    }
                    SetLableText();
                }
            }
            catch (Exception ex)
            {
                ErrorLog("Error in DistributeUpdateComponents() in ClsDistribution.cs\n" + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Merges every SETTING from the downloaded config into the installed Config.adcr. New KEYs
        /// are appended and existing ones take the downloaded VALUE, except MachineGUID4LocalRun,
        /// which keeps its installed value.
        /// </summary>
        public void UpdateConfigFile(string sDownloadedConfigFile)
        {
            string sConfigFileName = GetAutoDCRPath();
            sConfigFileName = Path.Combine(sConfigFileName, "Config.adcr");

            string Key = "DCR";
            // Key is passed by ref because GetDecryptConfig switches it to "ADCR" when the DCR
            // decoding does not yield XML. The later reads in this method then reuse that key.
            string sInstalledConfigXml = GetDecryptConfig(ref Key, sConfigFileName);

            System.Xml.XmlDocument doc = new XmlDocument();
            // This parse sits outside the try, so if the installed file does not decode to XML,
            // the exception reaches the caller's catch.
            doc.LoadXml(sInstalledConfigXml);
            try 
            {
                // The downloaded file is decoded through the same key fallbacks as the installed
                // one.
                sInstalledConfigXml = EncryptandDecryptFile(sDownloadedConfigFile);

                System.Xml.XmlDocument doc1 = new XmlDocument();
                doc1.LoadXml(sInstalledConfigXml);

                XmlNodeList downloadedNodeList = doc1.SelectNodes("//SETTINGS/SETTING");
                foreach (XmlNode dXmlNode in downloadedNodeList)
                {
                    string sKey = dXmlNode.Attributes["KEY"].InnerXml;
                    string sValue = dXmlNode.Attributes["VALUE"].InnerXml;

                    // The KEY value is placed straight into the XPath string, so a KEY containing
                    // a quote breaks the query and lands in the catch below.
                    XmlNode node = doc.SelectSingleNode("//SETTINGS/SETTING[@KEY='" + sKey + "']");
                    if (node == null)
                    {
                        XmlNode root = doc.SelectSingleNode("//SETTINGS");
                        XmlNode myNode = doc.CreateElement("SETTING");

                        XmlAttribute attribute = doc.CreateAttribute("KEY");
                        attribute.InnerXml = sKey;
                        myNode.Attributes.Append(attribute);

                        attribute = doc.CreateAttribute("VALUE");
                        attribute.InnerXml = sValue;
                        myNode.Attributes.Append(attribute);

                        root.AppendChild(myNode);
                        // Saves the changed document to the config path, then re-reads that file
                        // through GetDecryptConfig into sInstalledConfigXml.
                        doc.Save(sConfigFileName);

                        sInstalledConfigXml = GetDecryptConfig(ref Key, sConfigFileName);
                    }
                    else
                    {
                        // MachineGUID4LocalRun keeps its local value. Its branch also skips the
                        // save and re-read.
                        if (sKey != "MachineGUID4LocalRun")
                        {
                            if (sValue != node.Attributes["VALUE"].InnerXml)
                            {
                                node.Attributes["VALUE"].InnerXml = sValue;
                            }
                            doc.Save(sConfigFileName);
                            sInstalledConfigXml = GetDecryptConfig(ref Key, sConfigFileName);
                        }
                    }
                }

                // Replaces the config file with the UTF-8 bytes of sInstalledConfigXml. That text
                // is the last GetDecryptConfig result above, or the decoded download if no SETTING
                // was saved.
                using (FileStream fs = File.Create(sConfigFileName))
                {
                    Byte[] info = new UTF8Encoding(true).GetBytes(sInstalledConfigXml);
                    fs.Write(info, 0, info.Length);
                    fs.Close();
                }
            }
            catch (FileNotFoundException ex)
            {
                ErrorLog("Error in UpdateConfigFile() in ClsDistribution.cs\n" + ex.Message.ToString());
            }
            catch (Exception ex)
            {
                ErrorLog("Error in UpdateConfigFile() in ClsDistribution.cs\n" + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Copies the SERVER and LOGS appSettings values from the installed
        /// ServiceScreen.exe.config into the downloaded file and saves it in place. A key missing
        /// locally writes an empty value into the download when the download has that key. If the
        /// installed file is missing, the download is left unchanged and the error is logged.
        /// </summary>
        public void UpdateServiceScreenConfigFile(string sDownloadedConfigFile)
        {
            string sConfigFileName = GetAutoDCRPath();
            sConfigFileName = Path.Combine(sConfigFileName, "ServiceScreen.exe.config");


            try
            {

                XmlDocument xmlDoc1 = new XmlDocument();
                xmlDoc1.Load(sConfigFileName);

                string sServer = "";
                string sLogs = "";
                // Reads SERVER and LOGS from the installed file. Each stays empty when its add
                // element is absent.
                XmlNode xmlNode1 = xmlDoc1.SelectSingleNode("//appSettings/add[@key = 'SERVER']");
                if (xmlNode1 != null)
                {
                    sServer = xmlNode1.Attributes["value"].InnerXml;
                }
                xmlNode1 = xmlDoc1.SelectSingleNode("//appSettings/add[@key = 'LOGS']");
                if (xmlNode1 != null)
                {
                    sLogs = xmlNode1.Attributes["value"].InnerXml;
                }

                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(sDownloadedConfigFile);

                // Overwrites only keys the download already has; missing keys are not added.
                xmlNode1 = xmlDoc.SelectSingleNode("//appSettings/add[@key = 'SERVER']");
                if (xmlNode1 != null)
                {
                    xmlNode1.Attributes["value"].InnerXml = sServer;
                }

                xmlNode1 = xmlDoc.SelectSingleNode("//appSettings/add[@key = 'LOGS']");
                if (xmlNode1 != null)
                {
                    xmlNode1.Attributes["value"].InnerXml = sLogs;
                }

                xmlDoc.Save(sDownloadedConfigFile);
            }
            catch (FileNotFoundException ex)
            {
                ErrorLog("Error in UpdateServiceScreenConfigFile() in ClsDistribution.cs\n" + ex.Message.ToString());
            }
            catch (Exception ex)
            {
                ErrorLog("Error in UpdateServiceScreenConfigFile() in ClsDistribution.cs\n" + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Works the same way for EXE_App.exe.config: the installed SERVER and LOGS values replace
        /// those in the downloaded file, which is saved in place before the caller copies it.
        /// </summary>
        public void UpdateExeAppConfigFile(string sDownloadedConfigFile)
        {
            string sConfigFileName = GetAutoDCRPath();
            sConfigFileName = Path.Combine(sConfigFileName, "EXE_App.exe.config");


            try
            {

                XmlDocument xmlDoc1 = new XmlDocument();
                xmlDoc1.Load(sConfigFileName);

                string sServer = "";
                string sLogs = "";
                XmlNode xmlNode1 = xmlDoc1.SelectSingleNode("//appSettings/add[@key = 'SERVER']");
                if (xmlNode1 != null)
                {
                    sServer = xmlNode1.Attributes["value"].InnerXml;
                }
                xmlNode1 = xmlDoc1.SelectSingleNode("//appSettings/add[@key = 'LOGS']");
                if (xmlNode1 != null)
                {
                    sLogs = xmlNode1.Attributes["value"].InnerXml;
                }

                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(sDownloadedConfigFile);

                xmlNode1 = xmlDoc.SelectSingleNode("//appSettings/add[@key = 'SERVER']");
                if (xmlNode1 != null)
                {
                    xmlNode1.Attributes["value"].InnerXml = sServer;
                }

                xmlNode1 = xmlDoc.SelectSingleNode("//appSettings/add[@key = 'LOGS']");
                if (xmlNode1 != null)
                {
                    xmlNode1.Attributes["value"].InnerXml = sLogs;
                }

                xmlDoc.Save(sDownloadedConfigFile);
            }
            catch (FileNotFoundException ex)
            {
                ErrorLog("Error in UpdateExeAppConfigFile() in ClsDistribution.cs\n" + ex.Message.ToString());
            }
            catch (Exception ex)
            {
                ErrorLog("Error in UpdateExeAppConfigFile() in ClsDistribution.cs\n" + ex.Message.ToString());
            }
        }
        
        /// <summary>
        /// Downloads the server's Config.adcr into the Update subfolder and compares its Corpo_Name
        /// with the installed config. Returns true, with sMessage filled, only when both have the
        /// value and they differ. Otherwise, including on errors, it returns false.
        /// </summary>
        public bool CheckCorporation(ref string sMessage)
        {
            string sPath = System.IO.Path.GetDirectoryName(Application.ExecutablePath);
            sPath = sPath + "//" + "Update";
            // DownloadFile does not throw on failure, so a missing download shows up below as a
            // FileNotFoundException that is logged.
            DownloadFile(@"Config\Config.adcr", sPath + "\\Config.adcr");


            bool bStatus = false;
            string sConfigFileName = GetAutoDCRPath();
            sConfigFileName = Path.Combine(sConfigFileName, "Config.adcr");

            string sInstalledConfigXml = EncryptandDecryptFile(sConfigFileName);

            System.Xml.XmlDocument doc = new XmlDocument();
            // The installed config is parsed outside the try, so a decoding failure here
            // propagates to the caller.
            doc.LoadXml(sInstalledConfigXml);
            try
            {
                string sDownloadedConfigPath = sPath + "\\Config.adcr";
                sInstalledConfigXml = EncryptandDecryptFile(sDownloadedConfigPath);

                System.Xml.XmlDocument doc1 = new XmlDocument();
                doc1.LoadXml(sInstalledConfigXml);

                // If the download has no Corpo_Name, the null node throws, the method logs it and
                // returns false, and the downloaded file is not deleted.
                XmlNode downloadedNode = doc1.SelectSingleNode("//SETTINGS/SETTING[@KEY='Corpo_Name']");
                
                string sValue = downloadedNode.Attributes["VALUE"].InnerXml;

                XmlNode node = doc.SelectSingleNode("//SETTINGS/SETTING[@KEY='Corpo_Name']");
                // An installed config without Corpo_Name is treated as matching any server.
                if (node != null)
                {
                    if (sValue != node.Attributes["VALUE"].InnerXml)
                    {
                        sMessage = "Update terminated because Installed Corporation " + node.Attributes["VALUE"].InnerXml + " is different from downloading Server. \n change the corporation path in UpdateEngine.exe.config";
                        bStatus = true;
                    }
                }

                // Removes the downloaded copy once the comparison is done.
                System.IO.File.Delete(sPath + "\\Config.adcr");


            }
            catch (FileNotFoundException ex)
            {
                ErrorLog("Error in CheckCorporation() in ClsDistribution.cs\n" + ex.Message.ToString());
            }
            catch (Exception ex)
            {
                ErrorLog("Error in CheckCorporation() in ClsDistribution.cs\n" + ex.Message.ToString());
            }
            return bStatus;
        }
        /// <summary>
        /// Compares Corpo_Name in the installed Config.adcr with the server's NewConfig.adcr.
        /// Returns true with sMessage1 filled only when both exist and differ, and returns false
        /// right away when no NewConfig.adcr could be downloaded.
        /// </summary>
        public bool CheckCorporationInConfigAndNewConfig(ref string sMessage1)
        {
            bool bStatus = false;
            string sPath = System.IO.Path.GetDirectoryName(Application.ExecutablePath);
            sPath = sPath + "//" + "Update";
            DownloadFile(@"Config\NewConfig.adcr", sPath + "\\NewConfig.adcr");
            // DownloadFile logs failures instead of throwing, so whether the file exists is the
            // only sign that the download worked.
            if (System.IO.File.Exists(sPath + "\\NewConfig.adcr") == false) 
            {
                return bStatus;
            }


            string sConfigFileName = GetAutoDCRPath();
            sConfigFileName = Path.Combine(sConfigFileName, "Config.adcr");

            string sInstalledConfigXml = EncryptandDecryptFile(sConfigFileName);

            System.Xml.XmlDocument doc = new XmlDocument();
            doc.LoadXml(sInstalledConfigXml);
            try
            {
                string sDownloadedConfigPath = sPath + "\\NewConfig.adcr";
                sInstalledConfigXml = EncryptandDecryptFile(sDownloadedConfigPath);

                System.Xml.XmlDocument doc1 = new XmlDocument();
                doc1.LoadXml(sInstalledConfigXml);

                // A missing Corpo_Name in NewConfig throws, is logged, returns false and leaves
                // the downloaded file in place.
                XmlNode downloadedNode = doc1.SelectSingleNode("//SETTINGS/SETTING[@KEY='Corpo_Name']");

                string sValue = downloadedNode.Attributes["VALUE"].InnerXml;

                XmlNode node = doc.SelectSingleNode("//SETTINGS/SETTING[@KEY='Corpo_Name']");
                if (node != null)
                {
                    if (sValue != node.Attributes["VALUE"].InnerXml)
                    {
                        sMessage1 = "Update will be terminate because Corporation " + node.Attributes["VALUE"].InnerXml + " In Installed Config is different with Corporation " + sValue + " in NewConfig.";
                        bStatus = true;
                    }
                }

                System.IO.File.Delete(sPath + "\\NewConfig.adcr");


            }
            catch (FileNotFoundException ex)
            {
                ErrorLog("Error in CheckCorporationInConfigAndNewConfig() in ClsDistribution.cs\n" + ex.Message.ToString());
            }
            catch (Exception ex)
            {
                ErrorLog("Error in CheckCorporationInConfigAndNewConfig() in ClsDistribution.cs\n" + ex.Message.ToString());
            }


            return bStatus;
        }
        public void DownloadFile(string ftpSourceFile, string localDestinationFilePath)
        {
            string Ftp_UserServer = ConfigurationSettings.AppSettings["userserver"];
            if (Ftp_UserServer == null)
            {
                Ftp_UserServer = "203.0.113.10";
            }
            string Ftp_UserName = ConfigurationSettings.AppSettings["usersname"];
            if (Ftp_UserName == null)
            {
                Ftp_UserName = "ftp_user_example";
            }
            string Ftp_UserPass = ConfigurationSettings.AppSettings["userspass"];
            if (Ftp_UserPass == null)
            {
                Ftp_UserPass = "<FTP_PASSWORD>";
            }
            // Corp has no fallback. If it is missing, the null concatenates as empty and the URL
            // gets an empty segment.
            string Ftp_Corp = ConfigurationSettings.AppSettings["Corp"];
            FtpWebRequest request = null;
            FtpWebResponse response = null;
            Stream responseStream = null;

            try
            {
                string ftpSourcePath = "ftp://" + Ftp_UserServer + "/" + Ftp_Corp + "/" + ftpSourceFile;

                request = (FtpWebRequest)System.Net.WebRequest.Create(ftpSourcePath);
                request.Credentials = new NetworkCredential(Ftp_UserName, Ftp_UserPass);
                request.UseBinary = true;
                // Uses active-mode FTP, binary transfer and a single-use connection.
                request.UsePassive = false;
                request.KeepAlive = false;
                request.Method = WebRequestMethods.Ftp.DownloadFile;

                // The response is obtained before the local file is created, so a failed request
                // leaves any existing local file untouched.
                response = (FtpWebResponse)request.GetResponse();
                responseStream = response.GetResponseStream();

                FileInfo file1 = new FileInfo(localDestinationFilePath);
                // Creates the destination folder if needed and clears its read-only attribute
                // before the file is written.
                Directory.CreateDirectory(file1.DirectoryName);
                DirectoryInfo dir = new DirectoryInfo(file1.DirectoryName);
                // Remove the read-only attribute from the destination folder
                dir.Attributes = dir.Attributes & ~FileAttributes.ReadOnly;

                using (Stream fs = File.Create(localDestinationFilePath))
                {
                    byte[] buffer = new byte[10240];
                    int read;

                    // Copies in 10 KB chunks until Read returns 0 at the end of the stream.
                    while ((read = responseStream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        fs.Write(buffer, 0, read);
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog("Error in DownloadFile() in ClsDistribution.cs\n" + ex.Message.ToString());
            }
            finally
            {
                // Closes the stream and response whether or not the copy succeeded.
                if (responseStream != null)
                    responseStream.Close();
                if (response != null)
                    response.Close();
            }
        }

        /// <summary>
        /// Decodes the installed config.adcr and returns true only when the AutoScrutiny SETTING
        /// has VALUE exactly "1". A missing node or any error returns false.
        /// </summary>
        private bool CheckSingleRunEnable()
        {
            try
            {
                string sConfigFileName = GetAutoDCRPath() + "\\config.adcr";
                string Key = "DCR";
                string sInstalledConfigXml = GetDecryptConfig(ref Key, sConfigFileName);
                System.Xml.XmlDocument doc = new XmlDocument();
                doc.LoadXml(sInstalledConfigXml);

                XmlNode node = doc.SelectSingleNode("//SETTINGS/SETTING[@KEY='AutoScrutiny']");
                if (node == null)
                    return false;
                if (node.Attributes["VALUE"].InnerXml == "1")
                    return true;
                else
                    return false;
            }
            catch (Exception ex)
            {
                ErrorLog("Error in CheckSingleRunEnable() in ClsDistribution.cs\n" + ex.Message.ToString());
            }
            return false;
        }
        /// <summary>
        /// Decodes with the "DCR" key and its fallbacks. Any key change made by GetDecryptConfig is
        /// discarded, since Key is local.
        /// </summary>
        private string EncryptandDecryptFile(string sConfigFileName)
        {
            string Key = "DCR";
            string sInstalledConfigXml = GetDecryptConfig(ref Key, sConfigFileName);
            return sInstalledConfigXml;
        }        
        /// <summary>
        /// Decodes a config file with the given key and uses the text "SETTING" as the sign of a
        /// good decode. If the first result lacks it, the decoded text is written to a temp file
        /// and decoded again with "DCR", and that result only decides whether the "ADCR" attempt
        /// runs. In the "ADCR" case Key is changed through ref and the file's "ADCR" decoding is
        /// returned.
        /// </summary>
        private string GetDecryptConfig(ref string Key, string sConfigFileName)
        {
            string sInstalledConfigXml = "";
            string sInstalledConfigXml1 = "";
            try
            {
                sInstalledConfigXml = GetDecryptConfigValue(Key, sConfigFileName);
                //Check Content XML
                if (sInstalledConfigXml.Contains("SETTING") == false)
                {
                    //Check Prev ADCR Key
                    string tempFileName = System.IO.Path.GetTempFileName();

                    // GetTempFileName creates an empty file, so seeking to the end still writes
                    // from offset 0.
                    using (FileStream fs = new System.IO.FileStream(tempFileName, System.IO.FileMode.OpenOrCreate))
                    {
                        Byte[] info = System.Text.Encoding.ASCII.GetBytes(sInstalledConfigXml);
                        fs.Seek(0, System.IO.SeekOrigin.End);
                        fs.Write(info, 0, info.Length);
                        fs.Close();
                        sInstalledConfigXml1 = GetDecryptConfigValue("DCR", tempFileName);
                        File.Delete(tempFileName);
                    }
                    //Check Content XML
                    if (sInstalledConfigXml1.Contains("SETTING") == false)
                    {
                        // Changing Key here lets callers that pass it by ref, such as
                        // UpdateConfigFile, reuse "ADCR" for later reads.
                        Key = "ADCR";
                        sInstalledConfigXml = GetDecryptConfigValue("ADCR", sConfigFileName);
                        if (sInstalledConfigXml.Contains("SETTING") == false)
                        {
                            tempFileName = System.IO.Path.GetTempFileName();
                            using (FileStream fs = new System.IO.FileStream(tempFileName, System.IO.FileMode.OpenOrCreate))
                            {
                                Byte[] info = System.Text.Encoding.ASCII.GetBytes(sInstalledConfigXml);
                                fs.Seek(0, System.IO.SeekOrigin.End);
                                fs.Write(info, 0, info.Length);
                                fs.Close();
                                sInstalledConfigXml1 = GetDecryptConfigValue("ADCR", tempFileName);
                                File.Delete(tempFileName);
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Returns whatever text was decoded before the error, or an empty string if the
                // first read failed.
                ErrorLog("Error in GetDecryptConfig() in ClsDistribution.cs\n" + ex.Message.ToString());
            }
            return sInstalledConfigXml;
        }
        /// <summary>
        /// XORs each file byte with the key characters in turn, repeating the key. With key "DCR",
        /// bytes 0 to 3 use D, C, R and D. NUL characters are stripped only when the result
        /// contains "SETTING", and the text is always trimmed. A read error is logged and an empty
        /// string is returned.
        /// </summary>
        private string GetDecryptConfigValue(string Key, string sConfigFileName)
        {
            string sInstalledConfigXml = "";
            try
            {
                byte[] fileData = System.IO.File.ReadAllBytes(sConfigFileName);
                char[] key = Key.ToCharArray();
                int fileDataLength = fileData.Length;
                int keyLength = key.Length;
                int keyCounter = 0;
                // Create StringBuilder Object
                System.Text.StringBuilder configXmlBuilder = new System.Text.StringBuilder();

                for (int i = 0; i < fileDataLength; i++)
                {
                    // Wraps the key index back to 0 after the last key character.
                    if (keyCounter == keyLength)
                    {
                        keyCounter = 0;
                    }

                    // Each result byte becomes one char from 0 to 255, so the text is built byte
                    // for byte without any encoding step.
                    char result = Convert.ToChar(fileData[i] ^ Convert.ToByte(key[keyCounter]));
                    configXmlBuilder.Append(result);
                    keyCounter++;
                }
                sInstalledConfigXml = configXmlBuilder.ToString();
                if (sInstalledConfigXml.Contains("SETTING"))
                {
                    sInstalledConfigXml = sInstalledConfigXml.Replace("\0", "");
                }
                sInstalledConfigXml = sInstalledConfigXml.Trim();
            }
            catch (Exception ex)
            {
                ErrorLog("Error in GetDecryptConfigValue() in ClsDistribution.cs\n" + ex.Message.ToString());
            }
            return sInstalledConfigXml;

        }
        /// <summary>
        /// Splits DestPath at its first backslash into an uppercased token and a remainder, maps
        /// the token to a folder, then appends the remainder. For example, "[WINDIR]\System32"
        /// gives the windir variable plus "\System32". An unknown token such as "Plugins\x" is
        /// replaced by the application folder, giving "&lt;app folder&gt;\x". A null DestPath is
        /// logged and yields an empty string.
        /// </summary>
        private string GetDefaultSystemFolder(string DestPath)
        {
            string sGetDefaultSystemFolder = "";
            string sDStokens = "";
            string sDestPath = "";
            try
            {
                // Without a backslash the whole value is the token and nothing is appended.
                if (DestPath.Contains("\\"))
                {
                    sDStokens = DestPath.Substring(0, DestPath.IndexOf('\\'));
                    sDestPath = DestPath.Substring(DestPath.IndexOf('\\'));
                }
                else {
                    sDStokens = DestPath;
                }
                sDStokens = sDStokens.ToUpper();

                switch (sDStokens)
                {
                    case "[APP_PATH]":
                        {
                            sGetDefaultSystemFolder = GetAutoDCRPath();
                            break;
                        }
                    case "[WINDIR]":
                        {
                            sGetDefaultSystemFolder = System.Environment.GetEnvironmentVariable("windir");
                            break;
                        }
                    default:
                        {
                            sGetDefaultSystemFolder = GetAutoDCRPath();
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                ErrorLog("Error in GetDefaultSystemFolder() in ClsDistribution.cs\n" + ex.Message.ToString());
            }
            return sGetDefaultSystemFolder + sDestPath;
        }
        /// <summary>
        /// Returns the folder of the running executable. Installed configs, logs and default
        /// destinations are all resolved from here.
        /// </summary>
        private static String GetAutoDCRPath()
        {
            String sAutoDCRPath = System.IO.Path.GetDirectoryName(Application.ExecutablePath);
            return sAutoDCRPath;
        }

        /// <summary>
        /// Returns false when the file does not exist. Otherwise it clears the file's attributes,
        /// removes an allow ReadData rule for the current user, and tries an exclusive read/write
        /// open. An IOException counts as locked. Other exceptions are logged and leave the result
        /// false.
        /// </summary>
        public bool FileIsInUse(System.IO.FileInfo file, bool bRetry = true)
        {
            bool Locked = false;
            try
            {
                bool blnIsOpen = File.Exists(file.FullName);
                if (!blnIsOpen)
                    return false;

                // Setting Normal clears read-only, so an open for write fails only because of a
                // lock, not because of the attribute.
                File.SetAttributes(file.FullName, FileAttributes.Normal);
                // Filestream Object
                FileStream fs;
                // FileSecurity Objects
                try
                {
                    FileSecurity FSecure = file.GetAccessControl();
                    string CurrentUser = WindowsIdentity.GetCurrent().Name;
                    // RemoveAccessRule removes the matching allow ReadData rule for this user from
                    // the file's ACL, if one exists.
                    FSecure.RemoveAccessRule(new FileSystemAccessRule(CurrentUser, FileSystemRights.ReadData, AccessControlType.Allow));
                    file.SetAccessControl(FSecure);
                }
                catch (PlatformNotSupportedException)
                {
                }
                // Open the file on FileShare.None
                try
                {
                    // FileShare.None fails with IOException when any other handle is open on the
                    // file.
                    fs = file.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None);
                    fs.Close();
                }
                catch (IOException)
                {
                    // stop the process of the file's name once, then look again whether the file is still locked
                    Locked = true;
                    // The recursive call passes false, so at most one retry happens: processes are
                    // ended, the code waits 1000 ms, and the second answer is final.
                    if (bRetry)
                    {
                        GetProcessesOfFileInUse(file.FullName);
                        Thread.Sleep(1000);
                        Locked = FileIsInUse(file, false);
                    }
                }

            }
            catch (Exception ex)
            {
                ErrorLog("Error in FileIsInUse() in ClsDistribution.cs\n" + ex.Message.ToString());
            }
            return Locked;
        }

        /// <summary>
        /// Ends every process whose name matches the file name without its extension, ignoring
        /// case; for "C:\App\LoadAutoDCR.exe" that is any process named LoadAutoDCR. Process IDs up
        /// to 4 are skipped. The first exception, such as access denied on Kill, is logged and
        /// stops the scan, so later processes are not checked.
        /// </summary>
        public List<Process> GetProcessesOfFileInUse(string filePath)
        {
            List<Process> processesOfRunningFile = new List<Process>();

            try

            {

                String strfileName = Path.GetFileNameWithoutExtension(filePath).ToUpper();
                Process[] runningProcesses = Process.GetProcesses();

                foreach (Process p in runningProcesses)
                {
                    if (p.Id > 4)
                    {
                        string sProcessName = p.ProcessName.ToUpper();

                        if (sProcessName == strfileName)
                        {
                            // CloseMainWindow only sends a close request; Kill then ends the
                            // process without waiting for it.
                            p.CloseMainWindow();
                            p.Kill();
                            p.Close();
                            p.Dispose();
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                ErrorLog("Error in GetProcessesOfFileInUse() in ClsDistribution.cs\n" + ex.Message.ToString());
            }
           


            return processesOfRunningFile;
        }
        /// <summary>
        /// Appends a timestamped line to Update_Engine_Log.txt in the application folder, but only
        /// when the LOGS appSetting is 1. A dated header is written once per day. A missing LOGS
        /// setting gives null, and Convert.ToInt16 turns null into 0. A non-numeric value throws
        /// out of this method because the parse is outside the try.
        /// </summary>
        public static void addMyLog(String LogText)
        {
            String sPath = System.IO.Path.GetDirectoryName(Application.ExecutablePath);
            string sDestFilePath = System.IO.Path.Combine(sPath, "Update_Engine_Log.txt");

            string User = WindowsIdentity.GetCurrent().Name; //For Read Access
            RemoveDirectorySecurity(sPath, User, FileSystemRights.ReadData, AccessControlType.Allow);

            int iLogState = 0;
            string sLogs = ConfigurationSettings.AppSettings["LOGS"];
            if (sLogs != string.Empty)
            {
                iLogState = System.Convert.ToInt16(sLogs);
            }
            if (iLogState == 1)
            {
                // Create StreamWriter objects to files to write to
                FileStream fsLog = null;
                System.IO.StreamWriter swLog = null;
                String strContent = "";
                bool bFileExists = System.IO.File.Exists(sDestFilePath);
                if (bFileExists)
                {
                    // The whole log is read so the code can check whether today's header has
                    // already been written.
                    strContent = System.IO.File.ReadAllText(sDestFilePath);
                }
                try
                {
                    fsLog = new FileStream(sDestFilePath, FileMode.OpenOrCreate, FileAccess.Write);
                    swLog = new System.IO.StreamWriter(fsLog);
                    // Seeking to the end makes every write append instead of overwriting from the
                    // start.
                    swLog.BaseStream.Seek(0, SeekOrigin.End);
                    string sCheckString = "*--------------------------" + System.DateTime.Now.ToString("dd-MM-yyyy") + " --------------------------*";
                    if (strContent.Contains(sCheckString) == true)
                    {
                        swLog.WriteLine("@ " + System.DateTime.Now.ToString("HH:mm:ss") + " - " + LogText);
                    }
                    else
                    {
                        // When a new day starts in an existing log, a closing rule is written
                        // before the new header.
                        if (bFileExists == true)
                        {
                            swLog.WriteLine("*---------------------------------------------------------------*\n\n");
                        }

                        if (bFileExists == true)
                        {
                            swLog.WriteLine("\r\r\r\n\n\n" + "*--------------------------" + System.DateTime.Now.ToString("dd-MM-yyyy") + " --------------------------* ");
                        }
                        else
                        {
                            swLog.WriteLine("\n" + "*--------------------------" + System.DateTime.Now.ToString("dd-MM-yyyy") + " --------------------------* ");
                        }

                        swLog.WriteLine("@ " + System.DateTime.Now.ToString("HH:mm:ss") + " - " + LogText);

                    }

                }
                catch (Exception ex)
                {
                    // Errors here are shown in a message box, not passed to ErrorLog.
                    MessageBox.Show(ex.Message.ToString());
                }
                finally
                {
                    if (swLog != null)
                    {
                        // Flush the buffer to the log file
                        swLog.Flush();
                        swLog.Close();
                    }
                }

            }
        }

        /// <summary>
        /// Removes the matching access rule from the folder's ACL. Only
        /// PlatformNotSupportedException is swallowed, so other failures propagate to the caller.
        /// </summary>
        public static void RemoveDirectorySecurity(String FolderPath, String Account, FileSystemRights Rights, AccessControlType ControlType)
        {
            DirectoryInfo dInfo = new DirectoryInfo(FolderPath);

            try
            {
                DirectorySecurity Security = dInfo.GetAccessControl();
                // Rights Removal
                Security.RemoveAccessRule(new FileSystemAccessRule(Account, Rights, ControlType));
                dInfo.SetAccessControl(Security);
            }
            catch (PlatformNotSupportedException)
            {
            }
        }
        /// <summary>
        /// Appends " ." to the label five times. On the sixth call it removes every " ." from the
        /// label text and resets the count. For example, "Copying" grows to "Copying . . . . ." and
        /// then returns to "Copying". A label whose own text contains " ." also loses those
        /// characters.
        /// </summary>
        void SetLableText()
        {
            if (iDotCnt < 5)
            {
                m_Status = m_lblCurrStatus.Text;
                m_lblCurrStatus.Text = m_Status + " .";
                iDotCnt = iDotCnt + 1;
            }
            else
            {
                m_Status = m_lblCurrStatus.Text;
                m_Status = m_Status.Replace(" .", string.Empty);
                m_lblCurrStatus.Text = m_Status;
                iDotCnt = 0;
            }
        }
        /// <summary>
        /// Opens Scrutiny.xml in the application folder and, for the first File element whose
        /// Status is 2, sets Status to 0 and ExecStatus to -1, then saves. It does nothing if the
        /// file is absent. A missing ExecStatus attribute throws and is logged, and then nothing is
        /// saved.
        /// </summary>
        private void AddLocalProposalStatus()
        {
            XmlDocument xmlDoc = new XmlDocument();
            try
            {
                string sPath = GetAutoDCRPath();
                string sScrutinyFilePath = System.IO.Path.Combine(sPath, "Scrutiny.xml");
                if (System.IO.File.Exists(sScrutinyFilePath) == false)
                {
                    return ;
                }
                int iExecStatus = -1;
                int iStatus = 0;
                xmlDoc.Load(sScrutinyFilePath);
                // SelectSingleNode returns only the first match, so other entries with Status 2
                // are left unchanged.
                XmlNode xmlNodeEle = xmlDoc.SelectSingleNode("//ScrutinyFile/File[@Status = 2]");
                if (xmlNodeEle != null)
                {
                    xmlNodeEle.Attributes["Status"].InnerXml = iStatus.ToString();
                    xmlNodeEle.Attributes["ExecStatus"].InnerXml = iExecStatus.ToString();
                    xmlDoc.Save(GetAutoDCRPath() + "\\Scrutiny.xml");
                }
            }
            catch (Exception ex)
            {
                ErrorLog("Error in AddLocalProposalStatus() in ClsDistribution.cs\n" + ex.Message.ToString());
            }
            finally
            {
                xmlDoc = null;
            }
        }

        /// <summary>
        /// Appends a timestamped entry and a separator line to a per-day file under ErrorLogs.
        /// Every exception is swallowed, so logging never throws back into the many catch blocks
        /// that call it.
        /// </summary>
        static public void ErrorLog(String LogText)
        {
            FileStream fsLog = null;
            System.IO.StreamWriter swLog = null;
            try
            {
                String strPath = CreateDirectory("ErrorLogs");
                // DateTime.Today formatted as dd_MM_yyyy starts a new log file each calendar day.
                String strDestFilePath = strPath + "\\UpdateEngine_Error_LOG_" + DateTime.Today.ToString("dd_MM_yyyy") + ".log";

                fsLog = new FileStream(strDestFilePath, FileMode.OpenOrCreate, FileAccess.Write);
                swLog = new System.IO.StreamWriter(fsLog);
                // Seeking to the end appends to an existing day's file instead of overwriting its
                // start.
                swLog.BaseStream.Seek(0, SeekOrigin.End);

                DateTime dt = DateTime.Now;
                string str1 = dt.ToLongTimeString();
                swLog.WriteLine(str1 + " @ " + LogText);
                swLog.WriteLine("*-------------*--------------*--------------*--------------*--------------*");
            }
            catch (Exception)
            {
               
            }
            finally
            {
                if (swLog != null)
                {
                    // Flush the buffer to the log file
                    swLog.Flush();
                    swLog.Close();
                }
            }
        }
        /// <summary>
        /// Ensures the named subfolder exists under the application folder and removes the current
        /// user's allow ReadData rule on both folders. It returns the full subfolder path.
        /// </summary>
        static public string CreateDirectory(string sDirName)
        {
            string sPath = GetAutoDCRPath();

            string User = WindowsIdentity.GetCurrent().Name; //For Read Access
            RemoveDirectorySecurity(sPath, User, FileSystemRights.ReadData, AccessControlType.Allow);

            string fullFileName = System.IO.Path.Combine(sPath, sDirName);

            if (!Directory.Exists(fullFileName))
            {
                System.IO.Directory.CreateDirectory(fullFileName);
            }
            RemoveDirectorySecurity(fullFileName, User, FileSystemRights.ReadData, AccessControlType.Allow);
            return fullFileName;
        }

    }
}
