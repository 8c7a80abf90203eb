namespace SolneDor.BusinessLogic.Services
{
    using SolneDor.Base;
    using System;

    /// <summary>
    /// Allows to interact with a decoder or transcoder module part of the Run-Time.
    /// </summary>
    public interface IModuleRuntime : IDisposable
    {
        /// <summary>
        /// An event that occurs every time when the state of the module entity changes.
        /// </summary>
        event Action<HeavyweightEvent> ModuleEntityChanged;

        /// <summary>
        /// An event that occours when the connection to a installation changes.
        /// The Guid is the installationID of the installation which state was changed.
        /// </summary>
        event Action<Guid, ConnectionState> ConnectionStateChanged;
    }
}
