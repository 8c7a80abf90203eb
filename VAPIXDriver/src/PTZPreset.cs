/*
 * Read-only view of a camera preset's numeric ID and name, whose backing fields are set within the
 * assembly.
 */
using System.Xml.XPath;
using System.Dynamic;

namespace VAPIXDriver
{
    public class PTZPreset
    {
        internal int _id;
        internal string _name;

        public string Name
        {
            get { return _name; }
        }
        public int ID
        {
            get { return _id; }
        }
    }
}
