/*
 * Represents one license plate recognition event and converts it to and from a GObject tree whose
 * children sit at fixed positions. FromGObject reads children 0 to 11 by index and reads child 12
 * only when present, interpreting it by the version argument. ToGObject writes the same order and
 * always appends the country as child 12. Equals and GetHashCode use only the time, camera ID and
 * plate, so events that differ in other fields still match.
 */
using System;
using System.Xml.Serialization;

using SolneDor.Base;

namespace SolneDor.BusinessLogic
{
	[Serializable]
	public class LPRExportEvent : TimeInfo
	{
		public String LicensePlate;

		public String ModulName;

		public String CameraName;

		public String ListName;

		public Int32 ListIndex;

		public Int64 CamID;

		public Int64 TriggerID;

		public Boolean UnknownLP;

		public Int32 Confidence;

		public String DisplayBackColor;

		public String DisplayTextColor;

		public Int32 Country = -1;

		/// <summary>
		/// The getter returns Country as an enum only when it names a defined CountryCode member;
		/// any other value, including the default -1, yields (CountryCode)(-1). The setter stores
		/// the raw number with no check.
		/// </summary>
		public CountryCode CountryCode
		{
			get
			{
				var countryCode = ((CountryCode)(-1));
				if (Enum.IsDefined(typeof(CountryCode), Country))
				{
					countryCode = ((CountryCode)(Country));
				}
				return countryCode;
			}
			set
			{
				Country = (Int32)value;
			}
		}

		public LPRExportEvent()
		{

		}

		/// <summary>
		/// Returns null for a null, null-valued or non-LPR_EVENT input; otherwise it expects at
		/// least 12 children, read by position. Child 9 is the text color and child 10 the back
		/// color, matching ToGObject's write order.
		/// </summary>
		public static LPRExportEvent FromGObject(GObject originalGObject, Int32 version)
		{
			if (originalGObject == null || originalGObject.IsNull)
			{
				return null;
			}

			if (originalGObject.Type != GObject.TYPE.LPR_EVENT)
			{
				return null;
			}

			LPRExportEvent result = new LPRExportEvent();
			result.TimeAsLong = originalGObject.GetChildAt(0).AsInt8;
			result.LicensePlate = originalGObject.GetChildAt(1).AsString;
			result.ModulName = originalGObject.GetChildAt(2).AsString;
			result.CameraName = originalGObject.GetChildAt(3).AsString;
			result.ListName = originalGObject.GetChildAt(4).AsString;
			result.CamID = originalGObject.GetChildAt(5).AsInt8;
			result.TriggerID = originalGObject.GetChildAt(6).AsInt8;
			result.UnknownLP = originalGObject.GetChildAt(7).AsBoolean;
			result.Confidence = originalGObject.GetChildAt(8).AsInt4;
			result.DisplayTextColor = originalGObject.GetChildAt(9).AsString;
			result.DisplayBackColor = originalGObject.GetChildAt(10).AsString;
			result.ListIndex = originalGObject.GetChildAt(11).AsInt4;
			// Version 1 converts child 12 through CountryCodeUtils.GetCountryCodeFromArh, and
			// version 2 stores it unchanged; any other version, or an input with only 12 children,
			// leaves Country at -1.
			if (originalGObject.ChildCount > 12)
			{
				if (version == 1)
				{
					result.CountryCode = CountryCodeUtils.GetCountryCodeFromArh(originalGObject.GetChildAt(12).AsInt4);
				}
				if (version == 2)
				{
					result.Country = originalGObject.GetChildAt(12).AsInt4;
				}
			}

			return result;
		}

		public override String ToString()
		{
			return String.Format("LPREvent for Camera [{0} / {1}] at {2}, Plate [{3}] from Modul {4} with {5} confidence", this.CameraName, this.CamID, this.Time, this.LicensePlate, this.ModulName, this.Confidence);
		}

		public GObject ToGObject()
		{
			GObject gObject = new GObject(GObject.TYPE.LPR_EVENT, "lprevent", false);
			gObject.AddChild(new GObject(this.TimeAsLong));
			// A null string field is written as a STRING child built with the true flag, so the
			// slot still exists and later children keep their positions.
			if (LicensePlate == null)
			{
				gObject.AddChild(new GObject(GObject.TYPE.STRING, "plate", true));
			}
			else
			{
				gObject.AddChild(new GObject(this.LicensePlate));
			}
			if (this.ModulName == null)
			{
				gObject.AddChild(new GObject(GObject.TYPE.STRING, "modul", true));
			}
			else
			{
				gObject.AddChild(new GObject(this.ModulName));
			}
			if (this.CameraName == null)
			{
				gObject.AddChild(new GObject(GObject.TYPE.STRING, "cam", true));
			}
			else
			{
				gObject.AddChild(new GObject(this.CameraName));
			}
			if (this.ListName == null)
			{
				gObject.AddChild(new GObject(GObject.TYPE.STRING, "list", true));
			}
			else
			{
				gObject.AddChild(new GObject(this.ListName));
			}
			gObject.AddChild(new GObject(this.CamID));
			gObject.AddChild(new GObject(this.TriggerID));
			gObject.AddChild(new GObject(this.UnknownLP));
			gObject.AddChild(new GObject(this.Confidence));
			if (this.DisplayTextColor == null)
			{
				gObject.AddChild(new GObject(GObject.TYPE.STRING, "textColor", true));
			}
			else
			{
				gObject.AddChild(new GObject(this.DisplayTextColor));
			}
			if (this.DisplayBackColor == null)
			{
				gObject.AddChild(new GObject(GObject.TYPE.STRING, "backColor", true));
			}
			else
			{
				gObject.AddChild(new GObject(this.DisplayBackColor));
			}
			gObject.AddChild(new GObject(this.ListIndex));
			// Country is always appended as child 12, so an object read back with version 2 keeps
			// its raw number.
			gObject.AddChild(new GObject(this.Country));

			return gObject;
		}

		public override bool Equals(Object obj)
		{
			if (obj == null)
			{
				return false;
			}
			LPRExportEvent other = obj as LPRExportEvent;
			if (other == null)
			{
				return false;
			}
			// String.Compare returns 0 for two null plates, so two events without plates still
			// match when their time and camera agree.
			return (this.TimeAsLong == other.TimeAsLong && this.CamID == other.CamID && String.Compare(LicensePlate, other.LicensePlate, StringComparison.Ordinal) == 0);
		}

		public override int GetHashCode()
		{
			// Adds the time, camera ID and plate hash, then narrows the sum to int; it uses the
			// same three fields as Equals, so equal events hash alike.
			return (int)(this.TimeAsLong + this.CamID + (LicensePlate == null ? 0 : LicensePlate.GetHashCode()));
		}
	}
}
