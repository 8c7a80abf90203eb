/*
 * Holds one plate recognition event: plate text, group, camera, time, country and confidence on
 * top of the inherited event fields. It can be built field by field through constructors or parsed
 * from a GObject structure. FromGObject picks between a compact positional layout and a full
 * fixed-index layout by child count. Parse failures are swallowed and a partly filled object is
 * returned. Two events are equal when camera, time and plate text match, and the hash code uses
 * the same three fields.
 */
using SolneDor.Base;
using System;

namespace SolneDor.BusinessLogic
{
    public class LPREventData : RecognitionEventData
    {
		/// <summary>
		/// Plate text; defaults to an empty string.
		/// </summary>
		public string LP = "";
        public long GroupID = -1;        
        public string GroupName = "";   
		public LPREventData()
			: base()
		{
		}

        public LPREventData(long trigger, string lp, string listname, long camID, long time, string modulName, string cameraName, int confidence, bool unknown, int listIndex, CountryCode countryCode)
        {
            TriggerID = trigger;
            LP = lp;
            ListName = listname;
            CamID = camID;
            TimeAsLong = time;
            CameraName = cameraName;
            ModulName = modulName;
            Confidence = confidence;
            Unknown = unknown;
            // FirstTime is taken from time only while it is still 0.
            if (FirstTime == 0)
            {
                FirstTime = time;
            }
            ListIndex = listIndex;
            CountryCode = countryCode;
            // CString holds the country abbreviation alongside the code itself.
            CString = countryCode.GetAbbreviation();
        }

        /// <summary>
        /// Same as the shorter constructor, plus master data, lane and group identifiers and names.
        /// </summary>
        public LPREventData(string groupName, long groupID, string laneName, long laneID, long masterDataID, long trigger, string lp, string listname, long camID, long time, string modulName, string cameraName, int confidence, bool unknown, int listIndex, CountryCode countryCode)
        {
            TriggerID = trigger;
            LP = lp;
            ListName = listname;
            CamID = camID;
            TimeAsLong = time;
            CameraName = cameraName;
            ModulName = modulName;
            Confidence = confidence;
            Unknown = unknown;
            if (FirstTime == 0)
            {
                FirstTime = time;
            }
            ListIndex = listIndex;
            CountryCode = countryCode;
            CString = countryCode.GetAbbreviation();
            MasterDataID = masterDataID;
            LaneID = laneID;
            LaneName = laneName;
            GroupID = groupID;
            GroupName = groupName;
        }

		/// <summary>
		/// Goes through the short constructor, so MasterDataID, lane and group fields of the source
		/// are not copied and keep their defaults.
		/// </summary>
		public LPREventData(LPREventData eventData)
            : this(eventData.TriggerID, eventData.LP, eventData.ListName, eventData.CamID, eventData.TimeAsLong, eventData.ModulName, eventData.CameraName, eventData.Confidence, eventData.Unknown, eventData.ListIndex, eventData.CountryCode)
        {
		}

        /// <summary>
        /// The compact order is plate, master data ID, camera, lane, group, country, time, then an
        /// optional confidence. A missing or unreadable confidence becomes 1. Any earlier failure
        /// leaves the remaining fields at their defaults.
        /// </summary>
        public static LPREventData FromOptimizedGObject(GObject gobject)
        {
            LPREventData data = new LPREventData();
            try
            {
                int index = 0;
                data.LP = gobject.GetChildAt(index++).AsString;
                data.MasterDataID = gobject.GetChildAt(index++).AsInt8;
                data.CamID = gobject.GetChildAt(index++).AsInt8;
                data.LaneID = gobject.GetChildAt(index++).AsInt8;                
                data.GroupID = gobject.GetChildAt(index++).AsInt8;
                data.Country = gobject.GetChildAt(index++).AsInt4;
                data.TimeAsLong = gobject.GetChildAt(index++).AsInt8;
                try
                {
                    data.Confidence = gobject.GetChildAt(index).AsInt4;
                }
                catch
                {
                    data.Confidence = 1;
                }
            }
            catch (Exception)
            {
            }
            return data;
        }

		public static LPREventData FromGObject(GObject gobject)
		{
			// Returns null for null, a null GObject, or anything that is not a structure.
			if (gobject == null || gobject.IsNull || gobject.Type != GObject.TYPE.STRUCTURE)
				return null;

            // Fewer than 10 children means the compact layout.
            if (gobject.ChildCount < 10)
            {
                return FromOptimizedGObject(gobject);
            }
			
			LPREventData data = new LPREventData();
			try {
				// Reads use fixed indexes, skipping 0, 9 and 12. The first failing read ends
				// parsing, so fields after it keep their defaults.
				data.LP = gobject.GetChildAt (1).AsString;
				data.MasterDataID = gobject.GetChildAt (2).AsInt8;
				data.CamID = gobject.GetChildAt (3).AsInt8;
				data.CameraName = gobject.GetChildAt (13).AsString;
				data.LaneID = gobject.GetChildAt (4).AsInt8;
				data.LaneName = gobject.GetChildAt (5).AsString;
				data.GroupID = gobject.GetChildAt (6).AsInt8;
				data.GroupName = gobject.GetChildAt (7).AsString;

				data.TriggerID = gobject.GetChildAt (8).AsInt8;
				data.Country = gobject.GetChildAt (10).AsInt4;
				data.TimeAsLong = gobject.GetChildAt (11).AsInt8;
				data.Confidence = gobject.GetChildAt (15).AsInt4;
				data.ModulName = gobject.GetChildAt (14).AsString;
			} catch (Exception) {
			}
			return data;
		}

		public override string ToString()
		{
			try {
				// Any exception while formatting, for example from the country lookup, yields an
				// empty string.
				return Time.ToString () + " : found " + LP + " in " + ListName + " Type:" + CountryCode.GetAbbreviation ();
			} catch {
				return "";
			}
		}

        /// <summary>
        /// Only camera, time and plate take part. List, confidence, group and lane are ignored, so
        /// duplicate reports of the same plate at the same moment compare equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            LPREventData eventData = obj as LPREventData;
            if (eventData == null)
            {
                return false;
            }
            if (this.CamID != eventData.CamID)
            {
                return false;
            }
            if (this.TimeAsLong != eventData.TimeAsLong)
            {
                return false;
            }
            if (string.Equals(this.LP, eventData.LP) == false)
            {
                return false;
            }
            return true;
        }


        public override int GetHashCode()
        {
            // Sums time, camera ID and plate hash and truncates to int, using the same fields as
            // Equals so equal events hash alike.
            return (int)(TimeAsLong + CamID + LP.GetHashCode());
        }

	}
}
