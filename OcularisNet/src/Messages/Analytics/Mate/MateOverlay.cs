/*
 * Defines an analytics overlay message with two integer coordinate pairs, a feed number and a
 * camera name and identifier, using the same XML text round-trip as the welcome message. ToString
 * writes one child element per field under a MateOverlay root, escaping the camera strings, and
 * FromString parses them back by element name.
 */
using System;
using System.Linq;
using System.Text;

namespace OcularisNet.Messages.Analytics.Mate
{
	[Serializable]
	public class MateOverlay : AnalyticsMessage
	{
        #region Overlayed information

		/// <summary>
		/// X and Y with X2 and Y2 form two points; nothing here checks their order or range.
		/// </summary>
		public int X
		{ get; set; }

		public int Y
		{ get; set; }

        public int X2
        { get; set; }
        public int Y2
        { get; set; }

        #endregion

        #region Camera Information
        public string CameraName { get; set; }
        public string CameraGuid { get; set; }
        #endregion

        /// <summary>
        /// SecurityElement.Escape turns characters such as &lt; and &amp; into entities, and
        /// InnerText in FromString turns them back; a null camera string gives an empty element,
        /// which reads back as an empty string, not null.
        /// </summary>
        public override string ToString()
        {
            StringBuilder s = new StringBuilder("");
            s.Append("<MateOverlay>\r\n");
            s.Append("<X>" + X.ToString() +"</X>\r\n");
            s.Append("<Y>" + Y.ToString() + "</Y>\r\n");
            s.Append("<X2>" + X2.ToString() + "</X2>\r\n");
            s.Append("<Y2>" + Y2.ToString() + "</Y2>\r\n");
            s.Append("<FeedID>" + FeedID.ToString() + "</FeedID>\r\n");
            s.Append("<CameraName>" + System.Security.SecurityElement.Escape(CameraName) + "</CameraName>\r\n");
            s.Append("<CameraGuid>" + System.Security.SecurityElement.Escape(CameraGuid) + "</CameraGuid>\r\n");
            s.Append("</MateOverlay>\r\n\r\n");
            return s.ToString();
        }

        /// <summary>
        /// Returns null when the MateOverlay root has no children and throws on text that is not
        /// XML or lacks that root; unknown elements are skipped and numbers that fail to parse
        /// leave the field at 0.
        /// </summary>
        public static MateOverlay FromString(string xmlString)
        {
            MateOverlay mo = null;
            System.Xml.XmlDocument xd = new System.Xml.XmlDocument();
            xd.XmlResolver = null;
            xd.LoadXml(xmlString);
            System.Xml.XmlNode root = xd.SelectSingleNode("MateOverlay");
            if (root.HasChildNodes)
            {
                mo = new MateOverlay();
                foreach (System.Xml.XmlNode node in root.ChildNodes)
                {
                    // Things that should not change on it's own
                    if (node.Name.CompareTo("X") == 0)
                    {
                        int iInt = 0;
                        if (Int32.TryParse(node.InnerText, out iInt))
                            mo.X = iInt;
                    }
                    else if (node.Name.CompareTo("Y") == 0)
                    {
                        int iInt = 0;
                        if (Int32.TryParse(node.InnerText, out iInt))
                            mo.Y = iInt;
                    }
                    else if (node.Name.CompareTo("X2") == 0)
                    {
                        int iInt = 0;
                        if (Int32.TryParse(node.InnerText, out iInt))
                            mo.X2 = iInt;
                    }
                    else if (node.Name.CompareTo("Y2") == 0)
                    {
                        int iInt = 0;
                        if (Int32.TryParse(node.InnerText, out iInt))
                            mo.Y2 = iInt;
                    }
                    else if (node.Name.CompareTo("FeedID") == 0)
                    {
                        int iInt = 0;
                        if (Int32.TryParse(node.InnerText, out iInt))
                            mo.FeedID = iInt;
                    }
                    else if (node.Name.CompareTo("CameraName") == 0)
                        mo.CameraName = node.InnerText;
                    else if (node.Name.CompareTo("CameraGuid") == 0)
                        mo.CameraGuid = node.InnerText;
                }
            }
            return mo;
        }
	}    
}
