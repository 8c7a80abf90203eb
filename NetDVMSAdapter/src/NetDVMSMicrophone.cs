/*
 * Reads one microphone from an XML node and keeps it only when the user has live or browse rights.
 * It then serves that data through URL builders. Parse must run first. It stores the parent
 * adapter, both rights flags, the server address, the display name and the id, and every other
 * member reads these fields. The generic, live, playback, timeline and dynamic live URLs all
 * return the same audio URL. Auth tokens come from the parent adapter.
 */
using System;
using System.Xml;

namespace NetDVMSAdapter
{
    /// <summary>
    /// NetDVMS microphone object.
    /// Supports live audio, browsing audio, dynamic URL audio, and privilege checking.
    /// </summary>

    [System.Runtime.InteropServices.ComVisible(true)]
    public class NetDVMSMicrophone : Ocularis.IMicrophone, Ocularis.IStreamer, Ocularis.IBrowseable, Ocularis.IDevice, Ocularis.IPrivilegeProvider, Ocularis.IDynamicURLProvider
    {
        private string m_strGUID;
        private string m_strDisplayName;
        public string m_strServer;
        private bool m_bAllowLive;
        private bool m_bAllowBrowse;
        private NetDVMSAdapterImpl m_parentAdapter;

        DortaVo.LoggerWrapper Logger = DortaVo.LoggerWrapper.GetInstance("NetDVMSAdapter", false);

        public bool Parse(XmlNode micNode, NetDVMSAdapterImpl adapter)
        {
            m_parentAdapter = adapter;

            try
            {
                // Only an exact, case-sensitive "yes" sets a right, so "YES" gives false. A
                // missing node makes SelectSingleNode return null, and reading InnerText then
                // throws into the catch below, which logs and returns false.
                m_bAllowLive = (micNode.SelectSingleNode("./userrights/live").InnerText.CompareTo("yes") == 0);
                m_bAllowBrowse = (micNode.SelectSingleNode("./userrights/browse").InnerText.CompareTo("yes") == 0);

                if(m_bAllowLive || m_bAllowBrowse)
                {
                    // Host and port are joined with a colon, so hostname "h" and port "80" give
                    // "h:80".
                    m_strServer = micNode.SelectSingleNode("./hostname").InnerText + ":" + micNode.SelectSingleNode("./port").InnerText;
                    m_strDisplayName = micNode.SelectSingleNode("./displayname").InnerText;
                    m_strGUID = micNode.SelectSingleNode("./guid").InnerText;

                    return true;
                }

                // With neither right, the server, name and id stay unset.
                return false;
            }
            catch(Exception e)
            {
                Logger.WriteLine(e);
                return false;
            }
        }

        public string GetURL()
        {
            return GetLiveUrl();
        }

        public string GetDisplayName()
        {
            return m_strDisplayName;
        }

        public string GetID()
        {
            return m_strGUID;
        }

        [System.Runtime.InteropServices.ComVisible(false)]
        public Ocularis.Codecs.AudioCodec GetCodec() {
            return Ocularis.Codecs.AudioCodec.AUTO;
        }

        public bool HasLive()
        {
            return m_bAllowLive;
        }

        public bool HasPlayback()
        {
            return m_bAllowBrowse;
        }

        public bool HasDirectAccess()
        {
            return false;
        }

        public string GetDirectAccessUrl()
        {
            return "";
        }

        public string GetLiveUrl()
        {
            return "SNetDVMSAudio://%user%@" + m_strServer + "/" + m_strGUID;
        }

        public string GetPlaybackUrl()
        {
            return GetLiveUrl();
        }

        public string GetTimelineUrl()
        {
            return GetLiveUrl();
        }

        public string GetOcsUrl()
        {
            return "ocsguid://" + m_strGUID;
        }

        public string GetString(string key)
        {
            // Only the "AuthTokens" key is answered; any other key, or a missing parent adapter,
            // yields null.
            if(key == "AuthTokens")
            {
                if(m_parentAdapter != null)
                {
                    return m_parentAdapter.GetTokenString();
                }
            }
            return null;
        }

        public int GetValue(string key)
        {
            // Numeric lookups throw for every key.
            throw(new NotSupportedException("not applicable to this type"));
        }

        public string GetDynamicLiveURL()
        {
            return GetLiveUrl();
        }

        public Ocularis.DynamicPlaybackURL GetDynamicPlaybackURL(DateTime dtWhenInUTC, int millisecond)
        {
            return null;
        }
    }
}
