using Ocularis;

namespace Veldezo
{
    /// <summary>
    /// Exposes a stream category as a device whose display name and ID come from the values the
    /// adapter sets.
    /// </summary>
    class NetEVSStreamClassification:IStreamClassification, IDevice
    {
        //Adapter for the server where the device belongs
        internal NetEVSAdapter _adapter = null;

        //unique name of the device
        internal string _name { get; set; }

        //unique id of the device
        internal string _guid { get; set; }

        public string GetDisplayName()
        {
            return _name;
        }

        public string GetID()
        {
            return _guid;
        }
    }
}
