using System;
using System.Windows.Forms;
using OcularisSharedTools;

namespace NetDVMSLayoutParser
{
    /// <summary>
    /// Editor of a video pane: image quality, frame rate, aspect and constant quality. Every change
    /// is written to the content at once.
    /// </summary>
    public class NetDVMSVideoContentControl : UserControl
    {
        internal NetDVMSViewContent m_content;

        private NumericUpDown m_quality = new NumericUpDown { Minimum = 0, Maximum = 100 };
        private NumericUpDown m_frameRate = new NumericUpDown { Minimum = 0, Maximum = 1000 };
        private CheckBox m_keepAspect = new CheckBox { Text = Translator.Lookup("Keep aspect ratio"), AutoSize = true };
        private CheckBox m_keepQuality = new CheckBox { Text = Translator.Lookup("Keep quality when maximized"), AutoSize = true };
        protected FlowLayoutPanel m_panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown };

        public NetDVMSVideoContentControl()
        {
            m_panel.Controls.Add(new Label { Text = Translator.Lookup("Quality"), AutoSize = true });
            m_panel.Controls.Add(m_quality);
            m_panel.Controls.Add(new Label { Text = Translator.Lookup("Frame rate"), AutoSize = true });
            m_panel.Controls.Add(m_frameRate);
            m_panel.Controls.Add(m_keepAspect);
            m_panel.Controls.Add(m_keepQuality);
            Controls.Add(m_panel);
        }

        /// <summary>
        /// Shows the content's values first and only then follows the editors, so showing them
        /// changes nothing.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            m_quality.Value = Math.Max(0, Math.Min(100, m_content.Quality));
            m_frameRate.Value = Math.Max(0, Math.Min(1000, m_content.FrameRate));
            m_keepAspect.Checked = m_content.KeepAspect;
            m_keepQuality.Checked = m_content.KeepQuality;
            m_quality.ValueChanged += (s, a) => m_content.Quality = (int)m_quality.Value;
            m_frameRate.ValueChanged += (s, a) => m_content.FrameRate = (int)m_frameRate.Value;
            m_keepAspect.CheckedChanged += (s, a) => m_content.KeepAspect = m_keepAspect.Checked;
            m_keepQuality.CheckedChanged += (s, a) => m_content.KeepQuality = m_keepQuality.Checked;
        }
    }
}
