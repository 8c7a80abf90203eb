using System;
using System.Drawing;
using System.Windows.Forms;

namespace WindowsFormsApplication1
{
    /// <summary>A small OK/Cancel dialog that the forms below fill with their fields.</summary>
    public class OkCancelForm : Form
    {
        protected OkCancelForm(string caption, int height)
        {
            Text = caption;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            ClientSize = new Size(300, height + 40);
            var btnOK = new Button { Name = "btnOK", Text = "OK", Location = new Point(130, height + 8), DialogResult = DialogResult.OK };
            var btnCancel = new Button { Name = "btnCancel", Text = "Cancel", Location = new Point(215, height + 8), DialogResult = DialogResult.Cancel };
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            AcceptButton = btnOK;
            CancelButton = btnCancel;
        }
    }

    /// <summary>Picks the date and time the dashboard plays back from.</summary>
    public class SelectDateTime : OkCancelForm
    {
        private readonly DateTimePicker picker = new DateTimePicker
        {
            Name = "dateTimePicker1", Location = new Point(12, 12), Width = 276,
            Format = DateTimePickerFormat.Custom, CustomFormat = "dd/MM/yyyy HH:mm:ss"
        };

        public SelectDateTime() : base("Select date and time", 40)
        {
            Controls.Add(picker);
        }

        public DateTime SelectedDateTime { get { return picker.Value; } set { picker.Value = value; } }
    }

    /// <summary>Asks for a new name of a monitoring tab.</summary>
    public class RenameTab : OkCancelForm
    {
        private readonly TextBox txtName = new TextBox { Name = "txtName", Location = new Point(12, 12), Width = 276 };
        public string tabName;

        public RenameTab(string currentName) : base("Rename", 40)
        {
            txtName.Text = currentName;
            Controls.Add(txtName);
            FormClosing += delegate { tabName = txtName.Text; };
        }
    }

    /// <summary>Confirms an alarm of an input, with the operator's comment.</summary>
    public class ConfirmAlarm : OkCancelForm
    {
        private readonly TextBox txtComment = new TextBox { Name = "txtComment", Location = new Point(12, 36), Size = new Size(276, 60), Multiline = true };

        public ConfirmAlarm(string inputName, DateTime currentTime, string cameraID) : base("Confirm alarm", 100)
        {
            Controls.Add(new Label { Name = "lblAlarm", Text = inputName + "  " + currentTime, Location = new Point(12, 12), Width = 276 });
            Controls.Add(txtComment);
            MainForm.lang.TranslateForm(this);
        }

        public string Comment { get { return txtComment.Text; } }
    }
}
