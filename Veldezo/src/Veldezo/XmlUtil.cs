/*
 * Static helpers select one node by an XPath and turn its text into a double, string or bool. When
 * the node is missing or the text won't convert, they return a fallback of 0.0, "error" or false
 * instead of throwing. The overloads without a namespace manager suit expressions without
 * prefixes.
 */
using System;
using System.Globalization;
using System.Xml;

namespace Veldezo
{
    class XmlUtil
    {
        public static double GetDoubleValue(XmlNode node, string strNode, XmlNamespaceManager nsMgr)
        {
            try
            {
                XmlNode temp = node.SelectSingleNode(strNode, nsMgr);
                if (temp != null)
                {
                    // Double.Parse uses the invariant culture, so "1.5" parses the same under any
                    // current culture.
                    return Double.Parse(temp.InnerText, CultureInfo.InvariantCulture);
                }
                // The float literal 0.0f widens to the double 0.0, so a missing node reads the
                // same as a node holding "0".
                return 0.0f;
            }
            catch (Exception)
            {
                return 0.0f;
            }
        }

        public static string GetStringValue(XmlNode node, string strNode, XmlNamespaceManager nsMgr)
        {
            try
            {
                XmlNode temp = node.SelectSingleNode(strNode, nsMgr);
                if (temp != null)
                {
                    return temp.InnerText;
                }
                // "error" covers both a missing node and a failed XPath.
                return "error";
            }
            catch (Exception)
            {
                return "error";
            }
        }

        public static string GetStringValue(XmlNode node, string strNode)
        {
            try
            {
                // A missing node makes InnerText throw, and the catch turns that into "error".
                return node.SelectSingleNode(strNode).InnerText;
            }
            catch (Exception)
            {
                return "error";
            }
        }

        public static bool GetBoolCap(XmlNode node, string strCap, XmlNamespaceManager nsMgr)
        {
            try
            {
                XmlNode temp = node.SelectSingleNode(strCap, nsMgr);
                if (temp != null)
                {
                    // Boolean.Parse accepts "true" or "false" in any case, so "True" gives true,
                    // but "1" throws and falls back to false.
                    return Boolean.Parse(temp.InnerText);
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool GetBoolCap(XmlNode node, string strCap)
        {
            try
            {
                return Boolean.Parse(node.SelectSingleNode(strCap).InnerText);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
