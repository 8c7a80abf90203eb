/*
 * Declares the members that gateway service logic offers internally: identifiers and network
 * settings, an RTSP proxy, and an alarm dictionary keyed by long with a separate lock object. It
 * also declares helpers for MD5 text and Base64 conversion, user rights and archive checks, and
 * three overloads that return an Error and set a transcoding channel ID.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Security.Cryptography;
using System.ServiceModel;
using System.ServiceModel.Channels;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.JwtToken;
using SolneDor.Media;

namespace SolneDor.GatewayService
{
	#region Interface IGatewayServiceLogicInternal

	public interface IGatewayServiceLogicInternal
	{
		Guid InstallationID { get; }

		long ServiceID { get; }

		string SoapIP { get; }

		string ModulIP { get; }

		int RtspPort { get; }

		RtspProxy Proxy { get; }

		/// <summary>
		/// Exposed as a property so that callers can share this lock object when using AlarmEvents.
		/// </summary>
		object AlarmEventsHashTableLock { get; }

		bool ConnectedToSolneDorServices { get; }

		Dictionary<long, AlarmObject> AlarmEvents { get; }

		string GetMd5Sum(string str);

		string GetMemoryAsBase64(MemoryStream stream);

		bool CheckUserRights(SessionContext sessionContext, long entityID, params RightType[] types);

		/// <summary>Whether the user has all the rights on the entity.</summary>
		bool CheckUserRights(long userID, long entityID, params RightType[] types);

		bool CheckIfArchiveExists(LightweightEntity videoEntity, long timestamp, IToken token);

		Error FindTranscodingGatewayAndCongfigureIt(long cameraID, StreamMode mode, int width, int height,
			int fps, string codec, long userID, bool webclientType, out long transcodingChannelID);

		/// <summary>
		/// Adds an alarm ID and a start timestamp to the first overload's parameters.
		/// </summary>
		Error FindTranscodingGatewayAndCongfigureIt(long cameraID, StreamMode mode, long alarmID, long timestamp,
			int width, int height, int fps, string codec, long userID, bool webclientType, out long transcodingChannelID);

		/// <summary>
		/// Adds an end timestamp and a fast flag to the previous overload's parameters.
		/// </summary>
		Error FindTranscodingGatewayAndCongfigureIt(long cameraID, StreamMode mode, long alarmID, long timestamp,
			long endTimestamp, int width, int height, int fps, string codec, long userID, bool fast,
			bool webclientType, out long transcodingChannelID);
	}
	#endregion

}
