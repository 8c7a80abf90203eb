using System;
using System.Drawing;
using System.Windows.Forms;
using VideoPlusInterface;

namespace WindowsFormsApplication1
{
    /// <summary>
    /// Shows which recorder is being connected while the provider logs in to it, and closes with
    /// OK when the login succeeded.
    /// </summary>
    public class frmNVRConnection : Form
    {
        private readonly Label lblConnecting = new Label { Name = "lblConnecting", Location = new Point(12, 20), Size = new Size(300, 40) };
        private INVRProvider provider;
        private string connectionID;
        private MainForm.AuthenticationParams parameters;

        public frmNVRConnection()
        {
            Text = "Video+";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(324, 80);
            Controls.Add(lblConnecting);
        }

        public void set(INVRProvider provider, string connectionID, MainForm.AuthenticationParams parameters)
        {
            this.provider = provider;
            this.connectionID = connectionID;
            this.parameters = parameters;
            lblConnecting.Text = MainForm.lang.GetString(this, "Connecting") + " " + connectionID + " (" + parameters.ServerIP + ")";
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            Refresh();
            bool loggedIn = provider.Login(connectionID, parameters.ServerIP, parameters.UserName, parameters.Password, parameters.Domain, parameters.Authentication);
            DialogResult = loggedIn ? DialogResult.OK : DialogResult.Cancel;
        }
    }
}
