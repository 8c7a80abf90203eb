/*
 * A context-menu entry that acts on an SPC entity through delegates assigned after construction. A
 * click calls SetStateDelegate, if set, with the entity's installation, ID and StateID; otherwise
 * it tries ResetAllAlarmsDelegate. A result other than OK is logged as a warning, and with neither
 * delegate set the click does nothing.
 */
using System;

using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls.Helpers;


namespace SolneDor.Controls.ViewModels.Map
{
    public class SpcMapContextMenuItemViewModel : MapContextMenuItemViewModel
    {
        private HeavyweightEntity _spcEntity = null;

        /// <summary>
        /// This is -1 when the entry is built with the two-argument constructor.
        /// </summary>
        public readonly int StateID;

        public Func<Guid, long, int, Error> SetStateDelegate;
        public Func<Guid, long, Error> ResetAllAlarmsDelegate;

        private static ILogger logger = LoggerFactory.GetLogger(typeof(SpcMapContextMenuItemViewModel));


        public SpcMapContextMenuItemViewModel(string label, HeavyweightEntity spcEntity, int stateID) : base(label)
        {
            _spcEntity = spcEntity;
            StateID = stateID;
            Command = new RelayCommand(param => { this.CallDelegate(); });
        }

        public SpcMapContextMenuItemViewModel(string label, HeavyweightEntity spcEntity) : this(label, spcEntity, -1)
        {
        }

        private void CallDelegate()
        {
            // SetStateDelegate takes precedence, so ResetAllAlarmsDelegate is never called when
            // both are set.
            if (null != SetStateDelegate)
            {
                if (Error.OK != SetStateDelegate(_spcEntity.InstallationID, _spcEntity.ID, StateID))
                {
                    logger.Warn("CallDelegate", String.Format("Failed set state of SPC device with name {0} and ID {1}.", _spcEntity.Name, _spcEntity.ID));
                    return;
                }
            }
            else if (null != ResetAllAlarmsDelegate)
            {
                if (Error.OK != ResetAllAlarmsDelegate(_spcEntity.InstallationID, _spcEntity.ID))
                {
                    logger.Warn("CallDelegate", String.Format("Failed reset all alarms of SPC device with name {0} and ID {1}.", _spcEntity.Name, _spcEntity.ID));
                    return;
                }
            }
        }
    }
}
