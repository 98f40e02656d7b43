/*
 * Runs one update pass for the installed application inside a parent form, driving that form's
 * status label, speed label, title label and progress bar. The constructor picks the first
 * configured server that answers. PerformOperation then gets the latest version from that service
 * and compares it with the installed one. When needed it closes processes named like ACAD, then
 * either takes the compulsory-components path or downloads, extracts and distributes the update
 * zip through ClsDistribution. UpdateDownLoader pulls the zip chunk by chunk through
 * CallWebMethod, and ClsProgressMeter holds the chunk size, speed samples, attempt count and
 * running flag that they share.
 */
#region using directives

using System;
using System.Drawing;
using System.Windows.Forms;
using UpdateEngine.UpdateService;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using System.Threading;
using System.Net;
using System.Diagnostics;
using System.Xml;
using System.Configuration;
using System.Text;

#endregion

namespace UpdateEngine
{
    class ClsUpdateMgmt
    {
        // server of the update service, taken from the first URL setting that answers
        public static string m_sServerURL = null;

        /// <summary>
        /// Web service client. The constructor repoints its Url at the first server that answers,
        /// and every later service call in this class goes through it.
        /// </summary>
        UpdateService.ReceiveUpdate m_ReceiveUpdate = null;
        string m_sCorporation = null;
        string m_Status = "";

        UpdateService.DLog[] m_LogList;
         
        /// <summary>
        /// Filled by PerformOperation from the service and read by DoesVersionMismatch, so the
        /// version query must run before the comparison.
        /// </summary>
        private string m_sLatestServerVersion = null;
        private System.Windows.Forms.Timer tTestTimer;
        int iTick = 0;
        /// <summary>
        /// Shared by CallWebMethod and UpdateDownLoader. Its iAttempt count and bIsOperationRunning
        /// flag carry retry state between them, and its ChunkSize sets the length of each request.
        /// </summary>
        ClsProgressMeter ProgressMeter = null;
        /// <summary>
        /// Set near the start of PerformOperation. The Update folder, UStat.txt and the checked
        /// executables are all resolved against it, so it must be set before UpdateDownLoader runs.
        /// </summary>
        private string m_sApplicationPath = null;
        private string m_sDownloadedZipName = null;
        private string m_sOSBit = null;
        
        // referance of form for access label control
        private Form m_frmParent;

        //referance of controls
        private ProgressBar m_prgStatus;
        private Label m_lblCurrStatus;
        private Label m_lblSpeed;
        private Label m_lblTitle;

        /// <summary>
        /// Dot animation counter for SetLableText. It is kept as a field so the cycle carries on
        /// across chunks and across restarted downloads.
        /// </summary>
        int iDotCnt = 0;
        
        /// <summary>
        /// Each Find searches the whole control tree and takes the first match, so a form that
        /// lacks any of the four named controls makes the indexing throw here.
        /// </summary>
        public ClsUpdateMgmt(Form frmParent)
        {
            m_frmParent = frmParent;

            //get label controls collection
            m_lblTitle = (Label)m_frmParent.Controls.Find("Title", true)[0];
            m_lblCurrStatus = (Label)m_frmParent.Controls.Find("lblCurrStatus", true)[0];
            m_lblSpeed = (Label)m_frmParent.Controls.Find("lblSpeed", true)[0];
            m_prgStatus = (ProgressBar)m_frmParent.Controls.Find("prgStatus", true)[0];

            m_ReceiveUpdate = new ReceiveUpdate();
            
            m_lblCurrStatus.Text = "";
            m_lblSpeed.Text = "";
            m_lblTitle.Text = "";

            ProgressMeter = new ClsProgressMeter();
            
            // Every app setting whose key contains URL is a candidate server, tried in settings
            // order. The first one whose ReceiveUpdate.asmx answers 200 wins and the loop stops.
            // If none answers, m_sServerURL stays null and the client keeps the Url it was created
            // with.
            foreach (string sKey in ConfigurationSettings.AppSettings)
            {
                if (sKey.Contains("URL"))
                {
                    if (sKey == string.Empty)
                        continue;

                    string sURL = ConfigurationSettings.AppSettings[sKey];
                    if (sURL == string.Empty)
                        continue;
                    string sFinalURL = sURL + "/ReceiveUpdate.asmx";
                    
                    bool bStatus = CallHttpWebRequest(sFinalURL);
                    if (bStatus == true)
                    {
                        // The client Url gets the full asmx address, while m_sServerURL keeps only
                        // the base value from the setting.
                        m_ReceiveUpdate.Url = sFinalURL;
                        m_sServerURL = sURL;
                        break;
                    }
                }
            }

            return;
        }

