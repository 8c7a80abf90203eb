namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// The namespace of the data contracts that services exchange with the client, one per contract version.
    /// </summary>
    internal static class Contract
    {
        public const string VERSION_NAMESPACE = "http://www.solnedor.example/BusinessLogic/Contract/1";
    }
}
