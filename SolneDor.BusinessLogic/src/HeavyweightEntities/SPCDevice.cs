using System.Xml.Serialization;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
	/// <summary> Die Entität für die BRM</summary>
	public class SPCDevice : DeviceEntity
	{
		#region Public member

		/// <summary> ID des DSCDecoding Anwendungsservices dargestellt. </summary>
		public int SourceID;

		/// <summary> Port, auf dem der Server auf der RS232-Schnittstelle kommuniziert. </summary>
		public int LocalPort = 60027;

		/// <summary> ID, die verwendet wird um zu senden. </summary>
		public int DestinationID = 777777;

		/// <summary> Container für die vorkonfigurierten Eventgruppen ein. </summary>
        public System.Collections.Generic.List<SPCEventGroup> EventGroups = new System.Collections.Generic.List<SPCEventGroup>();

		/// <summary> Die maximale Anzahl an Areas </summary>
		public const int NumberOfAreas = 64;

		/// <summary> Die maximale Anzahl an Outputs </summary>
		public const int NumberOfOutputs = 8;
		#endregion

		#region Public Constructor
		/// <summary> Der Konstruktor. Das Device wird erstellt. En</summary>
		public SPCDevice()
			: base(-1, "SPC", (EntityType) EntityTypes.SPCDevice,
                10046)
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
            // The same dependency rule as the other devices: base references are checked first,
            // then the device's own REID.
            if (base.IsAffectedBy(entityID))
            {
                return true;
            }

            // Matching the device's own REID also counts as affected.
            if (this.REID == entityID)
            {
                return true;
            }

            return false;
        }
		#endregion
	}
}
