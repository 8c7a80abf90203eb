using System;
using System.Windows.Forms;
using Ocularis;
using OcularisSharedTools;

namespace NetDVMSLayoutParser
{
    /// <summary>
    /// Editor of a carousel pane: the video settings, the default dwell and the dwell of each
    /// camera. With a single camera the carousel part is hidden.
    /// </summary>
    public class NetDVMSCarouselContentControl : NetDVMSVideoContentControl
    {
        private Label m_defaultDwellLabel = new Label { Text = Translator.Lookup("Default dwell (seconds)"), AutoSize = true };
        private NumericUpDown m_defaultDwell = new NumericUpDown { Minimum = 0, Maximum = 3600 };
        private ListBox m_entries = new ListBox { Width = 200 };
        private NumericUpDown m_entryDwell = new NumericUpDown { Minimum = 0, Maximum = 3600 };

        public NetDVMSCarouselContentControl()
        {
            m_panel.Controls.Add(m_defaultDwellLabel);
            m_panel.Controls.Add(m_defaultDwell);
            m_panel.Controls.Add(m_entries);
            m_panel.Controls.Add(m_entryDwell);
        }

        public void HideCarouselControls()
        {
            m_defaultDwellLabel.Visible = false;
            m_defaultDwell.Visible = false;
            m_entries.Visible = false;
            m_entryDwell.Visible = false;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            m_defaultDwell.Value = Math.Min(3600, (decimal)m_content.DefaultDwell.TotalSeconds);
            foreach (CarouselEntry entry in m_content.Carousel)
            {
                m_entries.Items.Add(entry.Camera == null ? "" : entry.Camera.GetDisplayName());
            }
            m_defaultDwell.ValueChanged += (s, a) => m_content.DefaultDwell = TimeSpan.FromSeconds((double)m_defaultDwell.Value);
            m_entries.SelectedIndexChanged += (s, a) =>
            {
                if (m_entries.SelectedIndex >= 0)
                {
                    m_entryDwell.Value = Math.Min(3600, (decimal)m_content.Carousel[m_entries.SelectedIndex].Dwell.TotalSeconds);
                }
            };
            m_entryDwell.ValueChanged += (s, a) =>
            {
                if (m_entries.SelectedIndex >= 0)
                {
                    m_content.Carousel[m_entries.SelectedIndex].Dwell = TimeSpan.FromSeconds((double)m_entryDwell.Value);
                }
            };
        }
    }
}
