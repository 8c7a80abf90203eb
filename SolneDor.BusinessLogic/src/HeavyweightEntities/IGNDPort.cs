namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// The value is held twice, as text (ValueASCII) and as raw bytes (ValueHEX); which one applies
    /// is presumably chosen by ValueType.
    /// </summary>
    public interface IGNDPort
    {
        string NetworkProtocol { get; set; }

        string ConnectTo { get; set; }

        int ListenerPort { get; set; }

        string ValueType { get; set; }

        string User { get; set; }

        string Password { get; set; }

        string ValueASCII { get; set; }

        byte[] ValueHEX { get; set; }

        /// <summary>The input's or output's number, by which a device's ports are ordered.</summary>
        int Number { get; set; }
    }
}
