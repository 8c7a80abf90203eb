/*
 * Code-behind for a borderless export window that handles its own dragging, edge resizing and
 * cursor feedback, and hands user input to a SolneDorExportViewModel taken from the DataContext.
 * Resizing depends on the window handle captured in SourceInitialized, so ResizeWindow only works
 * after the window has a native source. Exporting validates the model, saves its configuration and
 * then starts server and/or client export on a clone, so the shown model stays editable. Both
 * close paths save the configuration before the window goes away.
 */
namespace SolneDor.ClientUI
{
	/// <summary>
	/// Interaction logic for SolneDorExportMultiView.xaml
	/// </summary>
	public partial class SolneDorExportMultiView : System.Windows.Window
	{
		// ---- Public member(s) ---------------------------

		#region public member(s)

		/// <summary>
		/// Custom class constructor.
		/// </summary>
		public SolneDorExportMultiView()
		{
			this.InitializeComponent();

			// Insert code required on object creation below this point.
			this.SourceInitialized += this.InitializeWindowSource;
			SolneDor.Controls.ColorUpdater.RegisterUpdate(this);
		}

		#endregion public member(s)

		// ---- Private member(s) ---------------------------

		#region private member(s)

		private const int WMSYSCOMMAND = 274;

		private System.Windows.Interop.HwndSource _hwndSource;

		/// <summary>
		/// Used to post a system command to this window's own handle, which lets Windows run its
		/// native sizing loop for a borderless window.
		/// </summary>
		[System.Runtime.InteropServices.DllImport( "user32.dll", EntryPoint = "SendMessage", CharSet = System.Runtime.InteropServices.CharSet.Auto )]
		private static extern System.IntPtr SendMessage( System.IntPtr hWnd, uint msg, System.IntPtr wParam, System.IntPtr lParam );

		/// <summary>
		/// Yields null when the DataContext is unset or of another type.
		/// </summary>
		private SolneDor.Controls.SolneDorExportViewModel ExportModel { get { return this.DataContext as SolneDor.Controls.SolneDorExportViewModel; } }

		#endregion private member(s)

		// ---- Event Handler ---------------------------

		#region event handler

		private void Close_button_Click( object sender, System.Windows.RoutedEventArgs e )
		{
			// Configuration is saved before closing so edits made in the window are kept even
			// without exporting.
			this.ExportModel.UpdateConfiguration();
			this.Close();
		}

		private void Drag( object sender, System.Windows.Input.MouseButtonEventArgs e )
		{
			// DragMove needs the left button held, so the check keeps it from being called on
			// other buttons.
			if ( System.Windows.Input.Mouse.LeftButton == System.Windows.Input.MouseButtonState.Pressed )
			{
				this.Cursor = System.Windows.Input.Cursors.SizeAll;
				this.DragMove();
			}
		}

		private void ResetCursor( object sender, System.Windows.Input.MouseEventArgs e )
		{
			// Restores the arrow only after the button is released, so the SizeAll cursor set in
			// Drag stays during a move.
			if ( System.Windows.Input.Mouse.LeftButton != System.Windows.Input.MouseButtonState.Pressed )
			{
				this.Cursor = System.Windows.Input.Cursors.Arrow;
			}
		}

		private void InitializeWindowSource( object sender, System.EventArgs e )
		{
			this._hwndSource = System.Windows.PresentationSource.FromVisual( (System.Windows.Media.Visual)sender ) as System.Windows.Interop.HwndSource;
		}

		private void ResizeWindow( SolneDor.Controls.ResizeDirection direction )
		{
			// Adds the direction's integer value to 0xF000, the system sizing command, and Windows
			// takes the edge to size from that value.
			SendMessage( this._hwndSource.Handle, WMSYSCOMMAND, (System.IntPtr)( 0xF000 + (int)direction ), System.IntPtr.Zero );
		}

		private void Resize( object sender, System.Windows.Input.MouseButtonEventArgs e )
		{
			// Each edge and corner is a Rectangle whose Name picks the direction; names not listed
			// below, and any other sender, do nothing.
			var sourceRectangle = sender as System.Windows.Shapes.Rectangle;

			if ( sourceRectangle == null )
				return;

			var name = sourceRectangle.Name;

			switch ( name )
			{
				case "top":
				{
					this.Cursor = System.Windows.Input.Cursors.SizeNS;
					this.ResizeWindow( SolneDor.Controls.ResizeDirection.Top );
					break;
				}
				case "bottom":
				{
					this.Cursor = System.Windows.Input.Cursors.SizeNS;
					this.ResizeWindow( SolneDor.Controls.ResizeDirection.Bottom );
					break;
				}
				case "left":
				{
					this.Cursor = System.Windows.Input.Cursors.SizeWE;
					this.ResizeWindow( SolneDor.Controls.ResizeDirection.Left );
					break;
				}
				case "right":
				{
					this.Cursor = System.Windows.Input.Cursors.SizeWE;
					this.ResizeWindow( SolneDor.Controls.ResizeDirection.Right );
					break;
				}
				case "topLeft":
				{
					this.Cursor = System.Windows.Input.Cursors.SizeNWSE;
					this.ResizeWindow( SolneDor.Controls.ResizeDirection.TopLeft );
					break;
				}
				case "topRight":
				{
					this.Cursor = System.Windows.Input.Cursors.SizeNESW;
					this.ResizeWindow( SolneDor.Controls.ResizeDirection.TopRight );
					break;
				}
				case "bottomLeft":
				{
					this.Cursor = System.Windows.Input.Cursors.SizeNESW;
					this.ResizeWindow( SolneDor.Controls.ResizeDirection.BottomLeft );
					break;
				}
				case "bottomRight":
				{
					this.Cursor = System.Windows.Input.Cursors.SizeNWSE;
					this.ResizeWindow( SolneDor.Controls.ResizeDirection.BottomRight );
					break;
				}
			}
		}

