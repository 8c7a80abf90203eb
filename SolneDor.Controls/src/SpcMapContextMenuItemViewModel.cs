/*
 * Context menu item for an SPC map entity. Its command calls one of two caller-assigned delegates
 * with the entity's installation ID and ID, then invokes OnItemClickedCallback. SetStateDelegate
 * takes priority and also receives StateID. ResetAllAlarmsDelegate is used only when no state
 * delegate is set. A result other than Error.OK is logged as a warning and does not stop the click
 * callback.
 */
using System;
using System.Windows;
using SolneDor.BusinessLogic;
using SolneDor.Base;

namespace SolneDor.Controls
{
    public class SpcMapContextMenuItemViewModel : MapContextMenuItemViewModel
    {

        #region Members

        private static Logger Logger = LoggerFactory.GetLogger(typeof(SpcMapContextMenuItemViewModel));
        private HeavyweightEntity SpcEntity;
        /// <summary>
        /// Holds -1 when the item is built with the two-argument constructor.
        /// </summary>
        public int StateID = -1;
        public Func<Guid, long, int, Error> SetStateDelegate;
        public Func<Guid, long, Error> ResetAllAlarmsDelegate;

        #endregion

        #region Constructor

        public SpcMapContextMenuItemViewModel(string label, HeavyweightEntity spcEntity, int stateID)
            : base(label)
        {
            SpcEntity = spcEntity;
            StateID = stateID;
            Command = new RelayCommand(param =>
            {
                this.CallDelegate();
            }
                                        );
        }

        public SpcMapContextMenuItemViewModel(string label, HeavyweightEntity spcEntity)
            : this(label, spcEntity, -1)
        {

        }
        #endregion

        #region Method

        private void CallDelegate()
        {
            // If neither delegate is set, no device call is made, but the click callback still
            // runs.
            if (SetStateDelegate != null)
            {
                if (SetStateDelegate(SpcEntity.InstallationID, SpcEntity.ID, StateID) != Error.OK)
                {
                    Logger.Warn("CallDelegate", string.Format("Failed set state of SPC device with name {0} and ID {1}.", SpcEntity.Name, SpcEntity.ID));
                }
            }
            else if (ResetAllAlarmsDelegate != null)
            {
                if (ResetAllAlarmsDelegate(SpcEntity.InstallationID, SpcEntity.ID) != Error.OK)
                {
                    Logger.Warn("CallDelegate", string.Format("Failed reset all alarms of SPC device with name {0} and ID {1}.", SpcEntity.Name, SpcEntity.ID));
                }
            }
            // Runs whether or not the delegate call succeeded.
            if (OnItemClickedCallback != null)
            {
                OnItemClickedCallback();
            }
        }
        #endregion
    }
}
