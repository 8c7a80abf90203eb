using System.Collections.Generic;
using System.Xml.Schema;
using System.Xml.Serialization;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
	/// <summary> Die Entität für das TDSI Device auf dem Client</summary>
	public class TDSIDevice : DeviceEntity
	{
        /// <summary>
        /// This logger is created under the GNDEntity type, so its messages carry that type and not
        /// TDSIDevice.
        /// </summary>
        private ILogger _log = LoggerFactory.GetLogger(typeof(GNDEntity));

		#region private constant values

		/// <summary>
		/// Der Name der Klasse
		/// </summary>
		private const string ClassName = "TDSIDevice";

		#endregion

		#region override Name property
		/// <summary>
		/// Der Name der Entität
		/// </summary>
		protected override string GetName()
		{
			// Display and log name, for example "TDSIDevice<Doors/9>".
			return "TDSIDevice<" + this.Name + "/" + ID.ToString() + ">";
		}
		#endregion

		#region Public member

        /// <summary> Wohin die Grid Events exportiert werden sollen.</summary>
        public string ExportDirectory = string.Empty;

        /// <summary> Die Seperationszeichen (Zwischen csv Elementen) darf nicht leer sein. </summary>
        public string ExportDelimiter = ",";

		/// <summary> Container für die erstellen Eventgruppen </summary>
        public List<TDSIEventGroup> EventGroups = new List<TDSIEventGroup>();

		#endregion

		#region Constructor

		/// <summary> Der Konstruktor. </summary>
		public TDSIDevice()
			: base(-1, "TDSI", (EntityType) EntityTypes.TDSIDevice,
                10028)
		{
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Zeigt, ob eine Entität ein Config-Entity affektiert. 
        /// Grund dafür ist, dass sich beim Löschen einer Entität die 
        /// Konfigurationsliste des Servers ändert. 
		/// </summary>
		/// <param name="entityID">Die Entität, die überprüft wird</param>
		/// <returns>true: die Entität betroffen; false: sie ist nicht betroffen</returns>
        public override bool IsAffectedBy(long entityID)
        {
            // The tag includes the entity's name, so each log line shows which device it came
            // from.
            string METH = "[" + GetName() + ".IsAffectedBy]";
            _log.Debug(METH, entityID.ToString());
            // Base-class references are checked before the REID.
            if (base.IsAffectedBy(entityID))
            {
                return true;
            }

             // Matching the device's own REID counts as affected.
             if (this.REID == entityID) {
                return true;
            }
			// Logged only when neither check matched.
			_log.Debug(METH, "return false");
            return false;
		}
		#endregion
	}
}