        /// <summary>
        /// Probes a URL with a plain request and reports whether it answered 200 OK. GetResponse
        /// throws for error statuses and for unreachable hosts, so those cases, like any other
        /// exception, are logged and give false.
        /// </summary>
        private bool CallHttpWebRequest(string URL)
        {
            try
            {
	            // Create a 'HttpWebRequest' object for the specified url. 
	            HttpWebRequest myHttpWebRequest =(HttpWebRequest) HttpWebRequest.Create (URL);

	            // Assign the response object of 'HttpWebRequest' to a 'HttpWebResponse' variable.
                HttpWebResponse myHttpWebResponse = (HttpWebResponse)myHttpWebRequest.GetResponse();

                bool status = myHttpWebResponse.StatusCode == HttpStatusCode.OK;

                // Closing the response releases the connection before the status is returned.
                myHttpWebResponse.Close(); 

                return status;
            }
            catch (Exception ex)
            {
                ClsDistribution.ErrorLog("Error in CallHttpWebRequest() in ClsUpdateMgmt.cs" + "\n" + ex.Message.ToString());
                return false;
            }
        }
        
        /// <summary>
        /// The steps depend on their order. The latest version and the OS bit come before the
        /// detail query, and the detail query comes before ClsDistribution is built, because it
        /// supplies the zip name. The up-to-date check comes before any process is closed, and the
        /// corporation checks come before the download.
        /// </summary>
        public void PerformOperation()
        {

            try
            {
                //get corporation
                 m_sCorporation = ClsVersion.m_sCorporation;
                         

                // Get display lable for version
                m_sLatestServerVersion = m_ReceiveUpdate.GetLatestVersion(m_sCorporation);
                            

                // The title prefix depends on whether the executable's folder path contains
                // predcr. Lower-casing the path first makes that test ignore case.
                string sExecutingDirectory = Path.GetDirectoryName(Application.ExecutablePath);
                sExecutingDirectory = sExecutingDirectory.ToLower();
                
                // Update title with ccurrent version
                if (sExecutingDirectory.Contains("predcr"))
                {
                    m_lblTitle.Text = m_sCorporation + " Update [ " + m_sLatestServerVersion + " ]";
                }
                else
                {
                    m_lblTitle.Text = "AutoDCR " + m_sCorporation + " Update [ " + m_sLatestServerVersion + " ]";
                }

                m_lblCurrStatus.Text = "Checking latest update.";
                 
                
                // Get Application Path
                m_sApplicationPath = AppDomain.CurrentDomain.BaseDirectory;

                // Get OS bit
                string os = System.Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE");

                // PROCESSOR_ARCHITECTURE is read as this process sees it. Only AMD64 selects the
                // 64BIT package; any other value, or a missing variable, selects 32BIT.
                if (os == "AMD64")
                {
                    m_sOSBit = "64BIT";
                }
                else
                {
                    m_sOSBit = "32BIT";
                }

                UpdateService.FileDetails fDetails = m_ReceiveUpdate.GetUpdateDetails(m_sCorporation, m_sLatestServerVersion, m_sOSBit);
                // The server path is split on backslashes and its last segment is kept as the zip
                // name. For example, Rel\v2\pkg.zip gives pkg.zip, and a path with no backslash is
                // used whole.
                string[] arrFileName = fDetails.FullName.Split("\\".ToCharArray());

                m_sDownloadedZipName = arrFileName[arrFileName.Length - 1];
                
                // The distribution helper is bound to the zip's expected place, Update\<zip name>
                // under the application folder, and it writes its progress into the status label.
                ClsDistribution objClsDistribution = new ClsDistribution(new FileInfo(m_sApplicationPath + @"\Update\" + m_sDownloadedZipName));
                objClsDistribution.SetControls(m_lblCurrStatus);

                //For VerificationCheck.exe
                FileInfo fInfo1 = new FileInfo(m_sApplicationPath + @"\VerificationCheck.exe");
                objClsDistribution.FileIsInUse(fInfo1);

                FileInfo fInfo1_L = new FileInfo(m_sApplicationPath + @"\LoadAutoDCR.exe");
                objClsDistribution.FileIsInUse(fInfo1_L);
                
                // add UStat.txt

                byte[] bstat = new byte[1];

                //if no version mismatch then no need to update
                if(DoesVersionMismatch()==false)
                {
                    // A mismatch means the server version compares higher. An equal or lower
                    // version, or a failed comparison, lands here, and the form closes without
                    // downloading.
                    ClsVersion objClsVersion = new ClsVersion();
                    string timestamp = objClsVersion.GetVersion();

                    m_lblCurrStatus.Text = "Installed Version (" + timestamp + ") is up-to-date with " + m_sLatestServerVersion + ".";
                    m_lblCurrStatus.ForeColor = Color.FromArgb(110,228,5);
                    Thread.Sleep(3000);

                    // UStat.txt gets one raw byte, not a digit character. The byte is 1 here, 1 or
                    // 2 on the normal path depending on IsGALROZAUpdated, and 0 on the
                    // compulsory-components path. Each write replaces the whole file.
                    bstat[0]=1;

                    File.WriteAllBytes(Path.Combine(m_sApplicationPath, "UStat.txt"), bstat);

                    m_frmParent.Close();
                    m_frmParent.Dispose();
                    return;
                }

                //check the single run enable
                bool bSingleRun = CheckSingleRunEnable();

                //if any autocad application is running at this time then close it.
                bool bExeRunning = CheckAutoCADRunning();
                // When processes named like ACAD are running, the AutoScrutiny setting decides
                // what happens. If it is 1 they are closed without asking; otherwise the user
                // chooses between closing them and ending the update.
                if (bExeRunning == true)
                { 
                    if(bSingleRun == false)
                    { 
                        DialogResult dr = MessageBox.Show("Need to Close all AutoCad Application before Updating otherwise it will continue without updating..." + "\n Do you want to close AutoCad Application ?", "AutoDCR", MessageBoxButtons.YesNo);
                        if (dr == DialogResult.Yes)
                        {
                            // The one-second pause comes after the close requests and before the
                            // update goes on.
                            CloseAutoCAD();
                            //wait for 1 sec
                            Thread.Sleep(1000);
                        }
                        else
                        {
                            // Answering No ends the pass before this run writes any status byte
                            // and before anything is downloaded.
                            m_frmParent.Close();
                            m_frmParent.Dispose();

                            return;
                        }
                    }
                    else 
                    {
                        CloseAutoCAD();
                        //wait for 1 sec
                        Thread.Sleep(1000);
                    }
                }

                // The status byte is written before the download starts, so UStat.txt already
                // holds 1 or 2 if the download later fails.
                bool bIsGALROZAUpdated = m_ReceiveUpdate.IsGALROZAUpdated(m_sCorporation);
                if (bIsGALROZAUpdated == true)
                {
                    bstat[0] = 2;
                }
                else
                {
                    bstat[0] = 1;
                }
                
                File.WriteAllBytes(Path.Combine(m_sApplicationPath, "UStat.txt"), bstat);


                // log download operation
                m_LogList = m_ReceiveUpdate.GetLogList(m_sCorporation);

                m_lblCurrStatus.Text = "Reading update information.";
                
                //check corporation
                string sMsg = "";
                string sMsg1 = "";
                // Both corporation checks always run, on separate lines, so both messages are
                // collected even when the first check already matches.
                bool Corp = objClsDistribution.CheckCorporation(ref sMsg);
                bool NewConfigCorp = objClsDistribution.CheckCorporationInConfigAndNewConfig(ref sMsg1);

                //check for compulsory updater
                if (Corp == true || NewConfigCorp == true)
                {
                    // On the compulsory path the status byte is 0 and files in Update are removed
                    // where they are not in use. The required components are then downloaded and
                    // the form closes without the regular update being applied.
                    bstat[0] = 0;

                    File.WriteAllBytes(Path.Combine(m_sApplicationPath, "UStat.txt"), bstat);

                    //Check update directory for zip existance
                    const string UPDATE_FOLDER_NAME = "Update";

                    string sUpdateDirectory = Path.Combine(m_sApplicationPath, UPDATE_FOLDER_NAME);
                    if (Directory.Exists(sUpdateDirectory) == true)
                    {
                        string[] arrFiles = Directory.GetFiles(sUpdateDirectory);
                        foreach(string file in arrFiles)
                        {
                            FileInfo fInfo3 = new FileInfo(file);
                            // Files that the distribution helper reports as in use are left in
                            // place; only free ones are deleted.
                            bool IsFileInuse = objClsDistribution.FileIsInUse(fInfo3);
                            if (IsFileInuse == false)
                            {
                                File.Delete(file);
                            }
                        }
                    }

                    m_lblCurrStatus.Text = "Downloading updated Required files.";

                    //download update requird files
                    objClsDistribution.DownloadUpdateRequiredComponents();

                    // The termination notice is shown only when AutoScrutiny is not 1.
                    if (bSingleRun == false)
                    {
                        MessageBox.Show("Update is terminated.\nPlease Contact to PrilaNo team to resolve.");
                    }

                    // Both corporation messages go into one log entry, separated by a line break.
                    ClsDistribution.addMyLog(sMsg + "\n" + sMsg1);
                    m_frmParent.Close();
                    m_frmParent.Dispose();
                    return;
                }
                
                // download update; a download that did not complete ends the update with its status
                if (UpdateDownLoader(fDetails.FullName, fDetails.iSize) == false)
                    throw new Exception(m_lblCurrStatus.Text);

                //assign log list
                objClsDistribution.LogList = this.m_LogList;

                //extract downloaded updated zip
                m_lblCurrStatus.Text = "Extracting files.";
                // Extraction works on Update\<zip name>, which was fixed when the helper was
                // built. UpdateDownLoader writes the zip to the same place because both names come
                // from the end of fDetails.FullName.
                objClsDistribution.ExtractZipFile();

                // replace with update files
                m_lblCurrStatus.Text = "Distributing updated files.";
                objClsDistribution.DistributeUpdateComponents();

                // reset update status after success
                iTick = 0;
                m_lblCurrStatus.Text = "Update successful with version [" + m_sLatestServerVersion + "].";
                
                // The flag is set only after extraction and distribution have both returned
                // without throwing.
                Update.LaunchReleaseNote = true;
                
                Thread.Sleep(1000);

                m_frmParent.Close();
                m_frmParent.Dispose();

                
            }
            catch (Exception ex)
            {
                // A failure anywhere above ends here, including the exception raised for an
                // incomplete download, whose message is the last status text.
                ClsDistribution.addMyLog(ex.Message.ToString());

                // MaximumSize with height 0 leaves the height unlimited, so with AutoSize on, long
                // messages wrap within the form width, 12 pixels short of it.
                m_lblCurrStatus.MaximumSize = new Size(m_frmParent.Width - m_lblCurrStatus.Left-12, 0);
                m_lblCurrStatus.AutoSize = true;
                m_lblCurrStatus.ForeColor = Color.Red;

                string sMessage;

                if(ex.InnerException!=null)
                    sMessage = ex.Message + " \n "+ ex.InnerException.Message;
                else
                    sMessage = ex.Message;

    
                // The inner exception's message is appended when there is one, so the label shows
                // both the wrapper and its cause.
                m_lblCurrStatus.Text = sMessage;
                Thread.Sleep(3000);

                ClsDistribution.ErrorLog("Error in PerformOperation() in ClsUpdateMgmt.cs" + "\n" + sMessage);
                m_frmParent.Close();
                m_frmParent.Dispose();
            }
        }


        /// <summary>
        /// Reads the AutoScrutiny entry from the encoded config.adcr next to the executable. The
        /// result is true only when a SETTING with KEY AutoScrutiny has a VALUE of exactly 1. A
        /// missing entry gives false; a missing VALUE attribute, or text that does not parse as
        /// XML, throws and is logged, also giving false.
        /// </summary>
        private bool CheckSingleRunEnable()
        {
            try
            {
                string Key = "DCR";
                string sXMLString = GetDecryptConfig(ref Key, Path.GetDirectoryName(Application.ExecutablePath) + "\\config.adcr");

                XmlDocument XDOC = new XmlDocument();
                // With no resolver set, LoadXml does not fetch external DTDs or entities.
                XDOC.XmlResolver = null;
                XDOC.LoadXml(sXMLString);

                // The leading // lets SETTINGS sit at any depth, and the attribute match on KEY is
                // case-sensitive.
                XmlNode xmlNode = XDOC.SelectSingleNode("//SETTINGS/SETTING[@KEY='AutoScrutiny']");

                if (xmlNode == null)
                    return false;

                if (xmlNode.Attributes["VALUE"].InnerXml == "1")
                    return true;
                else
                    return false;

            }
            catch (Exception ex)
            {
                ClsDistribution.ErrorLog("Error in CheckSingleRunEnable() in ClsUpdateMgmt.cs" + "\n" + ex.Message.ToString());                
                return false;
            }
        }
        
        /// <summary>
        /// Tries decodings in order until one gives text containing SETTING. First the file is
        /// decoded with Key, then that result is decoded again with DCR. Next the file is decoded
        /// with ADCR, which also sets Key to ADCR, and that result is decoded again with ADCR.
        /// Errors are logged rather than thrown.
        /// </summary>
        private string GetDecryptConfig(ref string Key, string sConfigFileName)
        {
            string sXMLString = "";
            string sXMLString1 = "";
            try
            {

                sXMLString = GetDecryptConfigValue(Key, sConfigFileName);

                if (sXMLString.Contains("SETTING") == false)
                {
                    // GetDecryptConfigValue reads only from a path, so the decoded text goes into
                    // a fresh temp file for the second pass and is deleted afterwards.
                    // Encoding.ASCII turns any character above 127 into '?', so the second pass
                    // sees only 7-bit text.
                    string sTempPath = Path.GetTempFileName();
                    using (FileStream FStream = new FileStream(sTempPath, FileMode.OpenOrCreate))
                    {
                        byte[] dataToWrite = Encoding.ASCII.GetBytes(sXMLString);

                        // GetTempFileName creates an empty file, so seeking to its end means
                        // writing from offset 0.
                        FStream.Seek(0, SeekOrigin.End);
                        FStream.Write(dataToWrite, 0, dataToWrite.Length);
                        FStream.Close();
                        sXMLString1 = GetDecryptConfigValue("DCR", sTempPath);

                        File.Delete(sTempPath);
                    }

                    if (sXMLString1.Contains("SETTING") == false)
                    {
                        Key = "ADCR";
                        sXMLString = GetDecryptConfigValue("ADCR", sConfigFileName);

                        if (sXMLString.Contains("SETTING") == false)
                        {
                            string sTempPath2 = Path.GetTempFileName();
                            using (FileStream FStream = new FileStream(sTempPath2, FileMode.OpenOrCreate))
                            {
                                byte[] dataToWrite = Encoding.ASCII.GetBytes(sXMLString);

                                FStream.Seek(0, SeekOrigin.End);
                                FStream.Write(dataToWrite, 0, dataToWrite.Length);
                                FStream.Close();
                                sXMLString1 = GetDecryptConfigValue("ADCR", sTempPath2);


                                File.Delete(sTempPath2);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ClsDistribution.ErrorLog("Error in GetDecryptConfig() in ClsUpdateMgmt.cs" + "\n" + ex.Message.ToString());
            }
            return sXMLString;
        }

        /// <summary>
        /// XORs each byte of the file with the key's characters in turn, cycling the key: with key
        /// DCR, bytes 0, 1 and 2 use D, C and R, and byte 3 starts again at D. Each result becomes
        /// one char from 0 to 255; for example, byte 0x10 with D (0x44) gives 0x54. A read failure,
        /// an empty key or a key character above 255 is logged, and an empty string is returned.
        /// </summary>
        private string GetDecryptConfigValue(string Key, string sConfigFileName)
        {
            string sXMLString = "";
            try
            {
                byte[] original = File.ReadAllBytes(sConfigFileName);

                char[] secArr = Key.ToCharArray();

                int iOriginalLength = original.Length;
                int iKeyLength = secArr.Length;
                int j = 0;
                StringBuilder sBuilder = new StringBuilder();

                for (int i = 0; i < iOriginalLength; i++)
                {
                    if (j == iKeyLength)
                    {
                        j = 0;//if the input is longer then the key, start at the beginning of the key again.
                    }
                    char S = (char)(original[i] ^ Convert.ToByte(secArr[j]));
                    sBuilder.Append(S);
                    j++;
                }

                sXMLString = sBuilder.ToString();
                // NUL characters are stripped only when the text looks like the settings XML;
                // trimming always runs.
                if (sXMLString.Contains("SETTING") == true)
                {
                    sXMLString = sXMLString.Replace("\0", "");
                }
                sXMLString = sXMLString.Trim();
            }
            catch (Exception ex)
            {
                ClsDistribution.ErrorLog("Error in GetDecryptConfigValue() in ClsUpdateMgmt.cs" + "\n" + ex.Message.ToString());
            }
            return sXMLString;
        }


        /// <summary>
        /// Any process whose upper-cased name contains ACAD counts, and the scan stops at the first
        /// match. An exception while listing processes or reading a name ends the scan, is logged
        /// and gives false, even if a later process would have matched.
        /// </summary>
        private bool CheckAutoCADRunning()
        {
            try
            {
                Process[] arrProcess = Process.GetProcesses();
                foreach (Process p in arrProcess)
                {
                    string procName = p.ProcessName.ToUpper();
                    if (procName.Length == 0)
                        continue;
                    if (procName.Contains("ACAD"))
                    {
                        return true;// and stop
                    }
                }

            }
            catch (Exception ex)
            {
                ClsDistribution.ErrorLog("Error in CheckAutoCADRunning() in ClsUpdateMgmt.cs" + "\n" + ex.Message.ToString());
            }
            return false;

        }

        /// <summary>
        /// Uses the same name test as CheckAutoCADRunning. Each matching process has its own try
        /// block, so one that cannot be closed or killed is logged and the rest are still handled.
        /// A true from CloseMainWindow means only that the close message was sent; the process is
        /// not waited for here.
        /// </summary>
        private void CloseAutoCAD()
        {
            try
            {
                Process[] arrProcess = Process.GetProcesses();
                foreach (Process p in arrProcess)
                {
                    string procName = p.ProcessName.ToUpper();
                    if (procName.Length == 0)
                        continue;
                    if (procName.Contains("ACAD"))
                    {
                        // a program that takes the close request closes itself and can save its work; only one that does not is stopped
                        try
                        {
                            if (p.CloseMainWindow() == false)
                                p.Kill();
                        }
                        catch (Exception ex)
                        {
                            ClsDistribution.ErrorLog("Error in CloseAutoCAD() in ClsUpdateMgmt.cs" + "\n" + ex.Message.ToString());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ClsDistribution.ErrorLog("Error in CloseAutoCAD() in ClsUpdateMgmt.cs" + "\n" + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Returns true only when CompareVersionStrings gives a positive value for the latest
        /// server version. An exception leaves iCompare at 0, which counts as no mismatch, so the
        /// update is skipped.
        /// </summary>
        private bool DoesVersionMismatch()
        {
            int iCompare = 0;
            try
            {
               ClsVersion objClsVersion = new ClsVersion();
                
                //compare the current application's version to the current latest version
                iCompare = objClsVersion.CompareVersionStrings(m_sLatestServerVersion);

            }
            catch (Exception ex)
            {
                ClsDistribution.ErrorLog("Error in DoesVersionMismatch() in ClsUpdateMgmt.cs" + "\n" + ex.Message.ToString());
            }
            if (iCompare > 0)
                return true;
            else
                return false;
        }


        /// <summary>
        /// Downloads sFileName into Update\&lt;its file name&gt; one chunk at a time, starting at
        /// offset 0, and refreshes the progress bar, the title percentage and the speed after each
        /// chunk. It returns true once FileSize bytes are written. It returns false when the server
        /// sends the single zero byte, or when the retries are used up.
        /// </summary>
        private bool UpdateDownLoader(string sFileName, long FileSize)
        {
            // note existing title value
            string sTitle = m_lblTitle.Text;

            long iOffset = 0;
            FileStream FStreamWriter = null;

            try
            {

                FileInfo fInfo = new FileInfo(sFileName);

                iOffset = 0;
                // The progress bar counts bytes, so its Value is set directly from the offset.
                m_prgStatus.Maximum = (int)FileSize;

                ProgressMeter.bIsOperationRunning = true;

                // referance to zip write path
                string sPath = Path.Combine(m_sApplicationPath, "Update");
                // Every file in Update is deleted first, so each run, restarts included, writes a
                // new file from offset 0 and never resumes a partial one.
                if (Directory.Exists(sPath) == true)
                {
                    // delete existing files
                    string[] arrFiles = Directory.GetFiles(sPath);
                    foreach (string file in arrFiles)
                    {
                        File.Delete(file);
                    }

                }
                else
                {
                    // create the folder
                    Directory.CreateDirectory(sPath);
                }

                string FilePath = Path.Combine(sPath, fInfo.Name);
                FStreamWriter = new FileStream(FilePath, FileMode.OpenOrCreate, FileAccess.Write);

                FStreamWriter.Seek(iOffset, SeekOrigin.Begin);


                // Predict remaining time
                int iLoopCount = 0;

                m_lblCurrStatus.Text = "Downloading update files.";

                // Each pass writes one chunk. The offset grows by the number of bytes actually
                // returned, so a short chunk just means more passes.
                while (iOffset < FileSize)
                {
                    // CallWebMethod replaces the status with a failure message; this check puts
                    // the download text back before the next chunk.
                    if (m_lblCurrStatus.Text.Contains("Downloading update files") == false)
                    {
                        m_lblCurrStatus.Text = "Downloading update files.";
                    }

                    byte[] Buffer = null;

                    while (Buffer == null)
                    {
                        Buffer = CallWebMethod(fInfo.FullName, FileSize, iOffset);

                        // the attempts count until a chunk comes; when they are used up the download fails
                        if (Buffer == null && ProgressMeter.bIsOperationRunning == false)
                            throw new WebException(m_lblCurrStatus.Text);
                        // A chunk that arrives resets iAttempt and raises the running flag again,
                        // so the attempt limit counts only consecutive failures.
                        if (Buffer != null)
                        {
                            ProgressMeter.bIsOperationRunning = true;
                            ProgressMeter.iAttempt = 0;
                        }

                        // Zone for inspection and predictin of network speed
                        int iSampleZone = iLoopCount % ProgressMeter.ChunkSizeSampleInterval;

                        // Set Initial Chunk Start Time
                        if (iSampleZone == 0)
                        {
                            ProgressMeter.StartTime = DateTime.Now;
                        }

                        // Chunk End Time
                        else if (iSampleZone == 1)
                        {
                            ProgressMeter.AutoSetChunkSize();
                        }

                        // iLoopCount counts every call, failed ones included. With a sample
                        // interval of 10, calls 0, 10 and 20 stamp the start time, and calls 1, 11
                        // and 21 let the meter resize the chunk from the time elapsed since.
                        iLoopCount++;

                    }

                    // A one-byte chunk holding 0 is the signal that the update is missing on the
                    // server. The file is closed and false is returned, and PerformOperation turns
                    // that into an exception carrying this status text.
                    if (Buffer.Length == 1 && Buffer[0] == 0)
                    {
                        m_lblCurrStatus.Text = "Update not available on server !";
                        ProgressMeter.bIsOperationRunning = false;
                        FStreamWriter.Close();
                        return false;
                    }

                    FStreamWriter.Write(Buffer, 0, Buffer.Length);
                    iOffset += Buffer.Length;

                    //Set Progress marker value
                    m_prgStatus.Value = (int)iOffset;
                    // For example, 512000 of 1024000 bytes gives 0.5, shown as ( 50% ). It is
                    // appended to the title saved on entry, so each percentage replaces the last
                    // one instead of piling up.
                    float fProgress = (float)m_prgStatus.Value / (float)m_prgStatus.Maximum;

                    // Set time reset label
                    string strRemainingTime = ProgressMeter.GetRemainingTime(FileSize - iOffset);
                    m_lblTitle.Text = sTitle + " ( " + (int)(fProgress * 100) + "% )";
                    m_lblSpeed.Text = "Time remained : " + strRemainingTime + ",  Speed : " + (((ProgressMeter.averageBytesPerMilliSec * 1024) / 1000)).ToString() + " KB/s";
                    // Advances the dot animation once per written chunk.
                    SetLableText();
                }

                FStreamWriter.Close();
                iOffset = 0;
                m_prgStatus.Value = m_prgStatus.Maximum;

                return true;
            }
            catch (Exception ex)
            {
                ClsDistribution.ErrorLog("Error in UpdateDownLoader() in ClsUpdateMgmt.cs" + "\n" + ex.Message.ToString());

                // Restarts the whole download by recursion when bytes are still missing and
                // iAttempt is below 3. The number shown is the value before the increment, so the
                // first restart shows 0. When CallWebMethod's own retries have already pushed
                // iAttempt to 4, no restart happens and false is returned.
                if (iOffset < FileSize && ProgressMeter.iAttempt < 3)
                {

                    ProgressMeter.bIsOperationRunning = false;
                    m_lblCurrStatus.Text = "Server not responding !";
                    Thread.Sleep(1000);
                    if (FStreamWriter != null)
                        FStreamWriter.Close();
                    iOffset = 0;
                    m_prgStatus.Value = 0;
                    m_lblCurrStatus.Text = "Trying to restablish the connection ! " + ProgressMeter.iAttempt;
                    Thread.Sleep(1000);
                    ProgressMeter.iAttempt++;
                    return UpdateDownLoader(sFileName, FileSize);
                }
                
                if (FStreamWriter != null)
                    FStreamWriter.Close();
                ProgressMeter.bIsOperationRunning = false;
                return false;
            }
        }

        /// <summary>
        /// Appends " ." to the status on five calls in a row, and on the sixth call removes every "
        /// ." and starts over. For example, Downloading update files. gains one to five trailing "
        /// ." and then returns to the bare text.
        /// </summary>
        private void SetLableText()
        {
            if (iDotCnt < 5)
            {
                m_Status = m_lblCurrStatus.Text;
                m_lblCurrStatus.Text = m_Status + " .";
                iDotCnt++;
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
        /// Asks the service for ChunkSize bytes starting at Offset, then refreshes the speed label
        /// and the meter colour. Both catch blocks log the error, show a failure status, wait 2 s
        /// and return null. iAttempt rises by one on each failure, and the running flag drops once
        /// it was above 2 before the increment. From a reset count, therefore, the fourth failure
        /// in a row makes UpdateDownLoader give up.
        /// </summary>
        private byte[] CallWebMethod(string FileName, long FileSize, long Offset)
        {
             
            try
            {
                byte[] b = m_ReceiveUpdate.DownloadUpdate(FileName, Offset, (int)ProgressMeter.ChunkSize);

                //set time reset label
                string strRemainingTime = ProgressMeter.GetRemainingTime(FileSize - Offset);

                m_lblSpeed.Text = "Time remained : " + strRemainingTime + ",  Speed : " + (((ProgressMeter.averageBytesPerMilliSec*1024) /1000)).ToString()  + " KB/s";

                //Set Progress marker color
                ProgressMeter.SetMeterColor(m_prgStatus);

                return b;
            }
            catch (WebException ex)
            {
                ClsDistribution.ErrorLog("Error in CallWebMethod() in ClsUpdateMgmt.cs" + "\n" + ex.Message.ToString());
                m_lblCurrStatus.Text = "Server Connection failed trying to resume operation !";

                if (ProgressMeter.iAttempt > 2)
                {
                    ProgressMeter.bIsOperationRunning = false;
                }
                ProgressMeter.iAttempt += 1;
                Thread.Sleep(2000);
                return null;
            }
            catch (Exception ex) 
            {
                ClsDistribution.ErrorLog("Error in CallWebMethod() in ClsUpdateMgmt.cs" + "\n" + ex.Message.ToString());
                m_lblCurrStatus.Text = "Server Connection failed trying to resume operation !";

                if (ProgressMeter.iAttempt > 2)
                {
                    ProgressMeter.bIsOperationRunning = false;
                }
                ProgressMeter.iAttempt += 1;
                Thread.Sleep(2000);
                return null;
            }
        }

    
    }
}
