/*
 * Names the threshold kinds: minimum and maximum frame rate and maximum gap duration for standard
 * and alarm recording, plus dropped frames and packet loss ratio.
 */
using SolneDor.Base;
using SolneDor.DataAccess;
using System.Windows;
using SolneDor.BusinessLogic;
using SolneDor.TextResources;

namespace SolneDor.Controls
{
	public enum ThresholdType
	{
		StandardRecordingMinFrameRate,
		StandardRecordingMaxFrameRate,
		StandardRecordingMaxGapsDuration,
		AlarmRecordingMinFrameRate,
		AlarmRecordingMaxFrameRate,
		AlarmRecordingMaxGapsDuration,
		MaxFramesDropped,
		MaxPacketLossRatio,
	}

	
}
