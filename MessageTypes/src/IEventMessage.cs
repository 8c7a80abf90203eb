using System.Runtime.InteropServices;

//
// API for event handles. 
//
namespace MessageTypes
{
    // Usermode APP supplies handles of this type,
    // one for each event.
    [ComVisible(true)]
    public interface IEventMessage
    {
        int GetEventID();

        // Some events can have multiple pictures.
        int GetCameraCount();
        string GetCameraUrl(int id);
        string GetHeader();
        string GetDescription();

        // EventState::Open (the only meaningful value),
        //            ::Closed,
        //            ::Indeterminate
        int GetState();
        int GetPriority();

        string GetMetadata();

        // Audio file to play with event
        int GetAudioAssetID();
        
        // Detailed information about rule that produced this event. 
        // Might return NULL (in that case the rule information is exposed through GetMetadata())
        IEventRule GetMatchedRule();
        /// <summary>
        /// The time comes back as text, not as a DateTime.
        /// </summary>
        string GetOccuredTimeUtc();

        // A formatted text string like GetHandlingUser, only with username rather
        // than ID
        string GetHandlingUserString();
    }

    // Extended interface for message objects that support dwell and image
    // adjustment
    [ComVisible(true)]
    public interface IEventMessage2
    {
        /// <summary>
        /// Separate interface, so objects implementing only IEventMessage stay valid; callers must
        /// check for it first.
        /// </summary>
        int GetUseEventDwellTime();
        int GetDwellTime();
    }

    /// <summary>
    /// Values are explicit, so adding members cannot shift existing numbers; Indeterminate (0) is
    /// the default of an unset value.
    /// </summary>
    public enum VeldezoEventTypes
    {
        Indeterminate = 0,
        MotionDetectionInput = 101,
        RecordingStart = 102,
        RecordingStop = 103,
        TriggerTampering = 104,
        TriggerVideoLoss = 105,
    }
}
