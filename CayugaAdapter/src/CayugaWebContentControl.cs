using System;
using System.Windows.Forms;
using Ocularis;

namespace CayugaAdapter
{
    /// <summary>
    /// Config control of a web page tile: the URL typed in is stored in the content.
    /// </summary>
    public class CayugaWebContentControl : UserControl
    {
        internal CayugaWebContent m_content;
        private readonly TextBox m_url = new TextBox { Dock = DockStyle.Top };

        public CayugaWebContentControl()
        {
            Controls.Add(m_url);
            m_url.TextChanged += (sender, e) => m_content?.SetUrl(m_url.Text);
        }
    }
}
