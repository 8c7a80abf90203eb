namespace SolneDor.Base
{
	/// <summary>
	/// Class defining static fields with frame rate calculation parameters
	/// </summary>
	public static class ArchiveFrameRateReduction
	{
		/// <summary>
		/// 25 * 1000 = 25000 millihertz, i.e. 25 fps; 12.5 fps would be 12500.
		/// </summary>
		public static int CurrentCameraTargetFrameRateMilliFps = 25 * 1000;		// Note: Frame rate as integer in millihertz
		public static int CurrentCriticalPlaybackFrameRate = 8;
	}
}
