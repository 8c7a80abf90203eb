namespace SolneDor.Controls
{
	using System.Windows.Controls;

	/// <summary>
	/// Interaction logic for PlaybackSpeedSelectorControl.xaml
	/// </summary>
	public partial class PlaybackSpeedSelectorControl : UserControl
	{
		#region Constructors (1) 

		/// <summary>
		/// Initializes a new instance of the <see cref="PlaybackSpeedSelectorControl"/> class.
		/// </summary>
		public PlaybackSpeedSelectorControl()
		{
			// Style resources go in before InitializeComponent so the XAML can resolve them while
			// it loads.
			this.Resources.AddStyleResources();
			this.InitializeComponent();
		}

		#endregion Constructors 
	}
} // namespace SolneDor.Controls
