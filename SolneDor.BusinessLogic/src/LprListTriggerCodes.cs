namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// The event code a lane's license-plate-list trigger is created with by the LPR configuration pages, as the
    /// trigger's media ID: the same code the analytics runtime gives the list triggers it creates (plate recognized).
    /// </summary>
    public enum WeakEventCode : long
    {
        WEC_LPR_LIST_RESULT = 10009,
    }

    /// <summary>The media ID of the list triggers the VCA LPR layer creates on a lane.</summary>
    public static class TriggerHandler
    {
        public const long TYPE = (long)WeakEventCode.WEC_LPR_LIST_RESULT;
    }
}
