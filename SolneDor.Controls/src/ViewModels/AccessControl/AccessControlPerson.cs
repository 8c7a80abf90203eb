/*
 * Holds one person of an access-control system: contact fields, validity, image bytes, and lists
 * of groups, workgroups, tokens, license plates and rules. Editors change the fields directly, and
 * OnUpdated raises Updated so that subscribed view models reload.
 */
using System;
using System.Collections.Generic;
using SolneDor.Base;

namespace SolneDor.Controls.ViewModels.AccessControl
{
    public class AccessControlPerson
    {
        public AccessControlSystem System { get; }

        public event Action Updated;

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string PhoneNumber { get; set; }

        public string MobileNumber { get; set; }

        public string Address { get; set; }

        public string PagerNumber { get; set; }

        public string EmailAddress { get; set; }

        public string ID { get; set; }

        public bool IsEnabled { get; set; }

        public bool IsTemporary { get; set;}

        public bool AlwaysValid { get; set; }

        public byte[] Image { get; set; }

        public DateTime DateOfBirth { get; set; }


        public DateTime ValidFrom { get; set; }


        private DateTime _validTo;

        /// <summary>
        /// While AlwaysValid is true, the stored value is ignored and ValidFrom plus 100 years is
        /// returned. The stored value comes back once AlwaysValid is cleared.
        /// </summary>
        public DateTime ValidTo
        {
            get { return AlwaysValid ? ValidFrom.AddYears(100) : _validTo; }
            set { _validTo = value; }
        }

        public bool IsValid { get; set; }

        public List<AccessControlGroup> AccessGroups = new List<AccessControlGroup>();

        public List<AccessControlWorkgroup> Workgroups = new List<AccessControlWorkgroup>();

        public List<AccessControlToken> AccessTokens = new List<AccessControlToken>();

        public List<AccessControlLicensePlate> LicensePlates = new List<AccessControlLicensePlate>();

        public List<AccessControlRule> Rules = new List<AccessControlRule>();

       
        /// <summary>
        /// The strings start empty rather than null, so MatchesSearchString can lower-case them.
        /// </summary>
        public AccessControlPerson(AccessControlSystem system)
        {
            System = system;
            FirstName = "";
            LastName = "";
            PhoneNumber = "";
            MobileNumber = "";
            EmailAddress = "";
            PagerNumber = "";
            Address = "";
            ID = "";
        }



        /// <summary>
        /// Notifies the subscribers, such as the item editor's Person_Updated, that the fields have
        /// changed.
        /// </summary>
        public void OnUpdated()
        {
            Updated?.Invoke();
        }

        /// <summary>
        /// Case-insensitive substring search over first name, last name, email, and each group and
        /// workgroup, which receive the already lowered text. For example, "ann" matches the last
        /// name "Hanna". An empty string matches every person.
        /// </summary>
        public bool MatchesSearchString(string text)
        {
            bool match = false;
            text = text.ToLower();
            if (FirstName.ToLower().Contains(text))
                match = true;

            if (LastName.ToLower().Contains(text))
                match = true;

            if (EmailAddress.ToLower().Contains(text))
                match = true;

            foreach (var group in AccessGroups)
            {
                if (group.MatchesSearchString(text))
                    match = true;
            }

            foreach (var workgroup in Workgroups)
            {
                if (workgroup.MatchesSearchString(text))
                    match = true;
            }

            return match;
        }

        public override string ToString()
        {
            return $"{base.GetType().Name} Name={FirstName} {LastName}, Enabled={IsEnabled}";
        }
    }
}
