using System;

namespace Ocularis
{
    /// <summary>
    /// A flag (bookmark comment) set on a camera's recording at a time.
    /// </summary>
    public interface IVideoFlag : IDevice
    {
        DateTime GetTimeStamp();

        string GetDesciption();
    }

    /// <summary>
    /// A camera whose recording carries video flags that the client lists, adds, changes and deletes.
    /// </summary>
    public interface IVideoFlagProvider
    {
        IVideoFlag[] GetVideoFlags();

        IVideoFlag AddVideoFlag(string name, string description, DateTime time);

        void DeleteVideoFlag(IVideoFlag videoFlag);

        IVideoFlag UpdateVideoFlag(string videoFlagID, string videoFlagName, string description);
    }
}
