/*
 * Common base for joystick drivers. Each instance gets an id from JoystickManager when it is
 * built, and subclasses fill in the capability properties. The protected On… methods turn into
 * public events whose first argument is always that id. Subclasses detect input and call these
 * raisers, while subscribers only see the events. GetDefaultConfiguration copies the capability
 * properties into a new configuration with an empty button list.
 */
namespace SolneDor.BusinessLogic.Joystick.ObjectModel
{
    using System;
    using System.Collections.Generic;
    using SolneDor.Base;
    using SolneDor.Base.ObjectModel;

    public abstract class InputDeviceDriver : Disposable, IJoystickDriver
    {
        public event Action<long, long>? VirtualButtonDown;

        public event Action<long, long>? VirtualButtonUp;

        public event Action<long, long>? ButtonDown;

        public event Action<long, long>? ButtonUp;

        public event Action<long, List<long>>? VirtualSequenceCompleted;

        public event Action<long, long, long, long>? JoystickMove;

        public event Action<long, long>? ShuttleMove;

        public event Action<long, long>? JogMove;

        protected InputDeviceDriver()
        {
            // Assigned once, before any subclass constructor body runs, so every event raised
            // later carries the same id.
            this.JoystickId = JoystickManager.GetJoystickID();
        }

        public long JoystickId { get; }

        public string Name { get; protected set; }

        public bool HasShuttleWheel { get; protected set; }

        public bool HasJogDial { get; protected set; }

        public int NumberOfAxes { get; protected set; }

        public int NumberOfButtons { get; protected set; }

        /// <summary>
        /// Subclasses set this; the raw-input factory keeps a driver only when it is true and
        /// disposes it otherwise.
        /// </summary>
        internal bool InitializedSuccessfully { get; set; }

        public virtual JoystickConfiguration GetDefaultConfiguration()
        {
            return new JoystickConfiguration()
            {
                NumberOfAxis = this.NumberOfAxes,
                NumberOfButtons = this.NumberOfButtons,
                ShuttleWheelAvailable = this.HasShuttleWheel,
                JogdialAvailable = this.HasJogDial,
                ButtonConfigurations = new List<JoystickButtonConfiguration>()
            };
        }

        /// <summary>
        /// A virtual press raises down and then up at once, and no pressed state is kept between
        /// the two.
        /// </summary>
        protected void OnVirtualButtonPress(long buttonId)
        {
            this.VirtualButtonDown?.Invoke(this.JoystickId, buttonId);
            this.VirtualButtonUp?.Invoke(this.JoystickId, buttonId);
        }

        /// <summary>
        /// Each raiser does nothing when no handler is attached, because of the null-conditional
        /// invoke.
        /// </summary>
        protected void OnButtonDown(long buttonId)
        {
            this.ButtonDown?.Invoke(this.JoystickId, buttonId);
        }

        protected void OnButtonUp(long buttonId)
        {
            this.ButtonUp?.Invoke(this.JoystickId, buttonId);
        }

        protected void OnVirtualSequenceCompleted(List<long> sequence)
        {
            this.VirtualSequenceCompleted?.Invoke(this.JoystickId, sequence);
        }

        /// <summary>
        /// The axis values follow the id in x, y, z order.
        /// </summary>
        protected void OnJoystickMove(long x, long y, long z)
        {
            this.JoystickMove?.Invoke(this.JoystickId, x, y, z);
        }

        protected void OnShuttleMove(long value)
        {
            this.ShuttleMove?.Invoke(this.JoystickId, value);
        }

        protected void OnJogMove(long value)
        {
            this.JogMove?.Invoke(this.JoystickId, value);
        }
    }
}
