using System.Collections.Generic;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
	/// <summary>
	/// Door set for the access-control system, made of a frame, a latch, a passback point and two
	/// readers. Each point defaults to unset until it is assigned.
	/// </summary>
	public class SiPassDoorset : HeavyweightEntity
	{
		public int DeviceId;
		public int DoorId;
		public SiPassPoint Frame;
		public List<GenericStatusBlobIdMapping<SiPassDoorStates>> GenericStatusBlobIdMappings = new List<GenericStatusBlobIdMapping<SiPassDoorStates>>();
		public SiPassPoint Latch;
		public SiPassPoint Passback;
		public SiPassPoint Reader1;
		public SiPassPoint Reader2;
		public string SiPassInternalName;

        /// <summary>
        /// Id -1 marks an entity that has not been stored yet.
        /// </summary>
        public SiPassDoorset()
		  : base(-1, "SiPassDoorset", EntityType.DisplayGroup, 10057)
		{

		}
	}

    /// <summary>
	/// Represents the point data of a door set
    /// which consists of a point name and id
    /// </summary>
    public class SiPassPoint
	{
		public int Id;
		public string Name;
        /// <summary>
        /// Creates a new instance of the <see cref="SiPassPoint" /> class.
        /// </summary>
        public SiPassPoint()
		{
			// -1 and an empty name mark a point that has not been assigned.
			Id = -1;
			Name = string.Empty;
		}
	}
}
