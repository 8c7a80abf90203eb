using System;

namespace SolneDor.Base
{
    /// <summary>
    /// A server address contains an ip/hostname and port gathering those two members together.
    /// </summary>
    [Serializable]
    public class ServerAddress
    {
        /// <summary>
        /// Only values in 1..65535 are ever stored here, so an out-of-range assignment keeps the
        /// previous port, or 0 if none was ever accepted.
        /// </summary>
        private int _portProperty;

        /// <summary>
        /// Generate address localhost and port 60000
        /// </summary>
        public ServerAddress()
        {
            // Set through the properties so the default port also passes the range check.
            Host = "localhost";
            Port = 60000;
        }

        /// <summary>
        /// Creates a new ServerAddress instance.
        /// </summary>
        /// <param name="host">The ip or the hostname</param>
        /// <param name="port">port number</param>
        public ServerAddress(string host, int port)
        {
            // An out-of-range port leaves Port at 0, because the setter ignores the value instead
            // of throwing.
            Host = host;
            Port = port;
        }

        /// <summary>
        /// The ip address
        /// </summary>
        public string Host { get; set; }

        /// <summary>
        /// The port
        /// </summary>
        public int Port
        {
            get { return _portProperty; }
            set
            {
                // values outside 1..65535 are ignored
                if (value > 0 && value < 65536)
                    _portProperty = value;
            }
        }

        /// <summary>
        /// Checks if the instance is equal to another object or not.
        /// </summary>
        /// <param name="obj">The object to convert into a ServerAddress</param>
        /// <returns>Return true if the ServerAddress where equal, otherwise  false</returns>
        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            var cast = obj as ServerAddress;
            if (cast == null) return false;
            // Host is compared ignoring case and Port exactly, so "LOCALHOST:80" equals
            // "localhost:80"; a null Host throws here.
            return Host.Equals(cast.Host, StringComparison.OrdinalIgnoreCase) && Port == cast.Port;
        }

        /// <summary>
        /// Calculates the hash code for the ServerAddress
        /// </summary>
        /// <returns>The hash code.</returns>
        public override int GetHashCode()
        {
            // Only Host feeds the hash, upper-cased to match the case-insensitive Equals;
            // addresses differing only by port share a hash code.
            return Host.ToUpper().GetHashCode();
        }

        /// <summary>
        /// Converts a ServerAddress into human readable form.
        /// </summary>
        /// <returns>Converted ServerAddress into string with format like this : IP:PORT .</returns>
        public override string ToString()
        {
            // Gives "host:port", for example "localhost:60000"; an IPv6 host is written without
            // brackets.
            return string.Format("{0}:{1}", Host, Port);
        }
    }
}
