/*
 * Serializable stream statistics for video and audio, with packet loss and maximum jitter.
 */
using System;

namespace SolneDor.Base
{

	[Serializable]
	public class StatisticalData
	{
		public float FpsVideo;
		public float FpsAudio;
		public float BiTVideo;
		public float BiTAudio;
		public float PaketLossRatio;
		public Int32 MaxJitter;
	}
}
