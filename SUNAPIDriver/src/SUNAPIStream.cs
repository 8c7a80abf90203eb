using System;

namespace SUNAPIDriver
{
    public class SUNAPIStream
    {
        int _profileID;
        SUNAPIDevice _Parent;
        int _rtspPort = 554;

        public SUNAPIStream(SUNAPIDevice parent, int profileID, int rtspPort)
        {
            _Parent = parent;
            _profileID = profileID;
            _rtspPort = rtspPort;
        }

        public string URI
        {
            get
            {
                // User name and password are URL escaped, so characters like '@' or ':' in them
                // do not change how the address is read.
                return "rtsp://" + Uri.EscapeDataString(_Parent._user ?? "") + ":" + Uri.EscapeDataString(_Parent._pass ?? "") + "@" + this._Parent._ServerIP.Address.ToString() + ":" + _rtspPort.ToString() + "/profile" + _profileID + "/media.smp";
            }
            // The setter does nothing; assigned values are ignored and URI is always built from
            // the parent device.
            internal set { } // setter needed for reflection
        }

        public string Name { get; internal set; }

        internal int ProfileID
        {
            get { return _profileID; }
        }

        /// <summary>
        /// Takes lines of the form a.b.c.d.Name=value; only the fifth dotted part is checked and
        /// only "Name" is kept.
        /// </summary>
        internal void ParseLine(string line) 
        {
            if (line.Length == 0)
                return;

            // Only the text before the first '=' and between the first and second '=' are used; a
            // line without '=' throws.
            string[] pair  = line.Split(new char[] {'='});

            string parameter = pair[0];
            string value = pair[1];

            string[] parts = parameter.Split(new char[]{'.'});

            // Fewer than five dotted parts in the key throws.
            string attribute = parts[4];
            if (attribute.CompareTo("Name") == 0)
                this.Name = value;

            // never mind the others, for now
            return;
        }

    }
}
