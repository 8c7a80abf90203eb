using SolneDor.Base;

namespace SolneDor.BusinessLogic
{
	/// <summary>
	/// Provides unified access to installation agents.
	/// Generic installation agents may be available to multiple threads concurrently.
	/// </summary>
	internal class InstallationAgentCollection
	{
		/// <summary>
		/// These properties can be read from several threads at once. They are plain
		/// auto-properties with no locking.
		/// </summary>
		public IEntityAgent EntityAgent { get; set; }
		public IEntityCameraAccessAgent<SharingEntity> EntitySharingAgent { get; set; }
		public IEntityCameraAccessAgent<RestrictedEntity> EntityRestrictingAgent { get; set; }
		public IPersonalLayersAgent PersonalLayerAgent { get; set; }
		public IExportPreparationAgent ExportPreparationAgent { get; set; }
		public IEventAgent EventAgent { get; set; }
		public IAuthorizationAgent AuthorizationAgent { get; set; }
		public AlarmAgent AlarmAgent { get; set; }
		public LicenseAgent LicenseAgent { get; set; }
		public RecognitionAgent RecognitionAgent { get; set; }
	}
}
