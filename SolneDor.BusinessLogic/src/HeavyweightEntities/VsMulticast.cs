/*
 * Multicast streaming settings: enable flag, address, port and TTL. CreateCopy makes a
 * field-by-field copy. NeedsRestart compares the current settings with new ones to decide whether
 * streaming must be restarted.
 */
using System;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// Description of VsMulticast.
    /// </summary>
    [Serializable]
    public class VsMulticast
    {

        #region Members
        public bool Enabled;
        public string Address = "";
        public int Port = 1;
        public int TTL = 1;
        #endregion

        #region Construktors and Destructors
        public VsMulticast()
        {
        }
        #endregion

        #region Public Methods
        public VsMulticast CreateCopy()
        {
            var retVal = new VsMulticast();

            retVal.Enabled = Enabled;
            retVal.Address = Address;
            retVal.Port = Port;
            retVal.TTL = TTL;


            return retVal;
        }


        /// <summary>
        /// If both settings are disabled, differences in address, port or TTL are ignored and false
        /// is returned. Otherwise any change of enable flag, address, port or TTL returns true.
        /// Example: turning a disabled setting on at an unchanged address returns true. newSetting
        /// is dereferenced without a null check.
        /// </summary>
        public bool NeedsRestart(VsMulticast newSetting)
        {
            if (!Enabled && !newSetting.Enabled)
            {
                return false;
            }

            if (Enabled != newSetting.Enabled)
            {
                return true;
            }

            if (Address != newSetting.Address)
            {
                return true;
            }

            if (Port != newSetting.Port)
            {
                return true;
            }

            if (TTL != newSetting.TTL)
            {
                return true;
            }

            return false;
        }
        #endregion

        /// <summary>
        /// The TTL is never part of the text, and a disabled setting shows neither address nor
        /// port.
        /// </summary>
        public override string ToString()
        {
            if (Enabled)
            {
                return $"{GetType().Name} enabled at {Address}:{Port}";
            }

            return $"{GetType().Name} not enabled";
        }
    }
}
