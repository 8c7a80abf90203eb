namespace SolneDor.Controls
{
	using System;
	using System.Collections.Specialized;
	using System.Windows;
	using SolneDor.Base;
	using SolneDor.TextResources;

	/// <summary>
	/// ViewModel class for a list of SolneDor export status view models with one common status window.
	/// </summary>
	public class ExportStatusListViewModelLogistics : GenericListViewModel<ExportStatusViewModel>
	{
		#region Private Fields (1) 

		/// <summary>
		/// The export status window.
		/// </summary>
		private SolneDorExportStatusWindowLogistics StatusWindow;

		#endregion Private Fields 

		#region Public Properties (1) 

		/// <summary>
		/// Gets or sets number of all exports.
		/// </summary>
		/// <value>The number of all exports.</value>
		public int AllExportsCount
		{
			get { return (int)GetValue(AllExportsCountProperty); }
			set { this.SetValue(AllExportsCountProperty, value); }
		}
			/// <summary>
		/// Gets or sets number of running exports.
		/// </summary>
		/// <value>The number of running exports.</value>
		public int RunningExportsCount
		{
			get { return (int)GetValue(RunningExportsCountProperty); }
			set { this.SetValue(RunningExportsCountProperty, value); }
		}
			/// <summary>
		/// Gets or sets the export count visible.
		/// </summary>
		/// <value>The export count visible.</value>
		public Visibility ExportCountVisible
		{
			get { return (Visibility)GetValue(ExportCountVisibleProperty); }
			set { this.SetValue(ExportCountVisibleProperty, value); }
		}
			#endregion Public Properties 

		#region Constructors (1) 

		/// <summary>
		/// Initializes a new instance of the <see cref="ExportStatusListViewModelLogistics"/> class.
		/// </summary>
		public ExportStatusListViewModelLogistics()
			: base()
		{
			// Any change to Elements, including ones not made through AddElement or RemoveElement,
			// recomputes the counts.
			this.Elements.CollectionChanged += this.OnElementsCollectionChanged;
		}

		#endregion Constructors 

		#region Public Methods (5) 

		/// <summary>
		/// Adds an export status view model to the element list.
		/// </summary>
		/// <param name="viewModel">The export status view model.</param>
		public void AddElement(ExportStatusViewModel viewModel)
		{
			// Subscribe before adding so a status change right after the add is already counted.
			viewModel.StatusChanged += this.OnElementStatusChanged;
			this.Elements.Add(viewModel);
			this.UpdateCounts();

			// The list holds at least the element just added, so this always opens or restores the
			// window.
			if (this.Elements.Count >= 1)
			{
				// Adding one more export while the window is open only restores it; no second
				// window is created.
				this.ShowStatusWindow();
			}
		}

		/// <summary>
		/// Hides the export status window.
		/// </summary>
		public void HideStatusWindow()
		{
			if (this.StatusWindow != null)
			{
				// Close raises Closed, whose handler clears StatusWindow, so the field is not
				// reset here.
				this.StatusWindow.Close();
			}
		}

		/// <summary>
		/// Removes an export status view model from the element list.
		/// </summary>
		/// <param name="viewModel">The export status view model.</param>
		public void RemoveElement(ExportStatusViewModel viewModel)
		{
			// Unsubscribe first so the removed element no longer updates the counts.
			viewModel.StatusChanged -= this.OnElementStatusChanged;
			this.Elements.Remove(viewModel);
			this.UpdateCounts();

			// The window is closed only when the last export has been removed.
			if (this.Elements.Count == 0)
			{
				this.HideStatusWindow();
			}
		}

		/// <summary>
		/// Shows the export status window.
		/// </summary>
		public virtual void ShowStatusWindow()
		{
			if (this.StatusWindow == null)
			{
				// With no exports an info message is shown instead of an empty window, and nothing
				// else happens.
				if (this.Elements.Count == 0)
				{
					VmsDialogs.ShowInfo(Resource1.ArchiveNoExportsRunning, string.Empty);
					return;
				}

				// The window is built with the first element only; later elements do not rebuild
				// it.
				this.StatusWindow = new SolneDorExportStatusWindowLogistics(this.Elements[0]);
				this.StatusWindow.Closed += this.OnStatusWindowClosed;

				// Without a main window there is no owner, so CenterOwner has nothing to center
				// on.
				if (DelegateUtils.MainWindow != null)
				{
					this.StatusWindow.Owner = DelegateUtils.MainWindow;
				}

				this.StatusWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
				this.StatusWindow.Show();
			}

			// This also runs for an already open window, so a minimized one is brought back.
			if (this.StatusWindow.WindowState != WindowState.Normal)
			{
				this.StatusWindow.WindowState = WindowState.Normal;
			}
		}

		#endregion Public Methods 

		#region Private Methods (5) 

		/// <summary>
		/// Elements collection changed.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The e.</param>
		private void OnElementsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			this.UpdateCounts();
		}

		/// <summary>
		/// Handles an element status changed event.
		/// </summary>
		/// <param name="source">The status view model triggering the event.</param>
		private void OnElementStatusChanged(ExportStatusViewModel source)
		{
			this.UpdateCounts();
		}

		/// <summary>
		/// Handles an export status window closed event.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="args">The arguments.</param>
		private void OnStatusWindowClosed(object sender, EventArgs args)
		{
			// Unhook and clear the field so the next ShowStatusWindow creates a fresh window
			// rather than using a closed one.
			this.StatusWindow.Closed -= this.OnStatusWindowClosed;
			this.StatusWindow = null;
		}

		/// <summary>
		/// Updates the counts.
		/// </summary>
		private void UpdateCounts()
		{
			// Status changes may arrive on another thread; the dependency properties can only be
			// set on the dispatcher thread, so the call is re-run there synchronously.
			if (!this.Dispatcher.CheckAccess())
			{
				this.Dispatcher.Invoke(new Action(this.UpdateCounts));
			}
			else
			{
				int runningExportsCount = 0;
				// Running means not finished; for example 3 elements with 1 finished give
				// RunningExportsCount 2 and AllExportsCount 3.
				foreach (ExportStatusViewModel model in this.Elements)
				{
					if (!model.IsFinished)
					{
						runningExportsCount++;
					}
				}

				this.RunningExportsCount = runningExportsCount;

				this.AllExportsCount = this.Elements.Count;

				if (this.AllExportsCount == 0)
				{
					this.ExportCountVisible = Visibility.Collapsed;

					// Once no exports are left, the player's export command is asked to re-check
					// whether it can run.
					if (ApplicationViewModel.ViewModel != null && ApplicationViewModel.ViewModel.MainWindow.ArchivePlayerViewModel != null)
					{
						ArchivePlayerViewModelImpl archivePlayerViewModel = ApplicationViewModel.ViewModel.MainWindow.ArchivePlayerViewModel as ArchivePlayerViewModelImpl;
						if (archivePlayerViewModel != null)
						{
							archivePlayerViewModel.VideoDataExportCommand.FireCanExecuteChanged();
						}
					}
				}
				else
				{
					this.ExportCountVisible = Visibility.Visible;
				}
			}
		}

		#endregion Private Methods 

		#region Fields (3) 

		/// <summary>
		/// Dependency property for the number of all exports.
		/// </summary>
		public static readonly DependencyProperty AllExportsCountProperty = DependencyProperty.Register("AllExportsCount", typeof(int), typeof(ExportStatusListViewModelLogistics), new UIPropertyMetadata(0));
		/// <summary>
		/// Dependency property for the number of running exports.
		/// </summary>
		public static readonly DependencyProperty RunningExportsCountProperty = DependencyProperty.Register("RunningExportsCount", typeof(int), typeof(ExportStatusListViewModelLogistics), new UIPropertyMetadata(0));
		/// <summary>
		/// Dependency property for the export count visible.
		/// </summary>
		public static readonly DependencyProperty ExportCountVisibleProperty = DependencyProperty.Register("ExportCountVisible", typeof(Visibility), typeof(ExportStatusListViewModelLogistics), new UIPropertyMetadata(Visibility.Collapsed));

		#endregion Fields 
	}
} // namespace SolneDor.Controls
