using System.Linq;
using SolneDor.Base;
using SolneDor.ImageResources;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.Controls
{
    /// <summary>
    /// Viewmodel for a button instance in the ButtonListView.
    /// </summary>
    public class ButtonViewModel : AbstractEntityViewModel
    {
        /// <summary>
        /// The button that this ButtonViewModel corresponds to.
        /// </summary>
        public Button ButtonEntity
        {
            get;
            set;
        }

        private readonly IButtonHelper _buttonHelperInstance;

        /// <summary>
        /// The name of the button.
        /// </summary>
        public string Name
        {
            get
            {
                // Name and Text are the same value, so setting either updates the shown label.
                return Text;
            }
            set
            {
                Text = value;
            }
        }

        /// <summary>
        /// Standard constructor.
        /// </summary>
        /// <param name="entity">The button that this ButtonViewModel corresponds to.</param>
        /// <param name="buttonHelper">The button helper.</param>
        public ButtonViewModel(LightweightEntity entity, IButtonHelper buttonHelper)
            : base(entity)
        {
            this._buttonHelperInstance = buttonHelper;
        }

        /// <summary>
        /// Calls DoAction on the button when it is clicked.
        /// </summary>
        public void ButtonMouseClick()
        {
            // Buttons with a second action act on press and release instead of on click.
            if (!ButtonEntity.UseSecondAction)
            {
                this._buttonHelperInstance.DoButtonAction(ButtonEntity);
            }
        }

        /// <summary>
        /// Calls DoSecondAction on the button when the mouse button is pressed down on it.
        /// </summary>
        public void ButtonMouseDown()
        {
            ApplicationViewModel.ViewModel.MouseDownOnButton(ButtonEntity);
        }

        /// <summary>
        /// Calls ReleaseSecondAction on the button when the mouse button is released from it.
        /// </summary>
        public void ButtonMouseUp()
        {
            ApplicationViewModel.ViewModel.MouseUpOnButton(ButtonEntity);
        }

        /// <summary>
        /// Calls ReleaseSecondAction on the button when the button looses focus.
        /// </summary>
        public void ButtonLostFocus()
        {
            ApplicationViewModel.ViewModel.LostFocusOnButton(ButtonEntity);
        }

        /// <summary>
        /// Called from the base constructor before ButtonEntity is set, so it is skipped then and
        /// the list sets Name itself.
        /// </summary>
        protected override void UpdateProperties()
        {
            if (ButtonEntity != null)
            {
                Name = InstallationManager.FormatNameWithInstallation(ButtonEntity.InstallationID, ButtonEntity.Name);
            }
        }
    }
}
