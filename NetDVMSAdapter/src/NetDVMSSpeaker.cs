/*
 * Reads one talkback speaker from an XML node and keeps it only when the user's speak right is
 * "yes". It then builds a speaker URL from server, id and name. Parse must run first. The generic,
 * live, playback and timeline URLs all return that same URL. Live is always reported and playback
 * never. Auth tokens come from the parent adapter.
 */
using System;
using System.Xml;

namespace NetDVMSAdapter
{
    /// <summary>
    /// NetDVMS talkback speaker object.
    /// Supports talkback audio and live audio.
    /// </summary>

    [System.Runtime.InteropServices.ComVisible(true)]
    public class NetDVMSSpeaker : Ocularis.ISpeaker, Ocularis.IDevice, Ocularis.IStreamer, Ocularis.IBrowseable, Ocularis.IPrivilegeProvider
    {
        private string m_strGUID;
        private string m_strDisplayName;
        public string m_strServer;
        private NetDVMSAdapterImpl m_parentAdapter;

        DortaVo.LoggerWrapper Logger = DortaVo.LoggerWrapper.GetInstance("NetDVMSAdapter", false);

        public bool Parse(XmlNode nodeSpeaker, NetDVMSAdapterImpl adapter)
        {
            m_parentAdapter = adapter;

            try
            {
                // The match is exact and case-sensitive. A missing rights node throws, and the
                // catch logs and returns false.
                bool bSpeakerRight = nodeSpeaker.SelectSingleNode("./userrights/speak").InnerText.CompareTo("yes") == 0;
                if(bSpeakerRight)
                {
                    // The guid is upper-cased here, unlike in the microphone class.
                    m_strGUID = nodeSpeaker.SelectSingleNode("./guid").InnerText.ToUpper();
                    m_strDisplayName = nodeSpeaker.SelectSingleNode("./displayname").InnerText;
                    // Hostname "h" and port "80" give server "h:80".
                    m_strServer = nodeSpeaker.SelectSingleNode("./hostname").InnerText + ":" + nodeSpeaker.SelectSingleNode("./port").InnerText;

                    return true;
                }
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
            return this.GetLiveUrl();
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
        public Ocularis.Codecs.AudioCodec GetCodec()
        {
            return Ocularis.Codecs.AudioCodec.AUTO;
        }

        public bool HasDirectAccess()
        {
            return false;
        }

        public string GetDirectAccessUrl()
        {
            return "";
        }

        public bool HasLive()
        {
            // This returns true without checking whether Parse succeeded.
            return true;
        }

        public bool HasPlayback()
        {   //Does not support playback.
            return false;
        }

        public string GetLiveUrl()
        {
            return "SNetDVMSSpeaker://$user$@" + m_strServer + "/guid=" + m_strGUID + "&label=" + m_strDisplayName;
        }

        public string GetPlaybackUrl()
        {
            return GetLiveUrl();
        }

        public string GetOcsUrl()
        {
            return "ocsguid://" + m_strGUID;
        }

        public string GetTimelineUrl()
        {
            return GetLiveUrl();
        }

        public string GetString(string key)
        {
            // Only "AuthTokens" is answered; any other key, or a missing adapter, yields null.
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
    }
}
