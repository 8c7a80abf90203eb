/*
 * Exposes one button entity to the client as an output alert that the user fires by hand. Load
 * must be called before anything else, because the name, the ID and Trigger all read the fields it
 * sets.
 */
using System.Runtime.InteropServices;
using Ocularis;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace CayugaAdapter
{
    [ComVisibleAttribute(true)]   
    class CayugaTrigger : ITrigger, IOutputAlert
    {
        internal LightweightEntity _entity = null;
        internal CayugaAdapter _adapter = null;
        internal Button _hwEntity = null;

        /// <summary>
        /// Without a prior Load, GetDisplayName and GetID read a null field and throw, since
        /// neither checks for it.
        /// </summary>
        public void Load(LightweightEntity en, CayugaAdapter parent, Button hwEntity)
        {
            _hwEntity = hwEntity;
            _entity = en;
            _adapter = parent;
        }

        /// <summary>
        /// A trigger fired before Load, or while the adapter has no helper, is dropped without
        /// error. Otherwise the stored button is handed to the adapter's helper to run.
        /// </summary>
        public void Trigger()
        {
            if (_adapter != null && _adapter.TriggerButtonHelper != null)
            {
                _adapter.TriggerButtonHelper.DoButtonAction(_hwEntity);
            }
        }

        #region IDevice
        public string GetDisplayName()
        {
            return _entity.LocalizedName;
        }

        /// <summary>
        /// The adapter builds the ID from the entity ID, so the same button always gives the same
        /// string.
        /// </summary>
        public string GetID()
        {
            return _adapter.CreateTriggerID(_entity.ID);
        }
        #endregion



        #region IOutputAlert
        public bool IsOutput
        {
            get { return true; }
        }
        #endregion

        #region IAlert
        public AlertCategory GetAlertCategory()
        {
            return AlertCategory.OutputAlert;
        }

        public bool HasHistory()
        {
            return false;
        }

        public bool IsManual()
        {
            return true;
        }

        public bool IsRealtime()
        {
            return false;
        }

        public event AlertReceived OnAlertReceived;
        #endregion

        #region IBrowsable
        public string GetTimelineUrl()
        {
            return "";
        }
        #endregion
    }
}
