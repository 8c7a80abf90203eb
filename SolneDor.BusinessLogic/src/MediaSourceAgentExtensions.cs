using SolneDor.Base;

namespace SolneDor.BusinessLogic
{
	// ReSharper disable once InconsistentNaming
	/// <summary>
	/// Extension methods for <see cref="MediaSourceAgent"/>
	/// </summary>
	public static class MediaSourceAgentExtensions
	{
		/// <overloads>Gets the rtsp string of the given media source</overloads>
		/// <summary>
		/// Gets the rtsp string of the given media source
		/// </summary>
		/// <param name="agent">The media source agent</param>
		/// <param name="id">Id of the media source</param>
		/// <returns><see cref="MethodResult{T}"/> with the rtsp string of the owned object on success</returns>
		/// <remarks>Works only with smart media (for example SolneDor AEs)</remarks>
		public static MethodResult<string> GetRTSPInfo(this MediaSourceAgent agent, long id)
		{
			// Forwards to the overload that takes an explicit timeout, using VmsTimeout.Default so
			// callers that don't care about timing need not choose one.
			return agent.GetRTSPInfo(id, VmsTimeout.Default);
		}

		/// <overloads>Sets the rtsp string of the given media source</overloads>
		/// <summary>
		/// Sets the RTSP string of the given media source
		/// </summary>
		/// <param name="agent">The media source agent</param>
		/// <param name="id">Id of the media source</param>
		/// <param name="rtspString">The new rtsp string</param>
		/// <returns><see cref="Error"/> with information about success</returns>
		/// <remarks>Works only with smart media (for example SolneDor AEs)</remarks>
		public static Error SetRTSPInfo(this MediaSourceAgent agent, long id, string rtspString)
		{
			// Same as the getter: the string is passed through unchanged, and only the timeout is
			// fixed to VmsTimeout.Default.
			return agent.SetRTSPInfo(id, rtspString, VmsTimeout.Default);
		}

		/// <overloads>Removes the rtsp string of the given media source</overloads>
		/// <summary>
		/// Removes the RTSP string of the given media source
		/// </summary>
		/// <param name="agent">The media source agent</param>
		/// <param name="id">Id of the media source</param>
		/// <returns><see cref="Error"/> with information about success</returns>
		/// <remarks>Works only with smart media (for example SolneDor AEs)</remarks>
		public static Error RemoveRTSPInfo(this MediaSourceAgent agent, long id)
		{
			// Removal also uses VmsTimeout.Default; call the overload with a timeout directly when
			// a slower device needs more time.
			return agent.RemoveRTSPInfo(id, VmsTimeout.Default);
		}
	}
}
