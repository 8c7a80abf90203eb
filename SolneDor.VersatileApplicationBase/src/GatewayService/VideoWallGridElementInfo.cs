/*
 * Describes one video-wall grid cell: the base grid-element data plus an EntityNumber that stays
 * -1 unless a caller sets it.
 */
using System.Runtime.Serialization;

namespace SolneDor.GatewayService
{
	[DataContract]
	public class VideoWallGridElementInfo : GridElementInfo
    {
		[DataMember]
		public int EntityNumber = -1;
       

        public VideoWallGridElementInfo(long ID, GeneralEntityType type, float x, float y, float width, float height, string borderColor)
            : base(ID, type, x, y, width, height, borderColor)
		{ 

		}


        public VideoWallGridElementInfo()
        { 
        
        }
    }
}
