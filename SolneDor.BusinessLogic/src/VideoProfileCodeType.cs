namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// Video classification codes that the configuration gives a video profile it creates itself. Live marks the
    /// second stream for live viewing; its code is none of the default classifications' IDs (1 to 5, -1 for none).
    /// </summary>
    public enum VideoProfileCodeType
    {
        Live = 6,
    }
}
