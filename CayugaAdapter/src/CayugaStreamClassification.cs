/*
 * Carries a name and an identifier for a stream classification and returns them as its display
 * name and ID; other code sets both through the internal properties.
 */
using System.Runtime.InteropServices;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic;
using Ocularis;

namespace CayugaAdapter
{
    [ComVisibleAttribute(true)]   
    class CayugaStreamClassification : IStreamClassification
    {
        internal CayugaAdapter _adapter;
        internal string _name { get; set; }
        internal string _guid { get; set; }

        #region IDevice
        public string GetDisplayName()
        {
            return _name;
        }

        public string GetID()
        {
            return _guid;
        }
        #endregion
    }
}
