/*
 * Wraps a joystick button configuration as a DependencyObject whose four string properties give
 * the number, category, action and extra text of one data grid row. The constructor stores the
 * configuration and sets only the number and a no-action category.
 * UpdateJoystickButtonConfiguration replaces the configuration and derives all four texts by
 * switching on the action's category and type. Number reads and writes straight through to the
 * wrapped configuration, so the object stays tied to the one it was given. Virtual buttons show
 * their number as stored, and physical buttons show it one-based.
 */
namespace SolneDor.Controls
{
    using System;
    using SolneDor.Base;
    using SolneDor.BusinessLogic;
    using SolneDor.TextResources;
    using System.Windows;

    /// <summary>
    /// declares the button config to use in the <see cref="System.Windows.Controls.DataGrid"/>
    /// </summary>
    /// <seealso cref="System.Windows.DependencyObject" />
    public class ButtonConfig : DependencyObject
    {
        /// <summary>
        /// Using a DependencyProperty as the backing store for NumberToDisplay.  This enables animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty NumberToDisplayProperty =
            DependencyProperty.Register("NumberToDisplay", typeof(string), typeof(ButtonConfig));

        /// <summary>
        /// Using a DependencyProperty as the backing store for Category.  This enables animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty CategoryProperty =
            DependencyProperty.Register("Category", typeof(string), typeof(ButtonConfig));

        /// <summary>
        /// Using a DependencyProperty as the backing store for Action.  This enables animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty ActionProperty =
            DependencyProperty.Register("Action", typeof(string), typeof(ButtonConfig));

        /// <summary>
        /// Using a DependencyProperty as the backing store for Additional.  This enables animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty AdditionalProperty =
            DependencyProperty.Register("Additional", typeof(string), typeof(ButtonConfig));

        /// <summary>
        /// The configuration
        /// </summary>
        private JoystickButtonConfiguration _cfg;

        /// <summary>
        /// The virtual
        /// </summary>
        private bool _virtual;

        /// <summary>
        /// Initializes a new instance of the <see cref="ButtonConfig"/> class.
        /// </summary>
        /// <param name="cfg">The configuration.</param>
        /// <param name="virtualButton">if set to <c>true</c> [virtual button].</param>
        internal ButtonConfig(JoystickButtonConfiguration cfg, bool virtualButton)
        {
            // The configuration must be set first and must not be null, because computing
            // NumberToDisplay reads Number from it.
            this._cfg = cfg;
            _virtual = virtualButton;

            // For example, physical button 0 shows "1", while virtual button 0 shows "0".
            NumberToDisplay = _virtual ? string.Format($"{Number}") : string.Format($"{Number + 1}");
            // Action and Additional keep their default value of null until
            // UpdateJoystickButtonConfiguration fills them in.
            this.Category = Resource1.JoystickActionCategoryNoAction;
        }

