#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;

using FrontEnd = Lanratra.Analytics.Contract;

#endregion Using Directives

namespace SolneDor.BusinessLogic {
	/// <summary>
	/// Header information of a recognition event.
	/// </summary>
	public class RecognitionDataHeader {
		#region initialisation

		/// <summary>
		/// Standard constructor
		/// <para>Use also to access <see cref="GenericFieldProperties"/> for default messages.</para>
		/// </summary>
		public RecognitionDataHeader() {
			// An empty list makes Init fill all ten slots with untitled, non-required,
			// non-searchable headers.
			List<UserDefinedMasterDataField> userDefinedHeaders = new List<UserDefinedMasterDataField>();
			Init(userDefinedHeaders);
		}

		/// <summary>
		/// Fast assignment of values
		/// </summary>
		/// <param name="userDefinedMasterDataFields">List of user defined GenericData headers</param>
		public void Init(IReadOnlyList<UserDefinedMasterDataField> userDefinedMasterDataFields) {
			// Init replaces the previous list, so calling it again discards headers from an
			// earlier call instead of appending to them.
			_genericFieldPropertiesProperty = new List<GenericDataFieldHeader>();
			// Each header's index is its position in the input list, so field order defines the
			// generic field numbers.
			for (int iHeader = 0; iHeader < userDefinedMasterDataFields.Count; iHeader++) {
				AddGenericField(iHeader, userDefinedMasterDataFields[iHeader].Title, userDefinedMasterDataFields[iHeader].Required, userDefinedMasterDataFields[iHeader].Searchable);
			}

			// Pads up to ten entries. For example, 3 user-defined fields give indices 0..2 from
			// the input and 7 empty placeholders at 3..9. With ten or more inputs this loop does
			// nothing and the list keeps every input.
			for (int iHeader = userDefinedMasterDataFields.Count; iHeader < 10; iHeader++) {
				AddGenericField(iHeader, string.Empty, false, false);
			}
		}

		private void AddGenericField(int index, string title, bool obligatory, bool searchable) {
			_genericFieldPropertiesProperty.Add(new GenericDataFieldHeader(index, title, obligatory, searchable));
		}
		#endregion

		#region properties

		/// <summary>
		/// Capacity of ten matches the padded size Init normally produces.
		/// </summary>
		private List<GenericDataFieldHeader> _genericFieldPropertiesProperty = new List<GenericDataFieldHeader>(10);

		/// <summary>
		/// Property - List of additional masterdata fields
		/// </summary>
		public IEnumerable<GenericDataFieldHeader> GenericFieldProperties => _genericFieldPropertiesProperty.AsReadOnly();

		/// <summary>
		/// Where the headers are stored; set by the recognition agent that owns this header.
		/// </summary>
		internal Func<IEnumerable<GenericDataFieldHeader>, Error> Store { get; set; }

		/// <summary>
		/// Stores the edited headers and takes them as this header's fields.
		/// </summary>
		public Error StoreGenericFieldProperties(List<GenericDataFieldHeader> headers) {
			Error result = Store?.Invoke(headers) ?? Error.OK;
			if (result == Error.OK) {
				_genericFieldPropertiesProperty = headers.OrderBy(h => h.Index).ToList();
			}
			return result;
		}

		#endregion
	}

	/// <summary>
	/// Data of a recognition event with access time.
	/// </summary>
	public class RecognitionEventData : TimeInfo {
		/// <summary>
		/// Property - The country the licence plate belongs to
		/// </summary>
		public CountryCode CountryCode {
			// Country is a raw int, so values the enum does not define map to (CountryCode)(-1)
			// rather than passing through as an unnamed enum value.
			get {
				CountryCode code = (CountryCode)(-1);
				if (Enum.IsDefined(typeof(CountryCode), Country)) {
					code = (CountryCode)Country;
				}
				return code;
			}
			// The setter stores any enum value as its int, so reading it back gives
			// (CountryCode)(-1) unless that int is a defined CountryCode.
			set { Country = (int)value; }
		}
		/// <summary>
		/// Database field ID in the recognition log 
		/// </summary>
		public long RowID = -1;
		/// <summary>
		/// Property - The list name
		/// </summary>
		public String ListName = "";
		/// <summary>
		/// Property - Camera object ID
		/// </summary>
		public long CamID = -1;
		/// <summary>
		/// Database field ID of a recognition notification rule
		/// </summary>
		public long TriggerID = -1;
		/// <summary>
		/// Property - Only for near field recognition
		/// </summary>
		public String ModulName = "";
		/// <summary>
		/// Property - Camera name
		/// </summary>
		public String CameraName = "";
		/// <summary>
		/// Property - The masterdata ID of the matched list entry
		/// <para>For all lists that are not a static or dynamic openlist, 
		/// -1 is stored in case the list entry was not found</para>
		/// </summary>
		public long MasterDataID = -1;
		/// <summary>
		/// Property - The list index where the match was found
		/// </summary>
		public int ListIndex = -1;
		/// <summary>
		/// Property - The country of the licence plate
		/// </summary>
		public int Country = -1;
		/// <summary>
		/// Property - The confidence in percentage
		/// <para>0: Unknown Country</para>
		/// <para>1..100: Recognition confidence</para>
		/// <para>-1: No confidence calculated (European plates)</para>
		/// </summary>
		public int Confidence = 0;
		/// <summary>
		/// Property - The licence plate number
		/// </summary>
		public String CString = "";
		/// <summary>
		/// Property - The name of the traffic lane on that the recognition event occured. Empty string if not applicable
		/// </summary>
		public String LaneName = "";
		/// <summary>
		/// Property - ObjectId the traffic lane on that the recognition event occured. -1 if not applicable
		/// </summary>
		public long LaneID = -1;
		/// <summary>
		/// Property - Specifies if it is an 'unknown vehicle'
		/// </summary>
		public bool Unknown = false;
		/// <summary>
		/// Property - Camera layer ID
		/// </summary>
		public long LayerID = -1;
		public long FirstTime;
	}
}
