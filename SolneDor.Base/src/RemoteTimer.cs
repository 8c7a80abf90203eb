namespace SolneDor.Base
{
	/// <summary>
	/// Base class with TimerEvent function for pure virtual inheritance.
	/// </summary>
	public interface RemoteTimer
	{
		/// <summary>
		/// Defines the ID of the calling object.
		/// </summary>
        int ObjectID { get; set; }

		/// <summary>
		/// Entry point for the timer.
		/// </summary>
		/// <param name="icounter">The system time of the timer event.</param>
		void TimerEvent(ulong icounter);
        /// <summary>
        /// Settable on every implementer alongside ObjectID. The interface attaches no rule on
        /// uniqueness or on null to either value.
        /// </summary>
        string DebugName { get; set; }
	}
}
