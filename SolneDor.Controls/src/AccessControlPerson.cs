/********************************************************************/
/// <summary>
/// This class defines a person. A person can have multiple rights. e.g. he can access 
/// a door and he can access the parkinglot
/// </summary>
/********************************************************************/
using System;
using System.Collections.Generic;

namespace SolneDor.Controls
{
    /// <summary>
    /// A person with contact data, a validity period and lists of groups, workgroups, tokens,
    /// plates and rules. The lists are public fields that start empty, so callers can add to them
    /// without null checks.
    /// </summary>
    public class AccessControlPerson
    {
        public event Action Updated;        

        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string PhoneNumber { get; set; }
        public string MobileNumber { get; set; }
        public string Address { get; set; }
        public string FaxNumber { get; set; }
        public string EmailAddress { get; set; }

        public List<AccessControlGroup> AccessGroups = new List<AccessControlGroup>();
        public List<AccessControlWorkgroup> Workgroups = new List<AccessControlWorkgroup>();
        public List<AccessControlToken> AccessTokens = new List<AccessControlToken>();
        public List<AccessControlLicensePlate> LicensePlates = new List<AccessControlLicensePlate>();
        public List<AccessControlRule> Rules = new List<AccessControlRule>();
        
        public string ID { get; set; }

        public bool IsEnabled { get; set; }

        public bool IsTemporary { get; set; }

        public bool AlwaysValid { get; set; }

        public byte[] Image { get; set; }

        public DateTime DateOfBirth { get; set; }

        /// <summary>
        /// Set in the constructor; only this class and derived classes can change it afterwards.
        /// </summary>
        public AccessControlSystem System { get; protected set; }

        public DateTime ValidFrom { get; set; }

        public DateTime ValidTo { get; set; }
                
        public bool IsValid { get; set; }

        /// <summary>
        /// Initialize this person and give it a reference to the system it belongs to.
        /// </summary>
        /// <param name="system">Reference to the access control system this person belongs to</param>
        public AccessControlPerson(AccessControlSystem system)
        {
            // All string fields start as "" rather than null, because MatchesSearchString calls
            // ToLower on FirstName, LastName and EmailAddress.
            System = system;
            FirstName = "";
            LastName = "";
            PhoneNumber = "";
            MobileNumber = "";
            EmailAddress = "";
            FaxNumber = "";
            Address = "";
            ID = "";
        }

        /// <summary>
        /// Signalling that this persons data was updated.
        /// </summary>
        public void OnUpdated()
        {
            // Raises Updated only when a handler is attached; with none, the call does nothing.
            if (Updated != null)
                Updated();
        }

        /// <summary>
        /// Check if the given search matches with this person.
        /// This includes the persons firstname, lastname and email address as well as the accessgroups and workgroups
        /// </summary>
        /// <param name="text">String to find</param>
        /// <returns>True if the person matches the given string</returns>
        public bool MatchesSearchString(string text)
        {
            bool result = false;
            // Both sides are lowered, so the match ignores case: "ann" matches a LastName of
            // "Hann". An empty text matches every person, because Contains("") is true.
            text = text.ToLower();

            if (FirstName.ToLower().Contains(text))
                result = true;

            if (LastName.ToLower().Contains(text))
                result = true;

            if (EmailAddress.ToLower().Contains(text))
                result = true;
            
            // The scan does not stop at the first hit. Any match in the names, email, access
            // groups or workgroups makes the result true.
            foreach (AccessControlGroup accessGroup in AccessGroups)
            {
                if (accessGroup.MatchesSearchString(text))
                    result = true;
            }

            foreach (AccessControlWorkgroup workgroup in Workgroups)
            {
                if (workgroup.MatchesSearchString(text))
                    result = true;
            }

            return result;
        }

        public override string ToString()
        {
            return string.Format("{0} Name={1} {2}, Enabled={3}", GetType().Name, FirstName, LastName, IsEnabled);
        }
    }
}
