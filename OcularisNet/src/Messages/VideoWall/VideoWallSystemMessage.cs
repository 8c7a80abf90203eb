/*
 * Builds a serializable description of one video wall panel and its viewports, mainly by parsing
 * an XML layout string. FromEltarelLayout reads viewport entries, then webpage entries, into one
 * list. It then applies custominfo blackscreen markers to matching IDs across that whole list and
 * stores the result as the panel's viewport array. Each viewport's _contentTypeID and _cameraName
 * record which kind of content the parse found. SetViewports and UpdateViewPort change the array
 * afterwards, the latter only for an index already in range.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Globalization;
using System.Xml;
using System.Web;
using System.Xml.Serialization;

namespace OcularisNet.Messages.VideoWall
{
    [Serializable()]
    public class VideoWallPanel : VideoWallSystemMessage
    {
        public int _seq;
        public int _siteID;
        public Guid _stationID;
        public int _panelID;
        public int _offsetX;
        public int _offsetY;
        public Rectangle _screen; 
        /// <summary>
        /// Order matches the parse: all viewport elements in document order, followed by all
        /// webpage elements.
        /// </summary>
        public VideoWallViewPort[] _viewports;

        /// <summary>
        /// Stores the caller's array reference itself, so later changes made through UpdateViewPort
        /// also show in the caller's array.
        /// </summary>
        public void SetViewports(VideoWallViewPort[] viewports)
        {
            _viewports = viewports;
        }

        /// <summary>
        /// Ignores the call when no array is set or the offset falls outside it; with four
        /// viewports, offsets 0 to 3 replace an entry and offset 4 does nothing.
        /// </summary>
        public void UpdateViewPort(int offset, VideoWallViewPort vp)
        {
            if (_viewports == null) return;
            if (offset < 0 || offset >= _viewports.Length) return;
            _viewports[offset] = vp;
        }

        public static VideoWallPanel FromEltarelLayout(string layout)
        {
            VideoWallPanel p = new VideoWallPanel();
            XmlDocument doc = new XmlDocument();
            // With no resolver, LoadXml does not fetch external entities or DTDs that the layout
            // refers to.
            doc.XmlResolver = null;
            doc.LoadXml(layout);
            List<VideoWallViewPort> pl = new List<VideoWallViewPort>();
            VideoWallViewPort vp;
            // Each viewport element must carry x, y, x2, y2, id, push and hotspot attributes and
            // url and label children, because the loop reads every one of them unconditionally.
            foreach (XmlElement vpnode in doc.SelectNodes("/eltarel_layout/viewports/viewport"))
            {
                vp = new VideoWallViewPort();
                // float.Parse uses the invariant culture, so a decimal point in the layout parses
                // the same under any locale.
                vp._x = float.Parse(vpnode.Attributes["x"].Value, CultureInfo.InvariantCulture);
                vp._y = float.Parse(vpnode.Attributes["y"].Value, CultureInfo.InvariantCulture);
                vp._x2 = float.Parse(vpnode.Attributes["x2"].Value, CultureInfo.InvariantCulture);
                vp._y2 = float.Parse(vpnode.Attributes["y2"].Value, CultureInfo.InvariantCulture);
                vp._viewPortID = int.Parse(vpnode.Attributes["id"].Value);
                XmlElement xe = (XmlElement)vpnode.SelectSingleNode("url");
                // Percent-escaped bytes in the URL and the label are decoded as windows-1252
                // characters.
                vp._cameraURL = HttpUtility.UrlDecode(xe.InnerText, Encoding.GetEncoding("windows-1252"));
                xe = (XmlElement)vpnode.SelectSingleNode("label");
                vp._cameraName = HttpUtility.UrlDecode(xe.InnerText, Encoding.GetEncoding("windows-1252"));
                string pushStuff = vpnode.Attributes["push"].Value;
                if (pushStuff == "yes")
                {
                    vp._contentTypeID = 2;
                    vp._cameraName = "Push video";
                }
                // Checked after push, so a viewport marked both push and hotspot ends as type 1
                // named Hotspot.
                string hotspotStuff = vpnode.Attributes["hotspot"].Value;
                if (hotspotStuff == "yes")
                {
                    vp._contentTypeID = 1;
                    vp._cameraName = "Hotspot";
                }
                pl.Add(vp);
            }
            VideoWallViewPort wp;
            // Web pages get no URL or label here; only their rectangle, ID and type 4 are set.
            foreach (XmlElement webpagenode in doc.SelectNodes("/eltarel_layout/webpages/webpage"))
            {
                wp = new VideoWallViewPort();
                wp._x = float.Parse(webpagenode.Attributes["x"].Value, CultureInfo.InvariantCulture);
                wp._y = float.Parse(webpagenode.Attributes["y"].Value, CultureInfo.InvariantCulture);
                wp._x2 = float.Parse(webpagenode.Attributes["x2"].Value, CultureInfo.InvariantCulture);
                wp._y2 = float.Parse(webpagenode.Attributes["y2"].Value, CultureInfo.InvariantCulture);
                wp._viewPortID = int.Parse(webpagenode.Attributes["id"].Value);
                wp._contentTypeID = 4;
                wp._cameraName = "Web";
                pl.Add(wp);
            }
            // Runs after both lists are built, so a marker can override a camera, push, hotspot or
            // web entry.
            foreach (XmlElement customInfoNode in doc.SelectNodes("/eltarel_layout/custominfos/custominfo"))
            {
                string stuff = customInfoNode.InnerText;
                if (stuff.Contains("blackscreen"))
                {
                    string hackhack = stuff.Replace("blackscreen:", "");
                    string[] infohacking = hackhack.Split(',');
                    // The text before the first comma, once the prefix is removed, is the viewport
                    // ID: "blackscreen:5,x" gives 5.
                    int viewPortIDHax = Convert.ToInt32(infohacking[0]);
                    // Every entry with that ID is changed, not just the first one found.
                    foreach (VideoWallViewPort xp in pl)
                    {
                        if (xp._viewPortID == viewPortIDHax)
                        {
                            xp._contentTypeID = 3;
                            xp._cameraName = "Blankscreen";
                        }
                    }
                }
            }
            p._viewports = pl.ToArray();
            return p;
        }
    }

    /// <summary>
    /// Parsing sets _contentTypeID to 1 for hotspot, 2 for push, 3 for blankscreen or 4 for web,
    /// and leaves 0 for an ordinary viewport.
    /// </summary>
    [Serializable()]
    public class VideoWallViewPort
    {
        public int _seq;
        public int _viewPortID;
        public int _contentTypeID;
        public string _cameraURL;
        public string _cameraName;
        public string _cameraTime; 
        public float _x;
        public float _y;
        public float _x2;
        public float _y2;

        public float _zx1;
        public float _zy1;
        public float _zx2;
        public float _zy2;

        public bool _locked;
        public Guid _userID;
    }
}
