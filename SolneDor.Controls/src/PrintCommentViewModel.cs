/*
 * View model for a print dialog that holds an image, camera name, recording and print times, user
 * name and comment. Each property wraps a registered dependency property, so WPF bindings get
 * change notification. GetValue and SetValue come from DialogViewModel, which must therefore
 * derive from DependencyObject.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace SolneDor.Controls
{
	/// <summary>
	/// Representing the view model for the print component
	/// </summary>
	public class PrintCommentViewModel : DialogViewModel
	{
		#region Properties

		/// <summary>
		/// These wrappers should only call GetValue and SetValue, because WPF bindings set the
		/// dependency property directly and skip any extra logic placed here.
		/// </summary>
		public BitmapSource CurrentImage
		{
			get => (BitmapSource)GetValue(CurrentImageProperty);
			set => SetValue(CurrentImageProperty, value);
		}

		public string CameraName
		{
			get => (string)GetValue(CameraNameProperty);
			set => SetValue(CameraNameProperty, value);
		}

		public DateTime RecordingTime
		{
			get => (DateTime)GetValue(RecordingTimeProperty);
			set => SetValue(RecordingTimeProperty, value);
		}

		public DateTime PrintTime
		{
			get => (DateTime)GetValue(PrintTimeProperty);
			set => SetValue(PrintTimeProperty, value);
		}

		public string Username
		{
			get => (string)GetValue(UsernameProperty);
			set => SetValue(UsernameProperty, value);
		}

		public string Comment
		{
			get => (string)GetValue(CommentProperty);
			set => SetValue(CommentProperty, value);
		}

		public static readonly DependencyProperty CurrentImageProperty =
				 DependencyProperty.Register("CurrentImage", typeof(BitmapSource), typeof(PrintCommentViewModel));

		/// <summary>
		/// An unset camera name reads as "No Name" rather than null.
		/// </summary>
		public static readonly DependencyProperty CameraNameProperty =
				 DependencyProperty.Register("CameraName", typeof(string), typeof(PrintCommentViewModel),
				 new UIPropertyMetadata((string)"No Name"));

		/// <summary>
		/// With no metadata given, both times default to DateTime's default value, and the strings
		/// and the image default to null.
		/// </summary>
		public static readonly DependencyProperty RecordingTimeProperty =
				 DependencyProperty.Register("RecordingTime", typeof(DateTime), typeof(PrintCommentViewModel));

		public static readonly DependencyProperty PrintTimeProperty =
				 DependencyProperty.Register("PrintTime", typeof(DateTime), typeof(PrintCommentViewModel));

		public static readonly DependencyProperty UsernameProperty =
				 DependencyProperty.Register("Username", typeof(string), typeof(PrintCommentViewModel));

		public static readonly DependencyProperty CommentProperty =
				 DependencyProperty.Register("Comment", typeof(string), typeof(PrintCommentViewModel));

		#endregion

		#region Constructor
		/// <summary>
		/// The empty constructor leaves every property at its registered default.
		/// </summary>
		public PrintCommentViewModel()
		{
		}
		#endregion
	}
}
