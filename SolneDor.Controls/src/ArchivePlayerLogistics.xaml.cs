namespace SolneDor.Controls
{
	using System.Threading;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	using System.Windows.Markup;
	using Controls;
	using SolneDor.Controls.ViewModels.ArchiveMode;

	/// <summary>
	/// Interaktionslogik für ArchivePlayerLogistics.xaml
	/// </summary>
	public partial class ArchivePlayerLogistics : UserControl
	{
		#region Constructors (1) 

		/// <summary>
		/// Initializes a new instance of the <see cref="ArchivePlayerLogistics" /> class.
		/// </summary>
		public ArchivePlayerLogistics()
		{
			this.Resources.AddStyleResources();
			// Using the current UI culture makes bindings in this control format dates and numbers
			// for the user's language, not the default en-US.
			this.Language = XmlLanguage.GetLanguage(Thread.CurrentThread.CurrentUICulture.IetfLanguageTag);
			this.InitializeComponent();
		}

		#endregion Constructors 

		#region Private Methods (2) 

		/// <summary>
		/// Handles the PreviewMouseWheel event of the dock panel.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.Input.MouseWheelEventArgs"/> instance containing the event data.</param>
		private void Border_MouseWheel(object sender, MouseWheelEventArgs e)
		{
			// Only the wheel on the bottom dock panel is forwarded; other senders are left to
			// normal scrolling.
			if (sender is DockPanel)
			{
				var vm = this.DataContext as ArchivePlayerViewModelImpl;
				if (vm != null)
				{
					// The wheel goes to the first selected media source's timeline and is marked
					// handled so the outer ScrollViewer does not scroll too.
					foreach (ArchiveMediaSourceViewModelImpl mediaSource in vm.VisibleMediaSources)
					{
						if (mediaSource!=null && mediaSource.Selected)
						{
							mediaSource.TimelineWPF_MouseWheel(sender, e);
							e.Handled = true;
							break;
						}
					}
				}
			}

		}

		/// <summary>
		/// Handles the MouseDown event of the TimeLineControlLogistics control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs" /> instance containing the event data.</param>
		private void TimeLineControl_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// Focus goes to the timeline so it gets keyboard input after a click.
			this.TimeLineControl.Focus();
		}

		#endregion Private Methods 
	}
} // namespace SolneDor.Controls
