/*
 * Fills a disk's fields from one XML element's attributes; name and filesystem are optional and
 * the rest are required.
 */
using System;
using System.Xml;

namespace VAPIXDriver
{
    class DiskInfo
    {

        public String _id, _name;
        public int _totalSize, _freeSize, _cleanupLevel, _maxage;
        public string _cleanuppolicy;
        public bool _locked, _full, _readonly;
        public string _status;
        public string _filesystem;
        internal void Parse(XmlNode node)
        {
            // A missing required attribute throws NullReferenceException on .Value, and a
            // non-numeric size or age makes int.Parse throw; the exception reaches the caller.
            _id = node.Attributes["diskid"].Value;

            if (node.Attributes["name"] != null)
                _name = node.Attributes["name"].Value;
            else
                _name = _id;

            _totalSize = int.Parse(node.Attributes["totalsize"].Value);
            _freeSize = int.Parse(node.Attributes["freesize"].Value);
            _cleanupLevel = int.Parse(node.Attributes["cleanuplevel"].Value);
            _maxage = int.Parse(node.Attributes["cleanupmaxage"].Value);
            _cleanuppolicy = node.Attributes["cleanuppolicy"].Value;
            // These flags are true only for the exact text "yes".
            _locked = (node.Attributes["locked"].Value == "yes");
            _full = (node.Attributes["full"].Value == "yes");
            _readonly = (node.Attributes["readonly"].Value == "yes");
            _status = node.Attributes["status"].Value;
            if (node.Attributes["filesystem"] != null)
                _filesystem = node.Attributes["filesystem"].Value;
            else
                _filesystem = "N/A";

            
        }
    }
}
