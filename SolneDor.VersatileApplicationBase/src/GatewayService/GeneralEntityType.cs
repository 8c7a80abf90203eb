namespace SolneDor.GatewayService
{
    /// <summary>
    /// The kind of an entity that the gateway reports to its clients (entity tree, layers, maps, buttons).
    /// </summary>
    public enum GeneralEntityType
    {
        Camera,
        WebPage,
        Map,
        Layer,
        AudioOnly,
        Button,
        Inputs,
        PathRoot,
        PathFolder,
        PathBranch
    }
}
