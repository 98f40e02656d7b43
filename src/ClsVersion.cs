/*
 * Keeps an XML settings file, Config.adcr, beside the running assembly, storing it with each byte
 * XORed against a repeating text key, and answers settings questions from it. Reads go through
 * GetDecryptConfig, which tries the caller's key and falls back to ADCR when the text lacks
 * SETTING, reporting the key it settled on through its ref parameter so a later re-encode can use
 * it. The setting readers and writers first call CopyADCRConfigFile, which replaces Config.adcr
 * with Config.org when the file cannot be decoded into XML. Writers change a SETTING element, save
 * plain XML, pass that file through the same XOR to encode it again, and overwrite the file.
 * Caught failures are appended by ErrorLog to a daily file under ErrorLogs, and the static
 * iAttempt and m_bLogging fields are state shared across all calls.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Text;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Windows.Forms;

namespace UpdateEngine
{
    /// <summary>
    /// Holds no instance fields, so the instance methods need an object only to be called and share
    /// the same static state as the static ones.
    /// </summary>
    class ClsVersion
    {
        #region "VARIABLES"
        /// <summary>
        /// Counts retries of IsValidConfigFile across its recursive calls; it is reset to 0 only
        /// when the last retry fails.
        /// </summary>
        public static int iAttempt;
        /// <summary>
        /// Set while ErrorLog runs, so a failure that calls ErrorLog again (through CreateDirectory
        /// or RemoveDirectorySecurity) returns at once instead of recursing.
        /// </summary>
        private static bool m_bLogging = false;
        public static string m_sCorporation;
        #endregion

        #region "METHODS"

        #region "IsValidConfigFile"
        /// <summary>
        /// This is used to decrypt config file
        /// </summary>
        /// <returns>bool</returns>
        public static bool IsValidConfigFile(string Key = "DCR")
        {
            // The file counts as valid when its decoded text parses as XML; what the settings
            // contain is not checked.
            bool bIsValid = false;
            try
            {
                #region "VALIDATE"
                string sProcessName = AppDomain.CurrentDomain.FriendlyName;
                // The process name is the friendly name cut at its first dot. Without a dot,
                // IndexOf gives -1 and Substring throws. Here that is caught and makes every
                // attempt fail; in methods where this step comes before any try, the exception
                // reaches the caller.
                sProcessName = sProcessName.Substring(0, sProcessName.IndexOf('.'));
                string sFile = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                sFile = Path.Combine(sFile, "Config.adcr");

                // Errors inside GetDecryptConfig's decoding are logged rather than thrown, so an
                // unreadable file usually shows up here as a LoadXml exception on text that is not
                // XML.
                string sContent = EncryptandDecryptFile(ref Key, sFile);
                XmlDocument oXmldoc = new XmlDocument();
                oXmldoc.LoadXml(sContent);
                bIsValid = true;

                #endregion "VALIDATE"
            }
            catch (Exception)
            {
                // Each failure raises iAttempt and retries. Starting from 0, the first failure
                // makes it 1 and the second makes it 2; the third failure finds it above 1, resets
                // it and returns false, so there are at most three attempts.
                if (iAttempt > 1)
                {
                    bIsValid = false;
                    iAttempt = 0;
                    return bIsValid;
                }
                iAttempt++;
                // Retries pass ADCR as the first key to try, so GetDecryptConfig starts with that
                // key instead of DCR.
                bIsValid = IsValidConfigFile("ADCR");
            }
            return bIsValid;
        }

        #endregion "IsValidConfigFile"

        #region "UpdateConfigFile"
        /// <summary>
        /// This is used to Update Config File
        /// </summary>
        /// <param name="sKey"></param>
        /// <param name="sValue"></param>
        public void UpdateConfigFile(string sKey, string sValue)
        {
            // Restores Config.adcr from Config.org first when it cannot be decoded, so the edit
            // below starts from a readable file.
            CopyADCRConfigFile();
            String sProcessName = AppDomain.CurrentDomain.FriendlyName;
            sProcessName = sProcessName.Substring(0, sProcessName.IndexOf('.'));
            String sFile = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            sFile = Path.Combine(sFile, "Config.adcr");
            FileInfo finfo = new FileInfo(sFile);
            // Returns true both for a locked file and for a missing one, and either way the method
            // returns without changing anything.
            bool bFileexists = FileIsInUse(finfo);
            if (bFileexists)
            {
                return;
            }
            string Key = "DCR";
            // Key may come back as ADCR through ref, and that key is used again below. Parsing
            // sits outside the try, so a LoadXml error here reaches the caller instead of the log.
            string sContent = EncryptandDecryptFile(ref Key, sFile);
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.LoadXml(sContent);
            try
            {
                // Finds the SETTING with this KEY under any SETTINGS element. When there is none,
                // a new SETTING with KEY and VALUE attributes is appended to the first SETTINGS
                // node; with no SETTINGS element, the append throws and is logged.
                XmlNode xmlnode = xmldoc.SelectSingleNode("//SETTINGS/SETTING[@KEY='" + sKey + "']");
                if (xmlnode == null)
                {
                    XmlNode parentnode = xmldoc.SelectSingleNode("//SETTINGS");

                    XmlElement settingnode = xmldoc.CreateElement("SETTING");
                    XmlAttribute settingattribute = xmldoc.CreateAttribute("KEY");
                    settingattribute.Value = sKey;
                    settingnode.Attributes.Append(settingattribute);
                    settingattribute = xmldoc.CreateAttribute("VALUE");
                    settingattribute.Value = sValue;
                    settingnode.Attributes.Append(settingattribute);
                    parentnode.AppendChild(settingnode);
                    // Saving writes plain XML to the config path. Reading that file back through
                    // the decoder XORs it again, which produces the encoded text written below.
                    xmldoc.Save(sFile);
                    sContent = EncryptandDecryptFile(ref Key, sFile);
                }
                else
                {
                    // If the matching SETTING has no VALUE attribute, the indexer yields null and
                    // the assignment throws, which the outer catch logs.
                    xmlnode.Attributes["VALUE"].Value = sValue;
                    xmldoc.Save(sFile);
                    sContent = EncryptandDecryptFile(ref Key, sFile);
                }
                FileStream fs = null;
                try
                {
                    // File.Create truncates the file the save just wrote. The encoded characters
                    // are then written as UTF-8 bytes without a byte-order mark, since GetBytes
                    // does not add the preamble.
                    fs = File.Create(sFile);
                    byte[] info = new UTF8Encoding(true).GetBytes(sContent);
                    fs.Write(info, 0, info.Length);
                    fs.Close();
                }
                catch (Exception ex)
                {
                    ErrorLog("Error Occured in" + sProcessName + " in ClsVersion.cs with UpdateConfigFile() \n " + ex.Message + "\n" + ex.StackTrace);
                }
                finally
                {
                    if (fs != null)
                    {
                        fs.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog("Error Occured in" + sProcessName + " in ClsVersion.cs with UpdateConfigFile() \n " + ex.Message + "\n" + ex.StackTrace);
            }
        }
        /// <summary>
        /// This is used to Update Config File
        /// </summary>
        /// <param name="sDownloadedConfigFile"></param>
        /// <param name="sUpdateKey"></param>
        /// <param name="sUpdateValue"></param>
        public static void UpdateConfigFile(string sDownloadedConfigFile , string sUpdateKey, string sUpdateValue)
        {
            // Unlike the instance overload, this one does not check whether the file is in use,
            // and it uses the downloaded config only to see whether that config carries
            // sUpdateKey.
            CopyADCRConfigFile();
            String sProcessName = AppDomain.CurrentDomain.FriendlyName;
            sProcessName = sProcessName.Substring(0, sProcessName.IndexOf('.'));
            String sFile = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            sFile = Path.Combine(sFile, "Config.adcr");
            string Key = "DCR";
            // Key may come back as ADCR through ref; the same key then decodes the downloaded file
            // and encodes the installed one again. Parsing here is outside the try, so a bad
            // installed config throws to the caller.
            string sContent = GetDecryptConfig(ref Key, sFile);
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.LoadXml(sContent);
            try
            {
                sContent = EncryptandDecryptFile(ref Key, sDownloadedConfigFile);
                XmlDocument xmldownloadeddoc = new XmlDocument();
                xmldownloadeddoc.LoadXml(sContent);
                XmlNodeList downloadedconfignodelist = xmldownloadeddoc.SelectNodes("//SETTINGS/SETTING");
                string sKey ;
                string sNewValue;
                bool bUpdated = false;
                foreach (XmlNode xmlnode in downloadedconfignodelist)
                {
                    // Keys are compared exactly and case-sensitively with sUpdateKey; each
                    // matching SETTING in the downloaded file repeats the update below.
                    sKey = xmlnode.Attributes["KEY"].InnerXml;
                    if (sKey == sUpdateKey)
                    {
                        // The value written is always the caller's sUpdateValue, not the VALUE
                        // that the downloaded file holds for this key.
                        sNewValue = sUpdateValue;
                        bUpdated = true;

                        XmlNode curconfignode = xmldoc.SelectSingleNode("//SETTINGS/SETTING[@KEY='" + sKey + "']");
                        if (curconfignode == null)
                        {
                            XmlNode parentnode = xmldoc.SelectSingleNode("//SETTINGS");

                            XmlElement settingnode = xmldoc.CreateElement("SETTING");
                            XmlAttribute settingattribute = xmldoc.CreateAttribute("KEY");
                            settingattribute.InnerXml = sKey;
                            settingnode.Attributes.Append(settingattribute);
                            settingattribute = xmldoc.CreateAttribute("VALUE");
                            settingattribute.Value = sNewValue;
                            settingnode.Attributes.Append(settingattribute);
                            parentnode.AppendChild(settingnode);
                            xmldoc.Save(sFile);
                            sContent = GetDecryptConfig(ref Key, sFile);
                        }
                        else 
                        {
                            // The attribute is changed only when it differs, but the document is
                            // saved and encoded again either way, so any matching key leads to the
                            // file being rewritten.
                            if (sNewValue != curconfignode.Attributes["VALUE"].InnerXml)
                            {
                                curconfignode.Attributes["VALUE"].Value = sNewValue;
                            }
                            xmldoc.Save(sFile);
                            sContent = GetDecryptConfig(ref Key, sFile);
                        }
                    }
                }
                // without the key in the downloaded config nothing changed, and the installed config stays as it is
                if (bUpdated)
                {
                    // Overwrites the installed config with the text encoded during the last
                    // matching pass; a failure here is logged by the outer catch.
                    FileStream fs = File.Create(sFile);
                    byte[] info = new UTF8Encoding(true).GetBytes(sContent);
                    fs.Write(info, 0, info.Length);
                    fs.Close();
                }
            }
            catch (Exception ex)
            {
                ErrorLog("Error Occured in" + sProcessName + " in ClsVersion.cs with UpdateConfigFile() \n " + ex.Message + "\n" + ex.StackTrace);
            }
        }
        #endregion "UpdateConfigFile"

        #region "FileIsInUse"
        /// <summary>
        /// To check whether the file is in use
        /// </summary>
        /// <param name="file"></param>
        /// <returns>returns true/false</returns>
        public static bool FileIsInUse(FileInfo file)
        {
            String sProcessName = AppDomain.CurrentDomain.FriendlyName;
            sProcessName = sProcessName.Substring(0, sProcessName.IndexOf('.'));

            bool bFileOpen = false;
            // A missing file is reported as in use, so callers treat it the same as a locked one.
            bool bFileExists = File.Exists(file.FullName);
            if (!bFileExists)
            {
                return true;
            }
            //Normal reset
            File.SetAttributes(file.FullName, FileAttributes.Normal);
            FileStream oStream = null;

            //Deny Read permission for self
            try
            {
                // Removes the current user's explicit allow rule for ReadData from the file's
                // access list. On platforms without access control, the
                // PlatformNotSupportedException is ignored and the check goes on.
                FileSecurity oFileSecurity = file.GetAccessControl();
                string sIdentity = WindowsIdentity.GetCurrent().Name;
                oFileSecurity.RemoveAccessRule
                (new FileSystemAccessRule(sIdentity, FileSystemRights.ReadData, AccessControlType.Allow));
                file.SetAccessControl(oFileSecurity);
            }
            catch (PlatformNotSupportedException)
            {
            }
            try
            {
                // Opening read-write with no sharing fails with an IOException while another
                // handle is open, which marks the file as in use. Other exceptions, such as
                // UnauthorizedAccessException, are not caught here and reach the caller.
                oStream = file.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None);
                oStream.Close();
            }
            catch (IOException ex)
            {
                bFileOpen = true;
                ErrorLog("Error Occured in" + sProcessName + " in ClsVersion.cs with FileIsInUse() \n " + ex.Message + "\n" + ex.StackTrace);
            }
          
            return bFileOpen;
        }
        #endregion "FileIsInUse"

        #region "GetAutoDCRPath"
        /// <summary>
        /// To Get AutoDCR Path
        /// </summary>
        /// <returns>sautodcrlocation</returns>
        public static string GetAutoDCRPath()
        {
            // Every config, log and copy path is built from this folder of the executing assembly,
            // not from the working directory.
            return System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }
        #endregion "GetAutoDCRPath"

        #region "EncryptandDecryptFile" 
        /// <summary>
        /// This function is used to Encrypt and Decrypt config file
        /// </summary>
        /// <returns>
        ///  string
        /// </returns>
        public static string EncryptandDecryptFile(ref string sKey, String sConfigFileName)
        {
            // Decoding and encoding are the same operation because each byte is XORed with the
            // key, so one routine serves both. sKey is passed on by ref and may come back changed.
            return GetDecryptConfig(ref sKey, sConfigFileName);
        }
        
        /// <summary>
        /// This function is used to Get config value
        /// </summary>
        /// <returns>sValue</returns>
        public static string GetConfigValue(string sFile, string Key)
        {
            CopyADCRConfigFile();
            String sProcessName = AppDomain.CurrentDomain.FriendlyName;
            sProcessName = sProcessName.Substring(0, sProcessName.IndexOf('.'));
            // An empty string is returned when the key is absent and when any exception is caught,
            // so callers cannot tell a missing setting from an empty one.
            string sValue = "";
            XmlDocument xdoc = null;
            XmlNode oNode = null;
            try
            {
                #region "DECRYPTION"
                string Key1 = "DCR";
                string sContent = GetDecryptConfig(ref Key1, sFile);
                xdoc = new XmlDocument();
                xdoc.LoadXml(sContent);
                #endregion "DECRYPTION"

                oNode = xdoc.SelectSingleNode("//SETTINGS/SETTING[@KEY='" + Key + "']");
                if (oNode == null)
                {
                    return sValue;
                }

                sValue = oNode.Attributes["VALUE"].InnerXml;
                return sValue;
            }
            catch (Exception ex)
            {
                ErrorLog("Error Occured in" + sProcessName + " in ClsVersion.cs with GetConfigValue() \n " + ex.Message + "\n" + ex.StackTrace);
                return sValue;
            }
            finally
            {
                xdoc = null;
                oNode = null;
            }

        }

        /// <summary>
        /// This function is used to Get config value of the installed config file
        /// </summary>
        /// <returns>sValue</returns>
        public string GetConfigValue(string Key)
        {
            // Reads the installed Config.adcr; the static overload can read any file encoded the
            // same way.
            return GetConfigValue(GetAutoDCRPath() + "\\Config.adcr", Key);
        }

        /// <summary>
        /// This function is used to compare the installed version with the given version, part by part as numbers
        /// </summary>
        /// <returns>more than 0 when the given version is newer, less than 0 when it is older, else 0</returns>
        public int CompareVersionStrings(string sLatestVersion)
        {
            // Both versions are split on dots and compared part by part as numbers, so 1.10 counts
            // as newer than 1.9, where a text comparison would say otherwise.
            string[] arrInstalled = GetVersion().Split('.');
            string[] arrLatest = sLatestVersion.Split('.');
            for (int i = 0; i < Math.Max(arrInstalled.Length, arrLatest.Length); i++)
            {
                // A missing part counts as 0. For example, installed 1.2 against 1.2.0 gives 0,
                // and installed 1.2 against 1.10.0 stops at the second part with 10.CompareTo(2) =
                // 1. An empty or non-numeric part, including the single empty part that an empty
                // GetVersion result gives, makes Convert.ToInt64 throw a FormatException to the
                // caller.
                long lInstalled = i < arrInstalled.Length ? Convert.ToInt64(arrInstalled[i]) : 0;
                long lLatest = i < arrLatest.Length ? Convert.ToInt64(arrLatest[i]) : 0;
                if (lInstalled != lLatest)
                {
                    // The first differing part decides the result, which is -1 or 1.
                    return lLatest.CompareTo(lInstalled);
                }
            }
            return 0;
        }

        /// <summary>
        /// This function is used to Get decrypted config
        /// </summary>
        /// <returns>
        /// decrypted string
        /// </returns>
        public static string GetDecryptConfig(ref string Key , String sConfigFileName)
        {
            String sProcessName = AppDomain.CurrentDomain.FriendlyName;
            sProcessName = sProcessName.Substring(0, sProcessName.IndexOf('.'));
            // sDecryptValue holds the first-pass text and is the only value returned;
            // sDecryptedValue holds second-pass text that is used only in the checks.
            string sDecryptValue = "";
            string sDecryptedValue = "";
            try
            {
                // First pass with the caller's key. Text containing SETTING is taken as decoded,
                // and the fallbacks are skipped.
                sDecryptValue = GetDecryptConfigValue(Key, sConfigFileName );
                if (!sDecryptValue.Contains("SETTING"))
                {
                    // Because GetDecryptConfigValue reads only from files, the first-pass text is
                    // written as ASCII bytes to a new temporary file, decoded again there with
                    // DCR, and the temporary file is then deleted.
                    string sTempPath = Path.GetTempFileName();
                    using (FileStream objFileStream = new FileStream(sTempPath, FileMode.OpenOrCreate))
                    {
                        byte[] bytes = Encoding.ASCII.GetBytes(sDecryptValue);
                        objFileStream.Seek(0, SeekOrigin.End);
                        objFileStream.Write(bytes, 0, bytes.Length);
                        objFileStream.Close();
                        sDecryptedValue = GetDecryptConfigValue("DCR", sTempPath);
                        File.Delete(sTempPath);
                    }
                    if (!sDecryptedValue.Contains("SETTING"))
                    {
                        // When neither pass shows SETTING, Key is set to ADCR for the caller and
                        // the original file is decoded with ADCR. This result is what is returned,
                        // even if the ADCR temporary-file pass below also finds no SETTING.
                        Key = "ADCR";
                        sDecryptValue = GetDecryptConfigValue("ADCR", sConfigFileName );
                        if (!sDecryptValue.Contains("SETTING"))
                        {
                            sTempPath = Path.GetTempFileName();
                            using (FileStream objFileStream = new FileStream(sTempPath, FileMode.OpenOrCreate))
                            {
                                byte[] bytes = Encoding.ASCII.GetBytes(sDecryptValue);
                                objFileStream.Seek(0, SeekOrigin.End);
                                objFileStream.Write(bytes, 0, bytes.Length);
                                objFileStream.Close();
                                sDecryptedValue = GetDecryptConfigValue("ADCR", sTempPath);
                                File.Delete(sTempPath);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLog("Error Occured in" + sProcessName + " in ClsVersion.cs with GetDecryptConfig() \n " + ex.Message + "\n" + ex.StackTrace);
            }
            // On an exception, the text gathered so far is returned, possibly empty; callers
            // notice the failure when LoadXml rejects it.
            return sDecryptValue;
        }

        /// <summary>
        /// This function is used to Get decrypted config value
        /// </summary>
        /// <returns>
        /// decrypted string
        /// </returns>
        public static string GetDecryptConfigValue(string Key, String sConfigFileName)
        {
            String sProcessName = AppDomain.CurrentDomain.FriendlyName;
            sProcessName = sProcessName.Substring(0, sProcessName.IndexOf('.'));
            string sDecryptValue = "";
           
            try
            {
                // The whole file is read into memory; a read failure is logged and an empty string
                // is returned.
                byte[] bytes = File.ReadAllBytes(sConfigFileName);
                char[] keyChars = Key.ToCharArray();
                int bytesLength = bytes.Length;
                int keyLength = keyChars.Length;
                int iCount = 0;
                StringBuilder objStringBuilder = new StringBuilder();
                for (int i = 0; i < bytesLength; i++)
                {
                    // The key index wraps back to 0 after the key's last character, so the key
                    // repeats over the whole file.
                    if (iCount == keyLength)
                    {
                        iCount = 0;
                    }
                    // Each byte is XORed with the key character's code and kept as one char from 0
                    // to 255. With key DCR, bytes 0, 1, 2 and 3 use D, C, R and D. Convert.ToByte
                    // throws for a key character above 255.
                    char cBytes = (char)(bytes[i] ^ Convert.ToByte(keyChars[iCount]));
                    objStringBuilder.Append(cBytes);
                    iCount += 1;
                }
                sDecryptValue = objStringBuilder.ToString();
                // Null characters are removed only when the text contains SETTING; other text
                // keeps them, and white space at both ends is trimmed in both cases.
                if (sDecryptValue.Contains("SETTING"))
                {
                    sDecryptValue = sDecryptValue.Replace("\0", "");
                }
                sDecryptValue = sDecryptValue.Trim();
            }
            catch (Exception ex)
            {
                ErrorLog("Error Occured in" + sProcessName + " in ClsVersion.cs with GetDecryptConfigValue() \n " + ex.Message + "\n" + ex.StackTrace);
            }
           
            return sDecryptValue;       
        }

        /// <summary>
        /// This function is used to Copy File
        /// </summary>
        /// <returns>none</returns>
        public static void CopyFile(string sCurrFileName, string sNewFileName)
        {
            String sProcessName = AppDomain.CurrentDomain.FriendlyName;
            sProcessName = sProcessName.Substring(0, sProcessName.IndexOf('.'));
            try
            {
                string sDpath = GetAutoDCRPath();
                string sIdentity = WindowsIdentity.GetCurrent().Name;
                // Removes the current user's ReadData allow rule from the application folder
                // before copying. A failure there is logged inside RemoveDirectorySecurity, and
                // the copy still runs.
                RemoveDirectorySecurity(sDpath, sIdentity, FileSystemRights.ReadData, AccessControlType.Allow);
                string sMpath = Path.Combine(sDpath, sCurrFileName);
                string sNewPath = Path.Combine(sDpath, sNewFileName);
                if (File.Exists(sNewPath))
                {
                    File.Delete(sNewPath);
                }
                // Both names are combined with the application folder, but Path.Combine returns
                // the second argument unchanged when it is rooted, so the full paths that
                // CopyADCRConfigFile passes are used as given.
                File.Copy(sMpath, sNewPath, true);
            }
            catch (Exception ex)
            {
                ErrorLog("Error Occured in" + sProcessName + " in ClsVersion.cs with CopyFile() \n " + ex.Message + "\n" + ex.StackTrace);
            }
        }

        /// <summary>
        /// This function is used to Get Version
        /// </summary>
        /// <returns>sVersion</returns>
        public string GetVersion()
        {
            // Restores the config from Config.org first if it cannot be decoded.
            CopyADCRConfigFile();
            String sProcessName = AppDomain.CurrentDomain.FriendlyName;
            sProcessName = sProcessName.Substring(0, sProcessName.IndexOf('.'));
            XmlDocument xdoc = null;
            XmlNode oNode = null;           

            try
            {
                #region "DECRYPTION"
                string Key = "DCR";
                // Uses config.adcr in lower case; Windows file names ignore case, so this is the
                // same Config.adcr the other methods use.
                string sContent = GetDecryptConfig(ref Key, GetAutoDCRPath() + "\\config.adcr");
                xdoc = new XmlDocument();
                xdoc.LoadXml(sContent);
                #endregion "DECRYPTION"

                string sVersion = "";
                // The version is the VALUE of the SETTING keyed Version_Name. An empty string is
                // returned when it is absent or anything fails, and CompareVersionStrings cannot
                // parse that.
                oNode = xdoc.SelectSingleNode("//SETTINGS/SETTING[@KEY='Version_Name']");
                if (oNode == null)
                {
                    return sVersion;
                }

                sVersion = oNode.Attributes["VALUE"].InnerXml;
                return sVersion;
            }
            catch (Exception ex)
            {
                ErrorLog("Error Occured in" + sProcessName + " in ClsVersion.cs with GetVersion() \n " + ex.Message + "\n" + ex.StackTrace);
                return "";
            }
            finally
            {
                xdoc = null;
                oNode = null;
            }

        }
        #endregion "EncryptandDecryptFile"

        #region "CheckSingleRunEnable"
        /// <summary>
        /// To Check if SingleRunEnabled
        /// </summary>
        /// <returns>bEnable</returns>
        public static bool CheckSingleRunEnable()
        {
            CopyADCRConfigFile();
            String sProcessName = AppDomain.CurrentDomain.FriendlyName;
            sProcessName = sProcessName.Substring(0, sProcessName.IndexOf('.'));
            XmlDocument xdoc = null;
            XmlNode oNode = null;

            try
            {
                #region "DECRYPTION"
                string Key = "DCR";
                string sContent = GetDecryptConfig(ref  Key, GetAutoDCRPath() + "\\config.adcr"); ;
                xdoc = new XmlDocument();
                xdoc.LoadXml(sContent);
                #endregion "DECRYPTION"

                // Reads the same AutoScrutiny setting as CheckAutoScrutinyEnable, but parses the
                // file itself rather than going through GetConfigValue.
                oNode = xdoc.SelectSingleNode("//SETTINGS/SETTING[@KEY='AutoScrutiny']");
                if (oNode == null)
                {
                    return false;

                }
                // Only the exact text 1 enables it; values such as true or an empty VALUE give
                // false.
                if (oNode.Attributes["VALUE"].InnerXml == "1")
                {
                    return true;
                }
                else
                {
                    return false;
                }

            }
            catch (Exception ex)
            {
                ErrorLog("Error Occured in" + sProcessName + " in ClsVersion.cs with CheckSingleRunEnable() \n " + ex.Message + "\n" + ex.StackTrace);
                return false;
            }
            finally
            {
                oNode = null;
                xdoc = null;
            }

        }
        #endregion "CheckSingleRunEnable"

        #region "CheckAutoScrutinyEnable"
        /// <summary>
        /// To Check if AutoScrutiny is enabled
        /// </summary>
        /// <returns>bEnable</returns>
        public static bool CheckAutoScrutinyEnable()
        {
            String sProcessName = AppDomain.CurrentDomain.FriendlyName;
            sProcessName = sProcessName.Substring(0, sProcessName.IndexOf('.'));
            string sConfigFile = GetAutoDCRPath() + "\\config.adcr";
            try
            {
                // GetConfigValue restores the config and catches its own errors, returning an
                // empty string that maps to false here.
                string sAutoScrutiny = GetConfigValue(sConfigFile, "AutoScrutiny");
                if (sAutoScrutiny == "1")
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                ErrorLog("Error Occured in" + sProcessName + " in ClsVersion.cs with CheckAutoScrutinyEnable() \n " + ex.Message + "\n" + ex.StackTrace);
                return false;
            }

        }
        #endregion "CheckAutoScrutinyEnable"

        #region "ErrorLog"
        public static void ErrorLog(string LogText)
        {
            String sProcessName = AppDomain.CurrentDomain.FriendlyName;
            sProcessName = sProcessName.Substring(0, sProcessName.IndexOf('.'));
            FileStream fs=null;
            StreamWriter oStreamWriter=null ;
            // an error met while the log is written (its folder's security) is not logged again, else the logging never ends
            if (m_bLogging)
            {
                return;
            }
            // Set before any work and cleared in the finally, so it stays true only while this
            // call runs.
            m_bLogging = true;
            try
            {
                // CreateDirectory returns an empty string on an early failure, which makes the log
                // path start with a backslash, at the root of the current drive.
                String sLOGLocation = CreateDirectory("ErrorLogs") ;
                // One log file per day, named with the date in dd_MM_yyyy form.
                string s_LogFileName = sLOGLocation + "\\UpdateEngine_Error_LOG_" + (System.DateTime.Today.ToString("dd_MM_yyyy")) + ".log";
                // OpenOrCreate positions the stream at the start, so the seek to the end below is
                // what makes each entry append instead of overwriting the file's first bytes.
                fs = new FileStream(s_LogFileName, FileMode.OpenOrCreate, System.IO.FileAccess.Write);
                oStreamWriter = new StreamWriter(fs);
                oStreamWriter.BaseStream.Seek(0, SeekOrigin.End);
                System.DateTime dt = System.DateTime.Now;
                string s_timeString = dt.ToLongTimeString();
                oStreamWriter.WriteLine(s_timeString + " @ " + LogText);
                oStreamWriter.WriteLine("*-------------*--------------*--------------*--------------*--------------*");
            }
            finally
            {
                // There is no catch, so an exception while opening or writing the log reaches the
                // caller, which is often already inside a catch. The flag is still cleared, and
                // closing the writer also closes the stream.
                m_bLogging = false;
                if (oStreamWriter != null)
                {///* Check if stream is Open, if Open then close it */
                    oStreamWriter.Flush();
                    oStreamWriter.Close();
                }
            }
        }
        #endregion "ErrorLog"

        #region "CreateDirectory"
        public static string CreateDirectory(string sDirName)
        {
            String sProcessName = AppDomain.CurrentDomain.FriendlyName;
            sProcessName = sProcessName.Substring(0, sProcessName.IndexOf('.'));
            string sFolderPath = "";
            try
            {
                #region "SET SECURITY"
                string sIdentity = WindowsIdentity.GetCurrent().Name;
                // Removes the current user's ReadData allow rule from the application folder and
                // then from the target folder. Failures are handled inside RemoveDirectorySecurity
                // and do not stop the method; when the caller is ErrorLog, the flag keeps them
                // from being logged.
                RemoveDirectorySecurity(GetAutoDCRPath(), sIdentity, FileSystemRights.ReadData, AccessControlType.Allow);
                #endregion "SET SECURITY"
              
                sFolderPath = Path.Combine(GetAutoDCRPath(), sDirName);

                if (!(Directory.Exists(sFolderPath)))
                {
                    Directory.CreateDirectory(sFolderPath);
                }
                RemoveDirectorySecurity(sFolderPath, sIdentity, FileSystemRights.ReadData, AccessControlType.Allow);
              
            }
            catch (Exception ex)
            {
                ErrorLog("Error Occured in" + sProcessName + " in ClsVersion.cs with CreateDirectory() \n " + ex.Message + "\n" + ex.StackTrace); 
            }
            // Returns the path even if creating the folder failed; the path stays empty only when
            // an exception occurs before it is combined.
            return sFolderPath;
           
        }
        #endregion "CreateDirectory"

        #region "RemoveDirectorySecurity"
        public static void RemoveDirectorySecurity(string FolderPath, string Account, System.Security.AccessControl.FileSystemRights Rights, System.Security.AccessControl.AccessControlType ControlType)
        { 
            String sProcessName = AppDomain.CurrentDomain.FriendlyName;
            sProcessName = sProcessName.Substring(0, sProcessName.IndexOf('.'));
            
            try
            {
                // Get a DirectorySecurity object that represents the current security settings.
                DirectoryInfo dInfo = new DirectoryInfo(FolderPath);
                // RemoveAccessRule takes the given rights off an explicit rule matching the
                // account and control type. A PlatformNotSupportedException is ignored silently,
                // and other exceptions are logged.
                DirectorySecurity oDirectorySecurity = dInfo.GetAccessControl();
                // Remove the FileSystemAccessRule from the security settings.
                oDirectorySecurity.RemoveAccessRule(new FileSystemAccessRule(Account, Rights, ControlType));
                // Set the new access settings.
                dInfo.SetAccessControl(oDirectorySecurity);
            }
            catch (PlatformNotSupportedException)
            {
            }
            catch (Exception ex)
            {
                ErrorLog("Error Occured in" + sProcessName + " in ClsVersion.cs with RemoveDirectorySecurity() \n " + ex.Message + "\n" + ex.StackTrace);
            }
        }
        #endregion "RemoveDirectorySecurity"

        #region "CopyADCRConfigFile"
        public static void CopyADCRConfigFile()
        {
            string sConfigFile = GetAutoDCRPath() + "\\Config.adcr";
            string sCfgFile = GetAutoDCRPath() + "\\Config.org";
            // A config that cannot be decoded is replaced by deleting Config.adcr and copying
            // Config.org in its place; a valid config is left alone.
            if (!(IsValidConfigFile("DCR")))
            {
                // File.Delete does nothing when the file is missing. If Config.org is missing, the
                // copy fails and is logged, leaving no Config.adcr.
                File.Delete(sConfigFile);
                CopyFile(sCfgFile, sConfigFile);
            }
        }
        #endregion "CopyADCRConfigFile"

        #endregion "METHODS"
    }
}
