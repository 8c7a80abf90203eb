/*
 * Defines context menu entries for map objects. An abstract base carries a bindable Label, a
 * Command and an optional click callback. A derived entry wraps an entity whose action it
 * triggers. Clicking that entry runs the action on a background task through the entity's
 * installation, then calls the callback at once without waiting for the action to finish.
 */
namespace SolneDor.Controls
{
    #region Using Directive

    using SolneDor.Base;
    using SolneDor.BusinessLogic;
    using System;
    using System.Windows;
    using System.Windows.Input;
    #endregion

    #region Nested Class : MapContextMenuItemViewModel

    /// <summary>
    /// Abstract class for MapContextMenuItems.
    /// </summary>
    public abstract class MapContextMenuItemViewModel : DependencyObject
    {
        #region MapContextMenuItemViewModel : Properties, Attributes ...

        /// <summary>
        /// Assigned by derived classes; the base class leaves it null.
        /// </summary>
        public ICommand Command
        {
            get;
            set;
        }

        public static readonly DependencyProperty LabelProperty =
            DependencyProperty.Register("Label", typeof(string), typeof(MapContextMenuItemViewModel), new UIPropertyMetadata(""));
        public string Label
        {
            get
            {
                return (string)GetValue(LabelProperty);
            }
            set
            {
                SetValue(LabelProperty, value);
            }
        }

        /// <summary>
        /// Assigned from outside; derived items call it through FireOnItemClickedCallback after
        /// handling a click, and nothing runs while it is null.
        /// </summary>
        public Action OnItemClickedCallback
        {
            get;
            set;
        }
        #endregion
        #region MapContextMenuItemViewModel : Konstruktoren

        /// <summary> Konstruktor </summary>
        /// <param name="label"> Der im Context Menu anzuzeigende Name der Action </param>
        public MapContextMenuItemViewModel(string label)
        {
            Label = label;
        }
        #endregion

        #region MapContextMenuItemViewModel : Protected Methoden

        protected void FireOnItemClickedCallback()
        {
            if (OnItemClickedCallback != null)
            {
                OnItemClickedCallback();
            }
        }
        #endregion
        }
    #endregion
    #region Nested Class : SiPassDoorsetMapContextMenuItemViewModel

    /// <summary> MapContextMenuItem für ConfiguationActions </summary>
    public class SiPassDoorsetMapContextMenuItemViewModel : MapContextMenuItemViewModel
    {
        #region SiPassDoorsetMapContextMenuItemViewModel : Properties, Attributes ...

        /// <summary>
        /// Entity whose ID and InstallationID identify the action to trigger; may be null.
        /// </summary>
        LightweightEntity ActionEntity;
        #endregion
        #region SiPassDoorsetMapContextMenuItemViewModel : Konstruktoren

        /// <summary> Konstruktor </summary>
        /// <param name="label"> Der im Context Menu anzuzeigende Name der Action </param>
        /// <param name="action"> Die ausführende Configuraution Action </param>
        public SiPassDoorsetMapContextMenuItemViewModel(string label, LightweightEntity action)
            : base(label)
        {
            this.ActionEntity = action;
            // The command ignores its parameter.
            this.Command = new RelayCommand(param => this.DoAction());
        }
        #endregion
        #region SiPassDoorsetMapContextMenuItemViewModel : Methoden

        /// <summary> Methode zum Triggern der Configuraution Action </summary>
        private void DoAction()
        {
            // With no entity nothing is triggered, but the callback below still runs.
            if (ActionEntity != null)
            {
                // Looks up the installation and triggers the action on a task, off the thread that
                // ran the command.
                System.Threading.Tasks.Task task = new System.Threading.Tasks.Task (() =>
                {
                    InstallationManager.GetInstance().GetInstallation(ActionEntity.InstallationID).EntityAgent.TriggerAction(ActionEntity.ID);
                });

                task.Start();
            }
            // Runs right after the task is started, so it does not wait for TriggerAction to
            // finish.
            this.FireOnItemClickedCallback();
        }
        #endregion
    }
    #endregion
    }
