namespace SolneDor.GatewayService
{
    /// <summary>The archive image a client asks for: the one at the time stamp (NONE), the next (FORWARD) or the previous one.</summary>
    public enum StepDirection
    {
        NONE,
        FORWARD,
        BACKWARD
    }
}