        /// <summary>
        /// Updates the joystick button configuration.
        /// </summary>
        /// <param name="cfg">The CFG.</param>
        public void UpdateJoystickButtonConfiguration(JoystickButtonConfiguration cfg)
        {
            // The new configuration is stored before any text is derived, so the number and all
            // texts below come from it and not from the old one.
            this._cfg = cfg;

            NumberToDisplay = _virtual ? string.Format($"{Number}") : string.Format($"{Number + 1}");
            this.Category = JoystickButtonAction.GetCategoryName(_cfg.ButtonAction.Category);
            string actionDisplay;
            // This switch yields the Action column: empty for no action, an entity name for the
            // entity-based categories, and the action type's name for every other category.
            switch (_cfg.ButtonAction.Category)
            {
                case JoystickButtonActionCategory.NoAction: actionDisplay = string.Empty; break;
                case JoystickButtonActionCategory.CameraAction:
                case JoystickButtonActionCategory.PtzAction:
                case JoystickButtonActionCategory.BackgroundAction:
                case JoystickButtonActionCategory.EventAction:
                    {
                        // The four categories above are expected to carry a ShowEntityAction. Any
                        // other action type here throws an InvalidCastException.
                        var idToken = ((ShowEntityAction)_cfg.ButtonAction).EntityID;
                        // The entity is always looked up in the first installation only, so the
                        // code needs at least one installation ID to be present.
                        var ent = InstallationManager.GetInstance().GetInstallation(InstallationManager.GetInstance().GetInstallationIDs()[0]).EntityAgent.GetLightweightEntity(idToken);
                        // An entity that cannot be found shows as "not available", while an
                        // unknown SolneDor entity below shows as empty text.
                        actionDisplay = ent != null ? ent.Name : Resource1.ClientConfigNotAvailable;
                        break;
                    }
                case JoystickButtonActionCategory.SolneDorAction:
                    {
                        // The SolneDor category is expected to carry a SolneDorButtonAction, and
                        // it uses the same first-installation lookup.
                        var idToken = ((SolneDorButtonAction)_cfg.ButtonAction).EntityID;
                        var ent = InstallationManager.GetInstance().GetInstallation(InstallationManager.GetInstance().GetInstallationIDs()[0]).EntityAgent.GetLightweightEntity(idToken);
                        actionDisplay = ent != null ? ent.Name : string.Empty;
                    }
                    break;
                default:
                    // For example, a preset or grid object action shows the name of its action
                    // type here, and its index goes into Additional below.
                    actionDisplay = JoystickButtonAction.GetTypeName(_cfg.ButtonAction.Type);
                    break;
            }

            Action = actionDisplay;

            // The text is reset so that any category or type not handled below leaves Additional
            // empty.
            actionDisplay = string.Empty;
            switch (_cfg.ButtonAction.Category)
            {
                case JoystickButtonActionCategory.CameraAction:
                case JoystickButtonActionCategory.PtzAction:
                case JoystickButtonActionCategory.BackgroundAction:
                case JoystickButtonActionCategory.EventAction:
                    {
                        var formIndex = ((ShowEntityAction)_cfg.ButtonAction).FormIndex;
                        var showInFlyout = false;
                        // Only camera actions can open in a flyout. PTZ, background and event
                        // actions are always placed in a window chosen by form index.
                        if (_cfg.ButtonAction.Category == JoystickButtonActionCategory.CameraAction)
                        {
                            showInFlyout = ((ShowCameraAction)_cfg.ButtonAction).ShowInFlyout;
                        }

                        // The flyout setting takes precedence, and the form index is then not
                        // shown at all.
                        if (showInFlyout)
                        {
                            actionDisplay = Resource1.ClientConfigFlyout;
                        }
                        else
                        {
                            // Form index 0 is the main window. Any other index is shown as stored,
                            // so index 2 becomes the window text followed by " 2".
                            if (formIndex == 0)
                            {
                                actionDisplay = Resource1.ClientConfigMainWindow;
                            }
                            else
                            {
                                actionDisplay = string.Format(Resource1.ClientConfigWindow + " {0}", formIndex);
                            }
                        }

                        break;
                    }

                default:
                    if (_cfg.ButtonAction.Type == JoystickButtonActionType.PreSetSelect)
                    {
                        var channel = ((PreSetAction)_cfg.ButtonAction).PresetIndex;
                        // The preset index is appended directly, without a space and without an
                        // offset, so index 3 becomes the preset text followed by "3".
                        actionDisplay = Resource1.ClientConfigPreset + channel;
                    }
                    else if (_cfg.ButtonAction.Type == JoystickButtonActionType.GridObjectSelectIndex)
                    {
                        var channel = ((GridObjectSelectAction)_cfg.ButtonAction).GridObjectIndex;
                        // Grid object indexes are zero-based and are shown one-based, so index 0
                        // appears as the grid object text followed by " 1".
                        actionDisplay = string.Format(Resource1.ClientConfigGridObject + " {0}", channel + 1);
                    }
                    else if (_cfg.ButtonAction.Type == JoystickButtonActionType.GridObjectSelectFormIndex)
                    {
                        var formIndex = ((GridObjectSelectFormAction)_cfg.ButtonAction).FormIndex;
                        if (formIndex == 0)
                        {
                            // When string.Format is given no arguments, it returns the resource
                            // text as it is, provided the text contains no braces.
                            actionDisplay = string.Format(Resource1.ClientConfigMainWindow);
                        }
                        else
                        {
                            actionDisplay = string.Format(Resource1.ClientConfigWindow + " {0}", formIndex);
                        }
                    }
                    break;
            }

            Additional = actionDisplay;

            actionDisplay = string.Empty;
            switch (_cfg.ButtonAction.Category)
            {
                case JoystickButtonActionCategory.CameraAction:
                case JoystickButtonActionCategory.PtzAction:
                case JoystickButtonActionCategory.BackgroundAction:
                case JoystickButtonActionCategory.EventAction:
                    {
                        var formIndex = ((ShowEntityAction)_cfg.ButtonAction).FormIndex;
                        var showInFlyout = false;
                        if (_cfg.ButtonAction.Category == JoystickButtonActionCategory.CameraAction)
                        {
                            showInFlyout = ((ShowCameraAction)_cfg.ButtonAction).ShowInFlyout;
                        }

                        if (showInFlyout)
                        {
                            actionDisplay = Resource1.ClientConfigFlyout;
                        }
                        else
                        {
                            if (formIndex == 0)
                            {
                                actionDisplay = Resource1.ClientConfigMainWindow;
                            }
                            else
                            {
                                actionDisplay = string.Format(Resource1.ClientConfigWindow + " {0}", formIndex);
                            }
                        }

                        break;
                    }

                default:
                    if (_cfg.ButtonAction.Type == JoystickButtonActionType.PreSetSelect)
                    {
                        var channel = ((PreSetAction)_cfg.ButtonAction).PresetIndex;
                        actionDisplay = Resource1.ClientConfigPreset + channel;
                    }
                    else if (_cfg.ButtonAction.Type == JoystickButtonActionType.GridObjectSelectIndex)
                    {
                        var channel = ((GridObjectSelectAction)_cfg.ButtonAction).GridObjectIndex;
                        actionDisplay = string.Format(Resource1.ClientConfigGridObject + " {0}", channel + 1);
                    }
                    else if (_cfg.ButtonAction.Type == JoystickButtonActionType.GridObjectSelectFormIndex)
                    {
                        var formIndex = ((GridObjectSelectFormAction)_cfg.ButtonAction).FormIndex;
                        if (formIndex == 0)
                        {
                            actionDisplay = string.Format(Resource1.ClientConfigMainWindow);
                        }
                        else
                        {
                            actionDisplay = string.Format(Resource1.ClientConfigWindow + " {0}", formIndex);
                        }
                    }
                    break;
            }

            Additional = actionDisplay;
        }

