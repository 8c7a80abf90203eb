/*
 * Master record for a license plate. Groups are held as parallel ID and name lists, with
 * single-value GroupID and GroupName shortcuts over their first entries. The validity window is
 * also readable and writable as long values through TimeConversion. Ten generic text fields are
 * always present after construction.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace SolneDor.Base
{
  [DebuggerDisplay("{ToString()}")]
  public class LprMasterData
  {
    public bool AlwaysValid { get; set; } = true;

    /// <summary>
    /// BasetimeID of the valid time
    /// </summary>
    public long TimeID { get; set; } = -1;

    /// <summary>
    /// List of group IDs
    /// </summary>
    public List<long> GroupIDs { get; set; } = new List<long>();

    /// <summary>
    /// List of group names
    /// </summary>
    public List<string> GroupNames { get; set; } = new List<string>();

    /// <summary>
    /// Country name
    /// </summary>
    public string CountryName { get; set; } = String.Empty;

    /// <summary>
    /// Numeric value of the country
    /// </summary>
    public int CountryCode { get; set; } = -1;

    /// <summary>
    /// Email actions to fill
    /// </summary>
    public string EmailAction { get; set; } = String.Empty;
    public string EmailText { get; set; } = String.Empty;

    public LprMasterData(string licensePlate = null, List<string> genericFields = null)
    {
      LicensePlateText = licensePlate;
      // The generic fields are always rebuilt as ten empty strings before any given values are
      // copied in.
      InitGenericFields(genericFields);
    }

    public List<string> GenericFields { get; set; }

    public Guid InstallationID { get; set; }

    public string LicensePlateText { get; set; }

    public long GroupID
    {
      // An empty list reads as NO_GROUP_ID, -1.
      get { return GroupIDs.Any() ? GroupIDs.First() : LprConstants.NO_GROUP_ID; }
      set
      {
        // A value of 5 replaces all IDs with [5]. Any negative value clears the list, so GroupID =
        // -1 reads back as -1.
        GroupIDs = value >= 0 ? new List<long> { value } : new List<long>();
      }
    }

    public string GroupName
    {
      get { return GroupNames.Any() ? GroupNames.First() : LprConstants.NO_GROUP_NAME; }
      set
      {
        // Unlike GroupID, every value is wrapped, null and empty included, so GroupName = ""
        // stores [""].
        GroupNames = new List<string> { value };
      }
    }

    public bool Enabled { get; set; }

    public DateTime ValidFrom { get; set; }

    public DateTime ValidTill { get; set; }

    public long ValidFromAsLong
    {
      // Both accessors convert through TimeConversion, so setting the long form updates ValidFrom
      // itself.
      get { return TimeConversion.DateTimeToLong(ValidFrom); }
      set { ValidFrom = TimeConversion.LongToDateTime(value); }
    }

    public long ValidTillAsLong
    {
      get { return TimeConversion.DateTimeToLong(ValidTill); }
      set { ValidTill = TimeConversion.LongToDateTime(value); }
    }

    private void InitGenericFields(List<string> genericFields)
    {
      CreateGenericFields();

      if (genericFields != null)
      {
        // Copies by index into the ten slots. A shorter list leaves the remaining slots empty, and
        // a longer one makes the indexer throw ArgumentOutOfRangeException at index 10.
        for (int a = 0; a < genericFields.Count; a++)
        {
          GenericFields[a] = genericFields[a];
        }
      }
    }

    private void CreateGenericFields()
    {
      GenericFields = new List<string>();
      for (int a = 0; a < 10; a++)
      {
        GenericFields.Add(string.Empty);
      }
    }

    public override string ToString()
    {
      // Produces, for example, "LprMasterData AB123, Group 3,4/Cars,Trucks".
      return this.GetType().Name + " " + this.LicensePlateText + ", Group " + string.Join<long>(",", GroupIDs) + "/" + string.Join(",", GroupNames);
    }
  }
}
