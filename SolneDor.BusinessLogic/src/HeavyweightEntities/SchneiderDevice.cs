using System.Xml.Serialization;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
	/// <summary> Die Konfigdata für das SchneiderDevice Entitytat </summary>
	public class SchneiderDevice : DeviceEntity
	{
		#region Public Member

	    /// <summary> Geräteanmeldung verwenden </summary>
		public bool UseAuthentication = false;

		/// <summary> Host </summary>
        public string RemoteHost = "";

        /// <summary> SC400 port </summary>
        public int RemotePort = 17001;

        /// <summary> SC400 password </summary>
        public string Password = "";
        #endregion

        #region Constructor
		/// <summary> Der Konstruktor </summary>
        public SchneiderDevice()
            : base(-1, "Schneider Intercom", (EntityType)EntityTypes.SchneiderDevice,
                56)
        {
		}
        #endregion

        #region Public Methods

        /// <summary>
        /// Zeigt, ob eine Entität ein Config-Entity affektiert.
        /// Grund dafür ist, dass sich beim Löschen einer Entität die 
        /// Konfigurationsliste des Servers ändert.
        /// </summary>
        /// <param name="entityID"> Die zu checkende Entität</param>
        /// <returns> true = affected; false = nicht affektiert</returns>
        public override bool IsAffectedBy(long entityID)
        {
            // Base-class dependencies are checked first, so any reference the base already knows
            // about counts before the device's own REID is compared.
            if (base.IsAffectedBy(entityID))
            {
                return true;
            }

            // The device is also affected when the given ID is its own REID, so removing that
            // entity changes this device's configuration.
            if (this.REID == entityID)
            {
                return true;
            }

            return false;
        }
        #endregion
	}
}
