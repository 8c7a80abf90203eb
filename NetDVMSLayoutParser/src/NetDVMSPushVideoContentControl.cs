using System;
using System.Windows.Forms;
using OcularisSharedTools;

namespace NetDVMSLayoutParser
{
    /// <summary>
    /// Editor of a push-video pane: its window number, and the matrix port and password that the
    /// layout shares.
    /// </summary>
    public class NetDVMSPushVideoContentControl : UserControl
    {
        internal NetDVMSPushVideoContent m_content;

        private NumericUpDown m_window = new NumericUpDown { Minimum = 1 };
        private NumericUpDown m_port = new NumericUpDown { Minimum = 1, Maximum = 65535 };
        private TextBox m_password = new TextBox { UseSystemPasswordChar = true };

        public NetDVMSPushVideoContentControl()
        {
            FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown };
            panel.Controls.Add(new Label { Text = Translator.Lookup("Window"), AutoSize = true });
            panel.Controls.Add(m_window);
            panel.Controls.Add(new Label { Text = Translator.Lookup("Port"), AutoSize = true });
            panel.Controls.Add(m_port);
            panel.Controls.Add(new Label { Text = Translator.Lookup("Password"), AutoSize = true });
            panel.Controls.Add(m_password);
            Controls.Add(panel);
        }

        /// <summary>
        /// Choosing another window number swaps numbers with the window that holds it.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            m_window.Maximum = Math.Max(m_content.SequenceID, m_content.GetPushWindowIndexCount());
            m_window.Value = m_content.SequenceID;
            m_port.Value = m_content.MatrixPort;
            m_password.Text = m_content.MatrixPassword;
            m_window.ValueChanged += (s, a) =>
            {
                m_content.GetPushWindowIndexCount();
                m_content.SwapPushWindows((int)m_window.Value);
            };
            m_port.ValueChanged += (s, a) => m_content.MatrixPort = (int)m_port.Value;
            m_password.TextChanged += (s, a) => m_content.MatrixPassword = m_password.Text;
        }
    }
}
