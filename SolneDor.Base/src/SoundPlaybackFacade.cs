/*
 * Single shared sound player. WAV files go through one static Visual Basic Audio device, and other
 * formats go through a Windows Media Player instance created on each call. GetInstance builds the
 * instance lazily on first use.
 */
using System;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.Devices;
using WMPLib;
using ILogger = SolneDor.Base.ILogger;

namespace SolneDor.Base
{
	public class SoundPlaybackFacade : ISoundPlaybackFacade
	{
		private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(SoundPlaybackFacade));

		private static readonly Audio AudioDevice = new Audio();
		private static WindowsMediaPlayer WindowsMediaPlayer;

		private const string LOOP_ATTRIBUTE = "Loop";

		private static ISoundPlaybackFacade Instance;

		private SoundPlaybackFacade()
		{
		}

		public static ISoundPlaybackFacade GetInstance()
		{
			return Instance ?? (Instance = new SoundPlaybackFacade());
		}

		/// <summary>
		/// Blocks the caller until the sound has finished.
		/// </summary>
		public void Play(string filename)
		{
			AudioDevice.Play(filename, AudioPlayMode.WaitToComplete);
		}

		/// <summary>
		/// Returns at once; a looped sound keeps playing until StopPlay.
		/// </summary>
		public void BeginPlay(string filename, bool loopSound)
		{
			if (loopSound)
			{
				AudioDevice.Play(filename, AudioPlayMode.BackgroundLoop);
			}
			else
			{
				AudioDevice.Play(filename, AudioPlayMode.Background);
			}
		}

		public void StopPlay()
		{
			AudioDevice.Stop();
		}

		/// <summary>
		/// Relies on the Windows Media WindowsMediaPlayer to play any non .wav file
		/// Returns silently if WindowsMediaPlayer is not installed to avoid breaking installations that don't need non .wav files
		/// </summary>
		/// <param name="filename"></param>
		/// <param name="loopSound"></param>
		public void PlayNoWav(string filename, bool loopSound)
		{
			try
			{
				// Each call stores a new player in place of the old one, so StopNoWav reaches only
				// the most recent player.
				WindowsMediaPlayer = new WindowsMediaPlayer();
			}
			catch (Exception e)
			{
				Log.Info("PlayNoWav", "Windows Media WindowsMediaPlayer is not installed, so only .wav files can be played.");
				Log.Info("PlayNoWav", e.Message);
				return;
			}

			WindowsMediaPlayer.URL = filename;
			// 100 is the top of the player's 0–100 volume scale.
			WindowsMediaPlayer.settings.volume = 100;
			if (loopSound)
			{
				WindowsMediaPlayer.settings.setMode(LOOP_ATTRIBUTE, true);
			}
			WindowsMediaPlayer.controls.play();
		}

		public void StopNoWav()
		{
			// Does nothing before the first successful PlayNoWav, since the player is still null.
			WindowsMediaPlayer?.controls?.stop();
		}
	}
}