        /// <summary>
        /// Gets or sets the number.
        /// </summary>
        /// <value>
        /// The number.
        /// </value>
        public int Number { 
            // Reads from the wrapped configuration on each access, so this value can change
            // whenever that object changes.
            get { return _cfg.ButtonNumber; }
            // Writing here changes the wrapped configuration but does not refresh NumberToDisplay.
            // Call UpdateJoystickButtonConfiguration to derive that text again.
            set { _cfg.ButtonNumber = value; }
        }

        /// <summary>
        /// Gets or sets the number to display.
        /// </summary>
        /// <value>
        /// The number to display.
        /// </value>
        public string NumberToDisplay
        {
            // The texts are kept in dependency properties so that grid bindings update when
            // UpdateJoystickButtonConfiguration assigns new values.
            get { return (string)GetValue(NumberToDisplayProperty); }
            set { SetValue(NumberToDisplayProperty, value); }
        }

        /// <summary>
        /// Gets or sets the category.
        /// </summary>
        /// <value>
        /// The category.
        /// </value>
        public string Category { 
            get { return (string)GetValue(CategoryProperty);}
            set { SetValue(CategoryProperty, value); } 
        }

        /// <summary>
        /// Gets or sets the action.
        /// </summary>
        /// <value>
        /// The action.
        /// </value>
        public string Action { 
            get { return (string)GetValue(ActionProperty);}
            set { SetValue(ActionProperty, value); } 
        }

        /// <summary>
        /// Gets or sets the additional.
        /// </summary>
        /// <value>
        /// The additional.
        /// </value>
        public string Additional { 
            get { return (string)GetValue(AdditionalProperty);}
            set { SetValue(AdditionalProperty, value); } 
        }
    }
}
