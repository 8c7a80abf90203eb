using System;

namespace SolneDor.VcaApi
{
    /// <summary>
    /// Extended device interface telling which kinds of analytics the device provides.
    /// </summary>
    public interface IApiDevice2 : ApiDevice, IDisposable
    {
        /// <summary>
        /// Returns true if the device supports object tracking.
        /// </summary>
        bool IsObjectTrackingAvailable { get; }

        /// <summary>
        /// Returns true if the device supports licence plate recognition.
        /// </summary>
        bool IsLPRAvailable { get; }
    }
}
