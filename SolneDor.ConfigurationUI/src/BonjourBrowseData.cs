namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Used for gettings informations about a single DNS-SD broadcast.
    /// </summary>
    class BonjourBrowseData
    {
        /// <summary>
        /// Holds the data of one DNS-SD browse reply.
        /// </summary>
        public uint InterfaceIndex;
        public string Name;
        public string Type;
        public string Domain;

        /// <summary>
        /// Gives a human readable representation of this object.
        /// Good for debugging.
        /// </summary>
        public override string ToString()
        {
            return
                "Name:" + Name + "\r\n" +
                "Type:" + Type + "\r\n" +
                "Domain:" + Domain;
        }

        /// <summary>
        /// Nessecary for Contains() operation on collections.
        /// </summary>
        /// <param name="other">Object to compare with this one.</param>
        /// <returns>True when the object is equal to any the same object.</returns>
        public override bool Equals(object other)
        {
            bool result = false;

            if (other != null)
            {
                if(this == other)
                {
                    result = true;
                }
                else if(other is BonjourBrowseData)
                {
                    BonjourBrowseData data = (BonjourBrowseData)other;
                    // Two instances count as equal when their names match; type, domain and
                    // interface index are ignored.
                    result = (Name == data.Name);
                }
            }

            return result;
        }

        public override int GetHashCode()
        {
            // Matches Equals by using only Name; a null Name throws here, while Equals accepts it.
            return Name.GetHashCode();
        }
    }
}
