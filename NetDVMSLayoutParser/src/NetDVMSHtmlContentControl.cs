using System;
using System.Windows.Forms;
using OcularisSharedTools;

namespace NetDVMSLayoutParser
{
    /// <summary>
    /// Editor of a web pane: the address it shows.
    /// </summary>
    public class NetDVMSHtmlContentControl : UserControl
    {
        internal NetDVMSWebContent m_content;

        private TextBox m_url = new TextBox { Dock = DockStyle.Top };

        public NetDVMSHtmlContentControl()
        {
            Controls.Add(m_url);
            Controls.Add(new Label { Text = Translator.Lookup("URL"), Dock = DockStyle.Top });
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            m_url.Text = m_content.Url;
            m_url.TextChanged += (s, a) => m_content.SetUrl(m_url.Text);
        }
    }
}
