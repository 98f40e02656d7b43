using System;
using System.Windows.Forms;

namespace UpdateEngine
{
    /// <summary>
    /// Progress window of an update: runs the update of its type once it is shown.
    /// </summary>
    public partial class Update : Form
    {
        public static bool LaunchReleaseNote = false;

        private string m_sUpdateType = null;
        private string m_sAcadVersion = null;

        public Update(string updateType) : this(updateType, string.Empty)
        {
        }

        public Update(string updateType, string acadVersion)
        {
            InitializeComponent();
            m_sUpdateType = updateType;
            m_sAcadVersion = acadVersion;
            lblCurrStatus.Invalidated += new InvalidateEventHandler(lblCurrStatus_Invalidated);
        }

        // The update runs on this thread: paint each change of its status, and with it the rest of the window.
        private void lblCurrStatus_Invalidated(object sender, InvalidateEventArgs e)
        {
            lblCurrStatus.Update();
            Application.DoEvents();
        }

        private void Update_Shown(object sender, EventArgs e)
        {
            Refresh();
            if (m_sUpdateType == "COMPONENT")
            {
                new ClsUpdateMgmt(this).PerformOperation();
            }
            else if (m_sUpdateType == "GALROZA")
            {
                new ClsGalrozaMgmt(this, m_sAcadVersion).PerformOperation();
            }
            else
            {
                Close();
            }
        }
    }
}
