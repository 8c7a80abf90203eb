namespace SolneDor.ClientUI
{
    using System.Windows;
    using System.Windows.Controls;

    public partial class CountingWindowEntry : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CountingWindowEntry"/> class.
        /// </summary>
        public CountingWindowEntry()
        {
            // Loads the XAML-defined content; this control has no code-behind logic of its own.
            this.InitializeComponent();
        }
    }
}
