/*
 * Wraps one LPRMasterData record for a result list. Almost every property reads straight from the
 * wrapped record, so it always shows the record's current values. The constructor builds two flat
 * string lists, one for the normal row and one for the history row, and these hold the values as
 * they were at that moment. Selection changes are passed to subscribers together with the record
 * itself.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using SolneDor.BusinessLogic;
using SolneDor.TextResources;

namespace SolneDor.Controls.ViewModels.LPR
{
    public class LPRMasterDataResultItemViewModel
    {
        public delegate void OnIsSelectedChangedHandler(LPRMasterData data, bool isSelected);

        private bool _isSelectedProperty;

        public event OnIsSelectedChangedHandler IsSelectedChanged;

        public string LicensePlate
        {
            get { return Data.LicensePlateText; }
        }

        public string GroupName
        {
            get { return Data.GroupName; }
        }

        public long GroupID
        {
            get { return Data.GroupID; }
        }

        public string MailTo
        {
            get { return Data.EmailAction; }
        }

        public LPRMasterData Data { get; private set; }

        public List<string> GenericFields { get; set; }

        public List<string> AllFields { get; private set; }

        public List<string> AllFieldsForHistory { get; private set; }

        public bool IsDeleted
        {
            // A record counts as deleted only when its History value is exactly 1.
            get { return Data.History == 1; }
        }

        public bool IsSelected
        {
            get { return _isSelectedProperty; }
            // The event fires on every assignment, even when the value does not change, so
            // handlers must cope with repeats.
            set
            {
                _isSelectedProperty = value;
                if (null != IsSelectedChanged)
                {
                    IsSelectedChanged(Data, value);
                }
            }
        }

        public bool IsValid
        {
            get
            {
                // True when the current local time lies between ValidFrom and ValidTill, with both
                // ends included. For example, a record valid from 08:00 to 18:00 still reads as
                // valid at exactly 18:00.
                return !(DateTime.Now > ValidTill || DateTime.Now < ValidFrom);
            }
        }

        public bool IsFutureTicket
        {
            get { return ValidFrom > DateTime.Now; }
        }

        
        public DateTime ValidFrom
        {
            get { return Data.ValidFrom; }
        }

        public DateTime ValidTill
        {
            get { return Data.ValidTill; }
        }

        public bool AlwaysValid
        {
            get { return Data.AlwaysValid; }
        }

        public bool IsNeverValid
        {
            // Both bounds must equal the sentinel pair from the edit window view model; matching
            // only one of them is not enough.
            get { return ValidFrom == LPRMasterDataEditItemWindowViewModel.NeverValidFrom &&
                         ValidTill == LPRMasterDataEditItemWindowViewModel.NeverValidTill;
            }
        }

        public string ValidFromAsString
        {
            // The invariant culture keeps this text the same in every user locale. Records marked
            // always valid show the resource text instead.
            get { return Data.AlwaysValid ? Resource1.LPRValidityAlways : Data.ValidFrom.ToString(CultureInfo.InvariantCulture); }
        }

        public string ValidTillAsString
        {
            get { return Data.AlwaysValid ? Resource1.LPRValidityAlways : Data.ValidTill.ToString(CultureInfo.InvariantCulture); }
        }

        public string TimeRange
        {
            get {
                return "";
            }
        }

        public string LastModifiedBy
        {
            get { return Data.LastModifiedBy.ToString(); }
        }

        public static LPRMasterDataResultItemViewModel FromLPRMasterData(LPRMasterData data)
        {
            return new LPRMasterDataResultItemViewModel(data);
        }

        public LPRMasterDataResultItemViewModel(LPRMasterData data)
        {
            Data = data;
            AllFields = new List<string>();
            AllFields.Add(data.LicensePlateText);
            AllFields.Add(data.GroupName);
            AllFields.Add(data.EmailAction);
            AllFields.AddRange(data.GenericFields);

            // GenericFields is the record's own list, so edits through it change the record.
            // AllFields copied the values above and does not follow such edits.
            GenericFields = data.GenericFields;

            // The history row holds the modifier, the modification time, the group, the two
            // validity texts and then the generic fields.
            AllFieldsForHistory = new List<string>();
            AllFieldsForHistory.Add(data.LastModifiedBy.ToString());
            AllFieldsForHistory.Add(data.LastModified.ToString(CultureInfo.InvariantCulture));
            AllFieldsForHistory.Add(data.GroupName);
            AllFieldsForHistory.Add(ValidFromAsString);
            AllFieldsForHistory.Add(ValidTillAsString);
            AllFieldsForHistory.AddRange(data.GenericFields);
        }

        public override string ToString()
        {
            // The result has the form "plate;group;mail;", with a trailing separator and no
            // generic fields.
            return LicensePlate + ";" + GroupName + ";" + MailTo+";";
        }
    }
}
