using System;

namespace VMS.Contract.Controller
{
    /// <summary>
    /// Drives the playback of the cameras that the export player shows.
    /// </summary>
    public interface IVideoController : IDisposable
    {
        void Goto(DateTime time);
    }

    /// <summary>
    /// A part of the playback that a controller can take as a child.
    /// </summary>
    public interface IVideoFunctions
    {
    }

    /// <summary>
    /// A camera's media source as a controller sees it.
    /// </summary>
    public interface IVideoSource
    {
    }

    /// <summary>
    /// What a user may do with a camera.
    /// </summary>
    public enum AccessRights
    {
        View,
        CreateHighQualityVideo
    }
}
