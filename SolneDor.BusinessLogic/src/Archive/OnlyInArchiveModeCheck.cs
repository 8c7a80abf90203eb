/*
 * Decides whether a lightweight entity belongs to the archive-only group of entity types. One
 * method accepts four types, each with its subtypes. The video source methods accept two types:
 * one follows subtypes and the other needs an exact match.
 */
using SolneDor.Base;

namespace SolneDor.BusinessLogic.Archive
{
	public class OnlyInArchiveModeCheck
	{
		public bool IsOnlyArchiveModeEntityOrSubtype(ILightweightEntity entity)
		{
			return
				entity.IsEqualOrSubtypeOf(EntityType.USER_DEFINED_DM)
				|| entity.IsEqualOrSubtypeOf(EntityType.USER_DEFINED_VIDEOSOURCE)
				|| entity.IsEqualOrSubtypeOf(EntityType.RTSPSTREAM_DEFAULT)
				|| entity.IsEqualOrSubtypeOf(EntityType.GENERIC_VIDEOSOURCE);
		}

		/// <summary>
		/// Unlike the exact-type check below, this one accepts any subtype of the two video source
		/// types.
		/// </summary>
		public bool IsOnlyArchiveModeVideoSourceOrSubtype(ILightweightEntity entity)
		{
			return
				entity.IsEqualOrSubtypeOf(EntityType.USER_DEFINED_VIDEOSOURCE)
				|| entity.IsEqualOrSubtypeOf(EntityType.GENERIC_VIDEOSOURCE);
		}

		public bool IsOnlyArchiveModeVideoSource(ILightweightEntity entity)
		{
			return IsOnlyArchiveModeVideoSource(entity.Type);
		}

		/// <summary>
		/// Compares with ==, so a subtype of either type returns false here.
		/// </summary>
		public bool IsOnlyArchiveModeVideoSource(EntityType entityType)
		{
			return
				entityType == EntityType.USER_DEFINED_VIDEOSOURCE
				|| entityType == EntityType.GENERIC_VIDEOSOURCE;
		}
	}
}
