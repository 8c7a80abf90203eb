/*
 * Defines the analytics message base, which carries a feed number, and a welcome message that is
 * written as and read back from a small XML text. ToString puts each property in its own child
 * element under an AnalyticsWelcome root, and FromString reads those children back by name.
 */
using System;
using System.Linq;
using System.Text;

namespace OcularisNet.Messages.Analytics
{
	[Serializable]
    public class AnalyticsMessage
    {
        public int FeedID { get; set; }
    }


	[Serializable]
    public class AnalyticsWelcome : AnalyticsMessage
	{
        public string Type {get;set;}

        public bool IsClient {get;set;}

        public bool DoRecord { get; set; }

        /// <summary>
        /// Booleans are written as True or False, which Boolean.TryParse in FromString accepts, so
        /// the values round-trip.
        /// </summary>
        public override string ToString()
        {
            StringBuilder s = new StringBuilder("");
            s.Append("<AnalyticsWelcome>\r\n");
            s.Append("<Type>" + Type + "</Type>\r\n");
            s.Append("<IsClient>" + IsClient.ToString() + "</IsClient>\r\n");
            s.Append("<DoRecord>" + DoRecord.ToString() + "</DoRecord>\r\n");
            s.Append("<FeedID>" + FeedID.ToString() + "</FeedID>\r\n");
            s.Append("</AnalyticsWelcome>\r\n");
            return s.ToString();
        }

        /// <summary>
        /// Returns null when the root has no children and throws if the text is not XML or lacks an
        /// AnalyticsWelcome root; unknown elements are skipped and unparsable values keep their
        /// defaults. With XmlResolver null, external resources are not fetched.
        /// </summary>
        public static AnalyticsWelcome FromString(string xmlString)
        {
            AnalyticsWelcome aw = null;
            System.Xml.XmlDocument xd = new System.Xml.XmlDocument();
            xd.XmlResolver = null;
            xd.LoadXml(xmlString);
            System.Xml.XmlNode root = xd.SelectSingleNode("AnalyticsWelcome");
            if (root.HasChildNodes)
            {
                aw = new AnalyticsWelcome();
                foreach (System.Xml.XmlNode node in root.ChildNodes)
                {
                    // Things that should not change on it's own
                    if (node.Name.CompareTo("Type") == 0)
                    {
                        aw.Type = node.InnerText;
                    }
                    else if (node.Name.CompareTo("IsClient") == 0)
                    {
                        bool b = false;
                        if (Boolean.TryParse(node.InnerText, out b))
                            aw.IsClient = b;
                    }
                    else if (node.Name.CompareTo("DoRecord") == 0)
                    {
                        bool b = false;
                        if (Boolean.TryParse(node.InnerText, out b))
                            aw.DoRecord = b;
                    }
                    else if (node.Name.CompareTo("FeedID") == 0)
                    {
                        int iInt = 0;
                        if (Int32.TryParse(node.InnerText, out iInt))
                            aw.FeedID = iInt;
                    }
                }
            }
            return aw;
        }
	}
}
