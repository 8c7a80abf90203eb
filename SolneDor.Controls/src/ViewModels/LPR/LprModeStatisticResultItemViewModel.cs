namespace SolneDor.Controls.ViewModels.LPR
{
    /// <summary>
    /// ViewModel for statistic only item shown in a data grid.
    /// </summary>
    public class LprModeStatisticResultItemViewModel
    {
		#region Properties

        /// <summary>
        /// License plate or group name.
        /// </summary>
        public string Text { get; }

        /// <summary>
        /// Amount of Text matches.
        /// </summary>
        public string Amount { get; }

		#endregion

		/// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        /// <param name="textToDisplay">Text to dispay for this item.</param>
        /// <param name="amount">Amount of text matches.</param>
        public LprModeStatisticResultItemViewModel(string textToDisplay, string amount)
        {
            // Already formatted for display: group and lane IDs have been replaced with names, and
            // country codes with abbreviations.
            Text = textToDisplay;
            Amount = amount;
        }
    }
}
