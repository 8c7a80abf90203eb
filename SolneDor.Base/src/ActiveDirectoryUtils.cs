/*
 * Reads Active Directory data: domain name and controller address, a user's group SIDs, and a
 * user's directory entry or principal. The group SID lookup first asks a WindowsIdentity built
 * from user@domain. If that yields nothing, it reads authorization groups through a
 * PrincipalContext for the given domain, then merges in groups from each trusted domain of the
 * current forest in parallel, skipping excluded names. Failures are logged and turned into
 * "unknown", null, empty lists or Error.Unknown rather than thrown. The lock field serialises
 * writes to the shared SID list during the parallel merge.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.DirectoryServices.ActiveDirectory;
using System.Linq;
using System.Security.Principal;
using System.Text;
using System.Threading.Tasks;

namespace SolneDor.Base
{
    public class ActiveDirectoryUtils
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(ActiveDirectoryUtils));
        /// <summary>
        /// This is a per-instance lock, so concurrent group lookups on the same instance also wait
        /// on each other while merging.
        /// </summary>
        private readonly object _groupListLock = new object();

        public string GetDomainControllerIP()
        {
            return GetPrimaryDomainControllerIP();
        }

        /// <summary>
        /// Takes the IP of the domain controller holding the PDC role. Any exception, such as
        /// running outside a domain, yields the string "unknown".
        /// </summary>
        private string GetPrimaryDomainControllerIP()
        {
            try
            {
                return Domain.GetCurrentDomain().PdcRoleOwner.IPAddress;
            }
            catch (Exception e)
            {
                Log.Info("GetPrimaryDomainControllerIP", "Cannot get domain controller: " + e.Message);
                return "unknown";
            }
        }

        public string GetDomainName()
        {
            try
            {
                return Domain.GetCurrentDomain().Name;
            }
            catch (Exception e)
            {
                Log.Info("GetDomainName", "Cannot get domain name: " + e.Message);
                return "unknown";
            }
        }

        /// <summary>
        /// If the domain lookup fails, the suffix is "unknown". For example, "user1" becomes
        /// "user1@unknown".
        /// </summary>
        public string GetUserNameWithDomainAppended(string username)
        {
            string domain = this.GetDomainName();
            return username + '@' + domain;
        }

        public string GetUserNameWithDomainPrepended(string username)
        {
            string domain = this.GetDomainName();
            return domain + '\\' + username;
        }

        /// <summary>
        /// The result always wraps a list and never an error, and the list may be empty. A
        /// non-empty WindowsIdentity answer wins outright, and excluded names are consulted only on
        /// the fallback path.
        /// </summary>
        public MethodResult<List<string>> GetGroupSidsOfUser(string userName, string domainName, IEnumerable<string> excluded)
        {
            List<string> groupsList = GetGroupSidsOfUserWindowsIdentity(userName, domainName);

            // A null result (blank domain or exception) and an empty list both fall through to the
            // PrincipalContext path.
            if (groupsList != null && groupsList.Any())
            {
                return new MethodResult<List<string>>(groupsList);
            }

            // Groups of the named domain come first, then trusted-domain groups are appended into
            // the same list.
            groupsList = GetAuthorizationGroups(userName, domainName);
            GetGroupSidsInParallelWithExcluding(userName, domainName, excluded, groupsList);

            Log.Info(nameof(GetGroupSidsOfUser), $"Getting sids via authorization groups request from {groupsList.Count} groups.");
            return new MethodResult<List<string>>(groupsList);
        }

        private List<string> GetGroupSidsOfUserWindowsIdentity(string userName, string domainName)
        {
            List<string> groupsList = new List<string>();

            try
            {
                // Only the exact empty string skips the identity lookup. A null domain still
                // builds the name "user@", and the constructor's outcome decides what happens
                // next.
                if (domainName != string.Empty)
                {
                    WindowsIdentity wi = new WindowsIdentity(userName + @"@" + domainName);
                    IEnumerable<string> queryResult = wi.Groups?.Select(g => g.ToString());
                    if (queryResult != null)
                    {
                        // Skips SIDs already present in the list.
                        groupsList.AddRange(queryResult.Where(id => !groupsList.Contains(id)));
                    }

                    Log.Info(nameof(GetGroupSidsOfUserWindowsIdentity), $"Getting sids via the WindowsIdentity from {groupsList.Count} groups.");


                    return groupsList;
                }
            }
            catch (Exception e)
            {
                Log.Info(nameof(GetGroupSidsOfUserWindowsIdentity), $"Getting sids of group via the WindowsIdentity failed with exception {e}.");
                // ignore exceptions if not wanted behaviour
            }

            return null;
        }

        private void GetGroupSidsInParallelWithExcluding(string userName, string domainName, IEnumerable<string> excluded, List<string> groupsList)
        {
            // A null exclusion list is treated as empty.
            List<string> excludedList = excluded?.ToList() ?? new List<string>();

            if (excludedList.Any())
            {
                Log.Info(nameof(GetGroupSidsInParallelWithExcluding), $"Excluding {excludedList.Count} domains: {String.Join(",", excludedList)}");
            }

            try
            {
                Forest currForest = Forest.GetCurrentForest();
                var trustRelationships = currForest.GetAllTrustRelationships().Cast<TrustRelationshipInformation>();
                // Trusts are handled concurrently, so the order in which domains' SIDs land in the
                // list is not fixed.
                Parallel.ForEach(trustRelationships, trustRelationship =>
                {
                    Log.Info(nameof(GetGroupSidsInParallelWithExcluding), "Check in trusted domain: " + trustRelationship.TargetName);
                    // Exclusion needs an exact, case-sensitive match with the trust's target name.
                    if (excludedList.Any(str => str.Equals(trustRelationship.TargetName)))
                    {
                        Log.Info(nameof(GetGroupSidsInParallelWithExcluding), "Exclude " + trustRelationship.TargetName);
                        return;
                    }

                    // GetAuthorizationGroups catches its own failures and returns an empty list,
                    // so one unreachable trusted domain does not stop the others.
                    List<string> innerGroupsList = this.GetAuthorizationGroups(userName, trustRelationship.TargetName);
                    // So that content read on different threads can be written safely
                    lock (_groupListLock)
                    {
                        groupsList.AddRange(innerGroupsList.Where(g => !groupsList.Contains(g)));
                    }
                });
            }
            catch (Exception e)
            {
                // This catches failures reading the forest or its trusts, and any exception
                // escaping Parallel.ForEach. SIDs merged before the failure stay in the list.
                Log.Error(nameof(GetGroupSidsInParallelWithExcluding), e.GetType().Name + " while getting trusted domains on domain " + domainName + ": " + e.Message);
            }
        }

        private List<string> GetAuthorizationGroups(string userName, string domainName)
        {
            List<string> groupList = new List<string>();
            try
            {
                Log.Info(nameof(GetAuthorizationGroups), "Get Context with " + domainName + " for user " + userName);
                using (PrincipalContext pc = this.GetPrincipalContext(domainName))
                {
                    // If no account matches, user is null and GetGroupsForDomain returns null. The
                    // Select then throws, and the catch below returns an empty list.
                    UserPrincipal user = UserPrincipal.FindByIdentity(pc, IdentityType.SamAccountName, userName);
                    PrincipalSearchResult<Principal> theGroupsOfUser = GetGroupsForDomain(userName, domainName, user);
                    // Each SID is stored in its string (SDDL) form, and duplicates are skipped.
                    groupList.AddRange(theGroupsOfUser.Select(g => g.Sid.ToString()).Where(id => !groupList.Contains(id)));
                    Log.Info(nameof(GetAuthorizationGroups), $" User is in {groupList.Count} groups of {domainName}");
                }
            }
            catch (Exception e)
            {
                string errString = " " + e.GetType().Name + " for user " + userName + " on Domain " + domainName + ": " + e.Message;
                Log.Error(nameof(GetAuthorizationGroups), errString);
            }

            return groupList;
        }

        /// <summary>
        /// Tries the full authorization group set first. If that throws, it falls back to
        /// GetGroups, which lists only groups the user is directly a member of.
        /// </summary>
        private PrincipalSearchResult<Principal> GetGroupsForDomain(string userName, string domainName, UserPrincipal userPrincipal)
        {
            try
            {
                return userPrincipal?.GetAuthorizationGroups();
            }
            catch (Exception e)
            {
                Log.Error(nameof(GetGroupsForDomain), " " + e.GetType().Name + " for user " + userName + " on Domain " + domainName + ": " + e.Message + ", use fallback.");
                return userPrincipal?.GetGroups();
            }
        }
        private PrincipalContext GetPrincipalContext(string domainName)
        {
            // A blank domain becomes null, which makes PrincipalContext bind to the domain of the
            // current computer.
            if (string.IsNullOrWhiteSpace(domainName))
            {
                domainName = null;
            }

            return new PrincipalContext(ContextType.Domain, domainName);
        }
        /// <summary>
        /// Tries the keys in order and returns the first OK result. Otherwise it returns the result
        /// of the last key, distinguishedname. For example, a name matching two accounts by
        /// samaccountname gives AutPADManyEntries, and the userprincipalname search is then tried.
        /// </summary>
        public MethodResult<DirectoryEntry> GetDirectoryEntryForUser(string name)
        {
            // Now search by different indices, if one fails then we use the other key
            var tryKeys = new List<string>();
            tryKeys.Add("samaccountname");
            tryKeys.Add("userprincipalname");
            tryKeys.Add("distinguishedname");

            MethodResult<DirectoryEntry> result = new MethodResult<DirectoryEntry>(Error.Unknown);
            foreach (var key in tryKeys)
            {
                result = this.GetDirectoryEntryForUser(name, key);
                if (result.Result == Error.OK)
                {
                    return result;
                }
            }

            return result;
        }

        public MethodResult<DirectoryEntry> GetDirectoryEntryForUser(string name, string key)
        {
            try
            {
                // With no search root set, the searcher uses the current domain.
                using (DirectorySearcher directorySearcher = new DirectorySearcher())
                {
                    // Only the value is escaped. The key is inserted verbatim and must be a plain
                    // attribute name. For example, name "a*b" with key samaccountname gives
                    // (&(objectCategory=user)(samaccountname=a\2ab)).
                    directorySearcher.Filter = "(&(objectCategory=user)(" + key + "=" + EscapeLdapFilterValue(name) + "))";
                    using (SearchResultCollection results = directorySearcher.FindAll())
                    {
                        // Exactly one match is required; zero and several each map to their own
                        // error code.
                        if (results.Count == 0)
                        {
                            Log.Info(nameof(GetDirectoryEntryForUser), "No matching entry found for " + key + " = " + name);
                            return new MethodResult<DirectoryEntry>(new Error(ErrorCode.AutPADNoEntry));
                        }

                        if (results.Count > 1)
                        {
                            Log.Info(nameof(GetDirectoryEntryForUser), "Too many matching entries found for " + key + " = " + name);
                            return new MethodResult<DirectoryEntry>(new Error(ErrorCode.AutPADManyEntries));
                        }

                        return new MethodResult<DirectoryEntry>(results[0].GetDirectoryEntry());
                    }
                }
            }
            catch (Exception e)
            {
                Log.Info(nameof(GetDirectoryEntryForUser), "Exception for user " + name + ": " + e.Message);
                // ignore exceptions if not wanted behaviour
            }

            // Any exception becomes Error.Unknown, which lets the multi-key overload go on to the
            // next key.
            return new MethodResult<DirectoryEntry>(Error.Unknown);
        }

        /// <summary>
        /// Replaces the LDAP filter special characters with backslash plus two hex digits; all
        /// other characters pass through unchanged. For example, "(x)" becomes "\28x\29". Each
        /// character is handled once, so the order of the cases does not matter.
        /// </summary>
        private static string EscapeLdapFilterValue(string value)
        {
            if (value == null)
            {
                return null;
            }

            var builder = new StringBuilder();
            foreach (char c in value)
            {
                switch (c)
                {
                    case '\\': builder.Append(@"\5c"); break;
                    case '*': builder.Append(@"\2a"); break;
                    case '(': builder.Append(@"\28"); break;
                    case ')': builder.Append(@"\29"); break;
                    case '\0': builder.Append(@"\00"); break;
                    default: builder.Append(c); break;
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// Searches by example: a UserPrincipal with only SamAccountName set is used as the query.
        /// FindOne returns the first match, or null when none matches.
        /// </summary>
        public Principal GetPrincipalForUser(string samName, string domainName)
        {
            using (var context = this.GetPrincipalContext(domainName))
            using (var user = new UserPrincipal(context))
            {
                user.SamAccountName = samName;
                using (var searcher = new PrincipalSearcher(user))
                {
                    return searcher.FindOne();
                }
            }
        }

        /// <summary>
        /// Test if there is access to an Active Directory domain
        /// </summary>
        public static bool IsDomainAvailable()
        {
            try
            {
                // Throws when the computer is not joined to a domain, so any exception is reported
                // as no access.
                Domain.GetComputerDomain();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Tests if the given version of Active Directory requires compatible code or can use the full, 
        /// encrypted code.
        /// </summary>
        /// <param name="version">Version of the Active Directory</param>
        public bool IsLegacyActiveDirectory(Version version)
        {
            // Versions below 6.14.0 count as legacy, so 6.13.9 gives true and 6.14.0 gives false.
            // new Version(6,14) also gives true, because its undefined build number (-1) sorts
            // before 0. A null version throws.
            return version.CompareTo(new Version(6, 14, 0)) < 0;
        }
    }
}
