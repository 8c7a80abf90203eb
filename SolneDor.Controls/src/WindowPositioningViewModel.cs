/*
 * Base for view models that hold a window's left, top, width, height and state as dependency
 * properties a window can bind to. Each change of one of these properties calls a matching virtual
 * Store hook, empty here, for subclasses to react to. The position comes from one of three Init
 * paths: at the mouse, centred over another window, or from stored WindowBounds. Only the last
 * path keeps its bounds object, which UpdateConfiguration later overwrites with the current
 * values.
 */
using SolneDor.Base;
using System.Windows;
using SolneDor.Base.Configuration;
using System.Windows.Forms;

namespace SolneDor.Controls
{
	public abstract class WindowPositioningViewModel : DependencyObject
	{
		public static readonly DependencyProperty WindowPositionLeftProperty =
			DependencyProperty.Register("WindowPositionLeft", typeof(double), typeof(WindowPositioningViewModel)
			, new UIPropertyMetadata(0.0, OnWindowPositionLeftChanged));

		public static readonly DependencyProperty WindowPositionTopProperty =
			DependencyProperty.Register("WindowPositionTop", typeof(double), typeof(WindowPositioningViewModel)
			, new UIPropertyMetadata(0.0, OnWindowPositionTopChanged));

		public static readonly DependencyProperty WindowWidthProperty =
			DependencyProperty.Register("WindowWidth", typeof(double), typeof(WindowPositioningViewModel)
			, new UIPropertyMetadata(0.0, OnWindowWidthChanged));

		public static readonly DependencyProperty WindowHeightProperty =
			DependencyProperty.Register("WindowHeight", typeof(double), typeof(WindowPositioningViewModel)
			, new UIPropertyMetadata(0.0, OnWindowHeightChanged));

		public static readonly DependencyProperty WindowStateProperty =
			DependencyProperty.Register("WindowState", typeof(WindowState), typeof(WindowPositioningViewModel)
			, new UIPropertyMetadata(WindowState.Normal, OnWindowStateChanged));

		public double WindowPositionLeft
		{
			get => (double)GetValue(WindowPositionLeftProperty);
			set => SetValue(WindowPositionLeftProperty, value);
		}

		public double WindowPositionTop
		{
			get => (double)GetValue(WindowPositionTopProperty);
			set => SetValue(WindowPositionTopProperty, value);
		}

		public double WindowWidth
		{
			get => (double)GetValue(WindowWidthProperty);
			set => SetValue(WindowWidthProperty, value);
		}

		public double WindowHeight
		{
			get => (double)GetValue(WindowHeightProperty);
			set => SetValue(WindowHeightProperty, value);
		}

		public WindowState WindowState
		{
			get => (WindowState)GetValue(WindowStateProperty);
			set => SetValue(WindowStateProperty, value);
		}

		public bool Initialized { get; private set; }

		/// <summary>
		/// WPF calls this only when the value actually changes, so assigning the same value again
		/// does not reach the hook; the other four callbacks work the same way.
		/// </summary>
		private static void OnWindowPositionLeftChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
		{
			((WindowPositioningViewModel)source).StoreNewWindowPositionLeft();
		}

		private static void OnWindowPositionTopChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
		{
			((WindowPositioningViewModel)source).StoreNewWindowPositionTop();
		}

		private static void OnWindowWidthChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
		{
			((WindowPositioningViewModel)source).StoreNewWindowWidth();
		}

		private static void OnWindowHeightChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
		{
			((WindowPositioningViewModel)source).StoreNewWindowHeight();
		}

		private static void OnWindowStateChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
		{
			((WindowPositioningViewModel)source).StoreNewWindowState();
		}

		protected virtual void StoreNewWindowPositionLeft()
		{
		}

		protected virtual void StoreNewWindowPositionTop()
		{
		}

		protected virtual void StoreNewWindowWidth()
		{
		}

		protected virtual void StoreNewWindowHeight()
		{
		}

		protected virtual void StoreNewWindowState()
		{
		}

		/// <summary>
		/// This member is initialized by <see cref="Init(WindowBounds)"/>. 
		/// </summary>
		private WindowBounds StoredConfigData { get; set; }

		/// <summary>
		/// Puts the window's bottom-left corner at the cursor. With the mouse at (500, 700) and a
		/// height of 300, the window goes to left 500, top 400; its size and state are left
		/// unchanged.
		/// </summary>
		public virtual void InitFromMouse(Size sizeOfWindow)
		{
			var mousePos = System.Windows.Forms.Control.MousePosition;
			this.WindowPositionLeft = mousePos.X;
			this.WindowPositionTop = mousePos.Y - sizeOfWindow.Height;
			this.Initialized = true;
		}

		/// <summary>
		/// Centres the window over the window view model at formIndex. An owner at left 100 and 800
		/// wide, with a window 400 wide, gives left 100 + (800 - 400) / 2 = 300; top is found the
		/// same way.
		/// </summary>
		public virtual void Init(int formIndex, Size sizeOfWindow)
		{
			var owner = ApplicationViewModel.ViewModel.GetWindowViewModel(formIndex);
			WindowPositionLeft = owner.Left + (owner.Width - sizeOfWindow.Width) / 2;
			WindowPositionTop = owner.Top + (owner.Height - sizeOfWindow.Height) / 2;
			this.Initialized = true;
		}

		/// <summary>
		/// Keeps conf for UpdateConfiguration and copies its Initialized flag. Left, top, height
		/// and width are applied only when that flag is true; WindowState is never read from conf.
		/// </summary>
		public virtual void Init(WindowBounds conf)
		{
			this.StoredConfigData = conf;
			this.Initialized = StoredConfigData.Initialized;
			if (this.Initialized == true)
			{
				this.WindowPositionLeft = StoredConfigData.Left;
				this.WindowPositionTop = StoredConfigData.Top;
				this.WindowHeight = StoredConfigData.Height;
				this.WindowWidth = StoredConfigData.Width;
			}
		}

		/// <summary>
		/// Does nothing unless Init(WindowBounds) ran. Otherwise it marks the bounds initialized
		/// and truncates each value to int, so a left of 120.7 is stored as 120; WindowState is not
		/// saved.
		/// </summary>
		public virtual void UpdateConfiguration()
		{
			if (this.StoredConfigData != null)
			{
				this.StoredConfigData.Initialized = true;
				this.StoredConfigData.Left = (int)this.WindowPositionLeft;
				this.StoredConfigData.Top = (int)this.WindowPositionTop;
				this.StoredConfigData.Height = (int)this.WindowHeight;
				this.StoredConfigData.Width = (int)this.WindowWidth;
			}
		}
	}
}