		/// <summary>
		/// Gives hover feedback only; "middleBar" gets a cursor here but has no case in Resize, so
		/// pressing it starts no window resize.
		/// </summary>
		private void DisplayResizeCursor( object sender, System.Windows.Input.MouseEventArgs e )
		{
			var sourceRectangle = sender as System.Windows.Shapes.Rectangle;

			if ( sourceRectangle == null )
				return;

			var name = sourceRectangle.Name;

			switch ( name )
			{
				case "top":
				{
					this.Cursor = System.Windows.Input.Cursors.SizeNS;
					break;
				}
				case "bottom":
				{
					this.Cursor = System.Windows.Input.Cursors.SizeNS;
					break;
				}
				case "left":
				{
					this.Cursor = System.Windows.Input.Cursors.SizeWE;
					break;
				}
				case "right":
				{
					this.Cursor = System.Windows.Input.Cursors.SizeWE;
					break;
				}
				case "topLeft":
				case "bottomRight":
				{
					this.Cursor = System.Windows.Input.Cursors.SizeNWSE;
					break;
				}
				case "topRight":
				case "bottomLeft":
				{
					this.Cursor = System.Windows.Input.Cursors.SizeNESW;
					break;
				}
				case "middleBar":
				{
					this.Cursor = System.Windows.Input.Cursors.SizeWE;
					break;
				}
			}
		}

		private void ExportPathSelect_Click( object sender, System.Windows.RoutedEventArgs e )
		{
			var dialog = new System.Windows.Forms.FolderBrowserDialog( );

			// The path is set only on OK; cancelling keeps the previous export path.
			if ( dialog.ShowDialog( ) == System.Windows.Forms.DialogResult.OK )
			{
				this.ExportModel.ExportPath = dialog.SelectedPath;
			}
		}

		private void FolderSize_SelectionChanged( object sender, System.Windows.Controls.SelectionChangedEventArgs e )
		{
			// SelectionChanged can fire before a DataContext is assigned, when ExportModel is
			// still null.
			if ( this.ExportModel == null )
			{
				return;
			}

			// this value is in Megabytes
			switch ( this.FolderSize.SelectedValue.ToString() )
			{
				case "U":
				{
					// Integer division, so 700 / 7 sets 100 megabytes; values not listed leave
					// MaximumSize unchanged.
					this.ExportModel.MaximumSize = 700 / 7;

					break;
				}
				case "CD":
				{
					this.ExportModel.MaximumSize = 700;

					break;
				}
				case "DVD":
				{
					this.ExportModel.MaximumSize = 4812;

					break;
				}
				case "DVD2":
				{
					this.ExportModel.MaximumSize = 8704;

					break;
				}
				case "BD":
				{
					this.ExportModel.MaximumSize = 25600;

					break;
				}
				case "BD2":
				{
					this.ExportModel.MaximumSize = 51200;

					break;
				}
			}
		}

		private void Export_Click( object sender, System.Windows.RoutedEventArgs e )
		{
			// The password boxes hand their text to the model, which checks and exports it.
			this.ExportModel.Password = this.Password.Password;
			this.ExportModel.PasswordRepeat = this.PasswordRepeat.Password;

			// On failed validation nothing is saved and no export starts.
			if ( this.ExportModel.Validate( ) == false )
			{
				return;
			}

			this.ExportModel.UpdateConfiguration();

			// clone model and start export with it, so fields still can be updated
			var copyOfModel = this.ExportModel.Clone() as SolneDor.Controls.SolneDorExportViewModel;

			if ( this.ExportServer.IsChecked.GetValueOrDefault( false ) )
			{
				copyOfModel.StartExportServer();
			}
			if ( this.ExportClient.IsChecked.GetValueOrDefault( false ) )
			{
				copyOfModel.StartExportClient();
			}
		}

		private void CloseWindow_Click( object sender, System.Windows.RoutedEventArgs e )
		{
			this.ExportModel.UpdateConfiguration();
			// Setting DialogResult closes a window opened with ShowDialog and reports true to the
			// caller.
			this.DialogResult = true;
		}

		private void SearchTextKeyDown( object sender, System.Windows.Input.KeyEventArgs e )
		{
			if ( e.Key == System.Windows.Input.Key.Return )
			{
				if ( this.ExportModel.CameraListModel != null )
				{
					// The null-conditional skips the search when no search model exists; only
					// Return triggers it.
					this.ExportModel.CameraListModel.SearchViewModel?.SearchCommand.Execute( null );
				}
			}
		}

		private void Selector_OnSelectionChanged( object sender, System.Windows.Controls.SelectionChangedEventArgs e )
		{
			var listView = sender as System.Windows.Controls.Primitives.Selector;
			// Other Selector types are ignored; for a ListView the newly selected item is scrolled
			// into view.
			if ( listView is System.Windows.Controls.ListView )
			{
				( listView as System.Windows.Controls.ListView ).ScrollIntoView( listView.SelectedItem );
			}
		}

		#endregion event handler
	}
}
