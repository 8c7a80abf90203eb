/*
 * Holds the stored master record for one licence plate. It carries the validity window, group,
 * country, display colours, audit fields, e-mail settings and ten free generic text slots. Each
 * "AsLong" property reads and writes its DateTime field through TimeConversion, so both forms
 * always stay in step. Every constructor creates the ten generic slots, optionally prefilled from
 * a given list.
 */
using SolneDor.Base;
using System;
using System.Collections.Generic;

namespace SolneDor.BusinessLogic
{
    public class LPRMasterData
    {
        public List<string> GenericFields;
        public Guid InstallationID;
        public string LicensePlateText;
        public bool Enabled;
        public DateTime LastModified;
        public DateTime Created;

        /// <summary>
        /// Defaults to true, so a new record ignores the validity window until this is cleared.
        /// </summary>
        public bool AlwaysValid = true;

        /// <summary>
        /// Setting this replaces ValidFrom; nothing is stored separately as a long.
        /// </summary>
        public long ValidFromAsLong
        {
            get
            {
                return TimeConversion.DateTimeToLong(ValidFrom);
            }
            set
            {
                ValidFrom = TimeConversion.LongToDateTime(value);
            }
        }

        public long ValidTillAsLong
        {
            get
            {
                return TimeConversion.DateTimeToLong(ValidTill);
            }
            set
            {
                ValidTill = TimeConversion.LongToDateTime(value);
            }
        }

        /// <summary>
        /// Defaults to -1.
        /// </summary>
        public long TimeID = -1;

        public long History;

        public long CreatedAsLong
        {
            get { return TimeConversion.DateTimeToLong(Created); }
            set { Created = TimeConversion.LongToDateTime(value); }
        }

        public long LastModifiedAsLong
        {
            get { return TimeConversion.DateTimeToLong(LastModified); }
            set { LastModified = TimeConversion.LongToDateTime(value); }
        }

        public long GroupID = -1;
        public string GroupName = "";        
        public string CountryName = "";
        public int CountryCode = -1;
        public int FColor;
        public int BColor;
        public long RowID;
        public long CreatedBy = -1;
        public long LastModifiedBy = -1;
        public string EmailAction = "";
        public string EmailText = "";
        public DateTime ValidFrom;
        public DateTime ValidTill;


        public LPRMasterData()
        {
            InitGenericFields();
        }

        public LPRMasterData(string licensePlate)
        {
            LicensePlateText = licensePlate;
            InitGenericFields();
        }

        public LPRMasterData(string licensePlate, List<string> genericFields)
        {
            LicensePlateText = licensePlate;
            InitGenericFields(genericFields);
        }

        public override string ToString()
        {
            return string.Format("{0} {1}, Group {2}/{3}", GetType().Name, LicensePlateText, GroupID, GroupName);
        }

        private void InitGenericFields()
        {
            InitGenericFields(null);
        }

        /// <summary>
        /// Copies values into the ten slots by index. Fewer values leave the rest empty; more than
        /// ten make the List indexer throw ArgumentOutOfRangeException.
        /// </summary>
        private void InitGenericFields(List<string> genericFields)
        {
            CreateGenericFields();
            if (genericFields != null)
                for (int i = 0; i < genericFields.Count; i++) GenericFields[i] = genericFields[i];
        }


        private void CreateGenericFields()
        {
            // Always replaces the list with ten empty strings, discarding any earlier contents.
            GenericFields = new List<string>();
            for (int i = 0; i < 10; i++) GenericFields.Add(string.Empty);
        }

    }
}
