using System;
using System.Runtime.InteropServices;

namespace SolneDor.Base.ObjectModel
{
    /// <summary>
    /// 可显示状态的IDisposable
    /// </summary>
    [ComVisible(true)]
    public interface IDisposableState : IDisposable
    {
        /// <summary>
        ///  Gets a value that indicates whether this instance has been disposed.
        /// </summary>
        bool IsDisposed { get; }

        /// <summary>
        ///  Gets a value that indicates, if this instance is disposing or already has been disposed and in which phase.
        /// </summary>
        DisposingState DisposingState { get; }
    }
}
