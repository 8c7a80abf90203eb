using System;
using System.Drawing;
using System.Windows.Forms;

namespace WindowsFormsApplication1
{
    /// <summary>
    /// Asks for the access-control user name and password. OK leaves the dialog open while
    /// MainForm sends the authorization; the server's answer closes it, or NotAuthorized asks again.
    /// User names given beforehand (settings or command line) are sent at once.
    /// </summary>
    public class authorize : Form
    {
        private readonly TextBox txtUser = new TextBox { Name = "txtUser", Location = new Point(110, 12), Width = 160 };
        private readonly TextBox txtPassword = new TextBox { Name = "txtPassword", Location = new Point(110, 40), Width = 160, UseSystemPasswordChar = true };
        private readonly Label lblMessage = new Label { Name = "lblMessage", Location = new Point(12, 70), Size = new Size(260, 20), ForeColor = Color.Red };

        public authorize()
        {
            Text = "Authorization";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(284, 130);
            var btnOK = new Button { Name = "btnOK", Text = "OK", Location = new Point(110, 96), DialogResult = DialogResult.OK };
            var btnCancel = new Button { Name = "btnCancel", Text = "Cancel", Location = new Point(195, 96), DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] {
                new Label { Name = "lblUser", Text = "User", Location = new Point(12, 15) }, txtUser,
                new Label { Name = "lblPassword", Text = "Password", Location = new Point(12, 43) }, txtPassword,
                lblMessage, btnOK, btnCancel });
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            MainForm.lang.TranslateForm(this);
        }

        public string user { get { return txtUser.Text; } set { txtUser.Text = value; } }
        public string password { get { return txtPassword.Text; } set { txtPassword.Text = value; } }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if (user != "")
                DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Closing handlers hear only the user's OK or Cancel. MainForm's handler ends the
        /// application on Cancel, and Mono's Application.Exit closes this dialog again, which would
        /// call it without end.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (e.CloseReason != CloseReason.ApplicationExitCall)
                base.OnFormClosing(e);
        }

        /// <summary>
        /// MainForm disposes the dialog when the server's answer arrives, while its ShowDialog still
        /// runs; it is then disposed once it has closed, as Mono's modal loop would otherwise not end
        /// when the next dialog opens first.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && Modal)
            {
                FormClosed += delegate { BeginInvoke(new MethodInvoker(() => base.Dispose(true))); };
                return;
            }
            base.Dispose(disposing);
        }

        public void NotAuthorized()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(NotAuthorized));
                return;
            }
            string message = MainForm.lang.GetString(this, "NotAuthorized");
            lblMessage.Text = message != "" ? message : "Wrong user name or password";
            txtPassword.Text = "";
        }
    }
}
