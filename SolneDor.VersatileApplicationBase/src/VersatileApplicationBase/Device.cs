using System;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.VersatileApplicationBase
{
    /// <summary>
    /// A device (channel) a module runs for one of its entities, started and stopped by the core through the module.
    /// </summary>
    public abstract class Device : IDisposable
    {
        protected Device(long id)
        {
            Id = id;
        }

        /// <summary>The ID of the device's entity, under which it is registered as service.</summary>
        public long Id { get; }

        /// <summary>The camera the device works on (-1 without one); its changes restart the device.</summary>
        public long CameraID { get; set; } = -1;

        /// <summary>The device's entity as last read.</summary>
        public DeviceEntity Entity { get; set; }

        public virtual Error Init() => Error.OK;

        public virtual void Dispose()
        {
        }

        /// <summary>The device's entity (or camera) changed.</summary>
        internal virtual void EntityChanged()
        {
        }

        /// <summary>The device's entity was deleted (after the device was disposed).</summary>
        public virtual void EntityDeleted()
        {
        }

        /// <summary>A trigger action addressed to the device.</summary>
        public virtual void HandleTriggerInDevice()
        {
        }

        /// <summary>A line for the module's status log.</summary>
        internal virtual string GetDeviceInformation() =>
            Entity == null ? $"[No device config] {Id}" : $"{Entity.Type} {Entity.Name} ({Id})";
    }
}
