/*
 * Web-page content for a viewport. Its settings control is bound back to this instance, and its
 * URL is set internally, stored in the base field and announced through OnChanged.
 */
using System;
using Ocularis;
using System.Windows.Forms;

namespace CayugaAdapter
{
    public class CayugaWebContent : WebContent
    {
        public void Parse()
        {

        }

        public override Control GetConfigControl()
        {
            CayugaWebContentControl newControl = new CayugaWebContentControl();
            newControl.m_content = this;
            return newControl;
        }

        internal void CreateNew(CayugaViewPort ViewPort)
        {
            
        }

        private void SetAttributes()
        {
            
        }

        /// <summary>
        /// OnChanged is raised only after the field is written, so handlers see the new URL.
        /// </summary>
        internal void SetUrl(string strUrl)
        {
            m_strUrl = strUrl;
            SetAttributes();
            base.OnChanged(new EventArgs());
        }

        protected override void UpdateSettings()
        {
            SetAttributes();
        }
    }
}
