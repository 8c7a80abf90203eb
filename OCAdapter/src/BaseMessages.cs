using System;
using System.Collections.Generic;
using Ocularis;

namespace OCAdapter
{
    /// <summary>
    /// A log-in at the Ocularis base; the base answers with its Site.
    /// </summary>
    [Serializable]
    public class BaseLogin
    {
        public string User;
        public string Password;
        public Authentication Authentication;
    }

    /// <summary>
    /// The base's answer to a log-in: the result and, when logged in, its recorders and their cameras.
    /// </summary>
    [Serializable]
    public class BaseSite
    {
        public LoginResult Result;
        public string Error = "";
        public string Version = "1.0.0.0";
        public string Protocol = "";
        public List<BaseServer> Servers = new List<BaseServer>();
        public List<BaseTrigger> Triggers = new List<BaseTrigger>();
    }

    /// <summary>
    /// A trigger (a user-defined event) of the site; firing it sends a TriggerCommand to the base.
    /// </summary>
    [Serializable]
    public class BaseTrigger
    {
        public string ID;
        public string Name;
    }

    [Serializable]
    public class TriggerCommand
    {
        public string TriggerID;
    }

    [Serializable]
    public class BaseServer
    {
        public string ID;
        public string Label;
        public string Driver;
        public List<BaseCamera> Cameras = new List<BaseCamera>();
    }

    [Serializable]
    public class BaseCamera
    {
        public string ID;
        public string Name;
        public string LiveUrl;
        public bool CanRecord;
        public List<string> Presets = new List<string>();
    }

    /// <summary>
    /// Asks the base to connect to one of its recorders; the base answers with NvrState messages.
    /// </summary>
    [Serializable]
    public class NvrConnect
    {
        public string ServerID;
    }

    [Serializable]
    public class NvrState
    {
        public string ServerID;
        public OCNVRWrapper.DRIVER_STATE State;
    }

    /// <summary>
    /// An event a camera raised (code 101 for motion), as the base sends it to its event subscribers.
    /// </summary>
    [Serializable]
    public class CameraEventMessage
    {
        public string CameraID;
        public int Code;
        public string Name;
        public DateTime Occurred;
    }

    /// <summary>
    /// A command for a camera that the base hands to its recorder: "preset" (Value the preset's
    /// offset), "ptz" (Value a PTZRelativeDirection), "record" (Value the seconds, 0 stops).
    /// </summary>
    [Serializable]
    public class CameraCommand
    {
        public string CameraID;
        public string Command;
        public int Value;
    }

    /// <summary>
    /// Asks for a camera's recorded clips of one hour (hours since 1970 UTC); answered by a TimelineAnswer.
    /// </summary>
    [Serializable]
    public class TimelineRequest
    {
        public string CameraID;
        public long HourID;
    }

    [Serializable]
    public class TimelineAnswer
    {
        public string CameraID;
        public long HourID;
        /// <summary>Start and stop of each clip, in ms since 1970 UTC.</summary>
        public List<long[]> Clips = new List<long[]>();
    }
}
