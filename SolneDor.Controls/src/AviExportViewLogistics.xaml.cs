namespace SolneDor.Controls
{
    using System.Windows;
    using System.Windows.Controls;
	using SolneDor.TextResources;

	/// <summary>
    /// Interaktionslogik für AviExportViewLogistics.xaml
	/// </summary>
    public partial class AviExportViewLogistics : Window
    {
        #region Constructors (1) 

        /// <summary>
        /// Initializes a new instance of the <see cref="AviExportViewLogistics"/> class.
        /// </summary>
        public AviExportViewLogistics()
        {
            this.Resources.AddStyleResources();
            this.InitializeComponent();
        }

        #endregion Constructors 

		#region Private Methods (1) 

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			// Setting DialogResult closes a window opened with ShowDialog, and ShowDialog returns
			// true.
			this.DialogResult = true;
		}

		#endregion Private Methods 
	}
} // namespace SolneDor.Controls
