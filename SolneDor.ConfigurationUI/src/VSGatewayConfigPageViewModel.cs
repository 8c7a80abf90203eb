using System.Windows;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
	/// ViewModel for video source gateway config page.
	/// </summary>
    public class VSGatewayConfigPageViewModel : VSConfigPageViewModel
    {

        #region Fields

        private static readonly DependencyProperty GatewayEnabledProperty = DependencyProperty.Register("GatewayEnabled", typeof(MultiConfigViewModel<bool>), typeof(VSGatewayConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));
		private static readonly DependencyProperty GatewayPortProperty = DependencyProperty.Register("GatewayPort", typeof(MultiConfigViewModel<int>), typeof(VSGatewayConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));

		/// <summary>
		/// The configuration of the video sources.
		/// </summary>
		public IMultiVideoSourceConfiguration VideoSource;

		/// <summary>
		/// Gets or sets the gateway enable.
		/// </summary>
		public MultiConfigViewModel<bool> GatewayEnabled
		{
			get { return (MultiConfigViewModel<bool>)this.GetValue(GatewayEnabledProperty); }
			set { this.SetValue(GatewayEnabledProperty, value); }
		}

        /// <summary>
        /// Gets or sets the gateway port.
        /// </summary>
        public MultiConfigViewModel<int> GatewayPort
        {
            get { return (MultiConfigViewModel<int>)this.GetValue(GatewayPortProperty); }
            set { this.SetValue(GatewayPortProperty, value); }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor for class VSGatewayConfigPageViewModel.
        /// </summary>
        public VSGatewayConfigPageViewModel()
        {
            // Setting the caption must not mark the new page modified.
            this.IgnoreModified = true;

            this.PageCaption = Resource1.ConfigurationMenuSec2Con9;

            this.IgnoreModified = false;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Called when view model should update its values.
        /// </summary>
        /// <param name="entityAgent">Entity Agent.</param>
        /// <param name="ignoreModified">Ignore modified.</param>
        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            // The flag is cleared at the end whatever ignoreModified was, so the value updates
            // below never raise Modified.
            this.IgnoreModified = true;

            base.UpdateViewModel(entityAgent, ignoreModified);

			// Init gateway enabled
            if (this.GatewayEnabled == null)
			{
				// VideoSource must be set before the first update. The wrappers are created once
				// and then reused, so existing bindings keep the same instances.
				this.GatewayEnabled = new MultiConfigViewModel<bool>(VideoSource.GatewayEnabled);
			}

            // Init gateway port
            if (this.GatewayPort == null)
            {
                this.GatewayPort = new MultiConfigViewModel<int>(VideoSource.GatewayPort);
            }

			this.GatewayEnabled.UpdateViewModel(VideoSource.GatewayEnabled);
			// Plain assignment, not +=, so repeated updates replace the handler instead of
			// stacking copies of it.
			this.GatewayEnabled.ValueChanged = this.OnMultiConfigValueChanged;
			
			this.GatewayPort.UpdateViewModel(VideoSource.GatewayPort);
			this.GatewayPort.ValueChanged = this.OnMultiConfigValueChanged;

			this.IgnoreModified = false;
		}

		/// <summary>
		/// Method for updating the video source configuration according to values in view model.
		/// </summary>
		/// <param name="entityAgent">Entity Agent.</param>
		public override void UpdateEntity(IEntityAgent entityAgent)
		{
			// This needs UpdateViewModel to have run first; otherwise both wrappers are still
			// null.
			VideoSource.GatewayEnabled = this.GatewayEnabled.GetMultiConfig();
            VideoSource.GatewayPort = this.GatewayPort.GetMultiConfig();
        }

		/// <summary>
		/// ValidData result.
		/// </summary>
		/// <returns>Validdata result.</returns>
		public override DataValidResult DataValid()
		{
            //Check the gateway enabled
            if (!this.GatewayEnabled.IsDataValid)
            {
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.VideoSource_Gateway));
            }

            //Check the gateway port
            if (!this.GatewayPort.IsDataValid)
            {
                // The field label is the gateway text followed by the port suffix.
                return new DataValidResult(false, CommonStrings.GetInputNotValidMessage(Resource1.VideoSource_Gateway + Resource1.Common_Port_Colon));
            }

            return new DataValidResult(true);
        }

        #endregion
    }
}
