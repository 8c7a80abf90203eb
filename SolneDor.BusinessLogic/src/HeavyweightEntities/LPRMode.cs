namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// Always is 0, the default, so an unset mode records continuously.
    /// </summary>
    public enum LPRMode
    {
        Always = 0x0,
        Triggered = 0x1,
        // A live stream whose frames are read when an image trigger comes; TriggerBased is the other spelling of Triggered.
        LiveStreamWithImageTrigger = 0x2,
        TriggerBased = Triggered,
        // The lane page's choice: an event on each recognition, or recognition only.
        EventOnLPR = 0x3,
        LPROnly = 0x4
    }
}
