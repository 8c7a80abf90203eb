/*
 * Holds what a print-with-comment dialog shows and edits: the captured image, camera and user
 * names, recording and print times, and a comment. Each property raises change notification
 * through the inherited Set, and OK or Cancel come from DialogViewModel.
 */
using System;
using System.Windows.Media.Imaging;

namespace SolneDor.Controls.ViewModels.GridObject
{
	public class PrintCommentViewModel : DialogViewModel
	{
		#region Fields
		/// <summary>
		/// Shows "No Name" until a camera name is assigned.
		/// </summary>
		private string _cameraName = "No Name";

		private BitmapSource _currentImage;
		/// <summary>
		/// Both times stay at DateTime.MinValue until they are set.
		/// </summary>
		private DateTime _recordingTime;
		private DateTime _printTime;
		private string _username;
		/// <summary>
		/// Backing field for the Comment property.
		/// </summary>
		private string _commentProperty;
		#endregion

		#region Properties
		public BitmapSource CurrentImage
		{
			get => _currentImage;
			set => Set(ref _currentImage, value, nameof(CurrentImage));
		}

		public string CameraName
		{
			get => _cameraName;
			set => Set(ref _cameraName, value, nameof(CameraName));
		}

		public DateTime RecordingTime
		{
			get => _recordingTime;
			set => Set(ref _recordingTime, value, nameof(RecordingTime));
		}

		public DateTime PrintTime
		{
			get => _printTime;
			set => Set(ref _printTime, value, nameof(PrintTime));
		}

		public string Username
		{
			get => _username;
			set => Set(ref _username, value, nameof(Username));
		}

		public string Comment
		{
			get => _commentProperty;
			set => Set(ref _commentProperty, value, nameof(Comment));
		}

		#endregion
	}
}
