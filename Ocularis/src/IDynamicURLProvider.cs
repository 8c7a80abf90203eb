using System;
using System.Runtime.InteropServices;

namespace Ocularis
{
	/// <summary>
	/// This interface tells a Proxy about the best locations for the DVR that he sucks from
	/// </summary>
	/// 
	[ComVisible(true)]
	public interface IDynamicURLProvider
	{
		/// <summary>
		/// This URL is the URL to a live feed
		/// </summary>
		/// <returns>URL to live stream</returns>
		string GetDynamicLiveURL();

        /// <summary>
        /// Retrieves the URL at the given time ( UTC )
        /// </summary>
        /// <param name="dtWhenInUTC">Timestamp UTC for which URL is needed</param>
        /// <param name="milliseconds">number of milliseconds since the start of the minute</param>
        /// <returns>Dynamic URL to the video URL for the given timestamp</returns>
        DynamicPlaybackURL GetDynamicPlaybackURL(DateTime dtWhenInUTC, int milliseconds);
	}
}
