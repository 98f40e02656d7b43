/*
 * Runs the add-on update for one CAD version inside the progress window that creates it. It reads
 * the corporation name and asks the add-on web service for the zip's details. It then pulls the
 * zip in fixed-size requests into an Update folder beside the program and hands it to
 * ClsDistribution to extract and place. The form must hold labels named Title and lblCurrStatus,
 * and each stage writes its status to lblCurrStatus. An exception turns the label red, shows its
 * message and goes to the error log, and on success or failure the window is closed and disposed
 * at the end.
 */
#region using directives

using System;
using System.Drawing;
using System.Windows.Forms;
using UpdateEngine.GalrozaService;
using System.IO;

#endregion

namespace UpdateEngine
{
    /// <summary>
    /// Downloads the add-on (GALROZA) zip and places the add-on files of one CAD version.
    /// </summary>
    class ClsGalrozaMgmt
    {
        /// <summary>
        /// Fixed request size of 16384 bytes: each DownloadUpdate call asks for at most this many
        /// bytes from the current offset.
        /// </summary>
        const int CHUNK_SIZE = 1024 * 16;

        GalrozaService.ReceiveGalroza m_ReceiveGalroza = null;
        private string m_sAcadVersion = null;

        // referance of form for access label control
        private Form m_frmParent;

        //referance of controls
        private Label m_lblCurrStatus;
        private Label m_lblTitle;

        public ClsGalrozaMgmt(Form frmParent, string sAcadVersion)
        {
            m_frmParent = frmParent;
            m_sAcadVersion = sAcadVersion;

            //get label controls collection
            m_lblTitle = (Label)m_frmParent.Controls.Find("Title", true)[0];
            // Both lookups search child controls recursively and take the first match; a form
            // lacking either label makes [0] throw here, before any download starts.
            m_lblCurrStatus = (Label)m_frmParent.Controls.Find("lblCurrStatus", true)[0];

            // the add-on service stands on the server that the update service uses
            m_ReceiveGalroza = new ReceiveGalroza();
            // Without a server address the proxy keeps the Url that new ReceiveGalroza() gave it.
            if (ClsUpdateMgmt.m_sServerURL != null)
            {
                m_ReceiveGalroza.Url = ClsUpdateMgmt.m_sServerURL + "/ReceiveGalroza.asmx";
            }
        }

        public void PerformOperation()
        {
            try
            {
                string sCorporation = ClsVersion.m_sCorporation;
                m_lblTitle.Text = "GALROZA " + sCorporation + " Update [ " + m_sAcadVersion + " ]";
                m_lblCurrStatus.Text = "Downloading GALROZA files.";

                GalrozaService.FileDetails fDetails = m_ReceiveGalroza.GetGalrozaDetails(sCorporation);
                // FullName is split on backslashes and only its last segment is kept, so a
                // FullName ending in \Galroza\DEMO.zip is saved as Update\DEMO.zip.
                string[] arrFileName = fDetails.FullName.Split("\\".ToCharArray());

                string sPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Update");
                // CreateDirectory does nothing when the folder already exists, so repeated runs
                // reuse it.
                Directory.CreateDirectory(sPath);
                string sZipPath = Path.Combine(sPath, arrFileName[arrFileName.Length - 1]);

                // FileMode.Create truncates any zip of the same name left by an earlier run.
                using (FileStream FStreamWriter = new FileStream(sZipPath, FileMode.Create, FileAccess.Write))
                {
                    long iOffset = 0;
                    // The offset grows by the bytes actually returned, not by CHUNK_SIZE, so a
                    // short last chunk ends the loop exactly at iSize: a 40000-byte file comes as
                    // 16384, 16384 and 7232 bytes.
                    while (iOffset < fDetails.iSize)
                    {
                        byte[] Buffer = m_ReceiveGalroza.DownloadUpdate(fDetails.FullName, iOffset, CHUNK_SIZE);
                        FStreamWriter.Write(Buffer, 0, Buffer.Length);
                        iOffset += Buffer.Length;
                    }
                }

                // The using block has already closed the zip file here, so ClsDistribution opens a
                // complete file.
                ClsDistribution objClsDistribution = new ClsDistribution(new FileInfo(sZipPath));
                objClsDistribution.SetControls(m_lblCurrStatus);
                // The add-on list is fetched for the same corporation and set before extraction
                // and distribution run.
                objClsDistribution.GalrozaList = m_ReceiveGalroza.GetLogList(sCorporation);

                m_lblCurrStatus.Text = "Extracting files.";
                objClsDistribution.ExtractZipFile();

                m_lblCurrStatus.Text = "Distributing GALROZA files.";
                objClsDistribution.DistributeGalrozaComponents(m_sAcadVersion);

                m_lblCurrStatus.Text = "GALROZA update successful for version [" + m_sAcadVersion + "].";
            }
            catch (Exception ex)
            {
                // Errors are shown in the window and logged rather than rethrown, so control still
                // reaches the close below.
                m_lblCurrStatus.ForeColor = Color.Red;
                m_lblCurrStatus.Text = ex.Message;
                ClsDistribution.ErrorLog("Error in PerformOperation() in ClsGalrozaMgmt.cs" + "\n" + ex.Message.ToString());
            }
            // On success and failure alike, the form is closed and disposed here, so the Shown
            // handler in Update returns with its form already disposed.
            m_frmParent.Close();
            m_frmParent.Dispose();
        }
    }
}
