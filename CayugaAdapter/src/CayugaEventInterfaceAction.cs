/*
 * Wraps one action entity for Ocularis and pairs it with a string ID made by the adapter. Load
 * must run before the other members, because they read the stored entity or ID. The item class
 * passes GetCayugaID's number to the entity agent to trigger the action.
 */
using System.Runtime.InteropServices;
using DortaVo;
using Ocularis;
using SolneDor.BusinessLogic;
using SolneDor.Base;

namespace CayugaAdapter
{
    #region Public Classes
    [ComVisibleAttribute(true)]
    public class CayugaEventInterfaceAction : IEventInterfaceAction, IDevice
    {
        LightweightEntity _action;
        string _id;

        internal long GetCayugaID()
        {
            return this._action.ID;
        }

        #region Load methods
        internal void Load(string id, SolneDor.BusinessLogic.LightweightEntity action)
        {
            _id = id;
            _action = action;
        }
        #endregion

        #region IeventInterfaceAction methods
        public string GetDisplayName()
        {
            return this._action.Name;
        }

        public string GetID()
        {
            return _id;
        }
        #endregion
    }
    #endregion
}
