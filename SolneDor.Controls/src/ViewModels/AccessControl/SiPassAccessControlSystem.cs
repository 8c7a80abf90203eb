/*
 * Connects to a SiPass server through ADVCOMAPILib and translates its employees, credentials,
 * workgroups, access groups, access components and access rules to and from the application's
 * person, token, workgroup, group, point and rule objects. Connect opens a session and logs on,
 * and the resulting server object, or one handed in through SetServer, backs the manager
 * properties that every other method goes through. Point data has to be loaded before rules are
 * read or written: GetPoints builds the short-type map that AddAccessControlRuleToEmployee turns
 * back into a component type, and GetPersons refreshes the point cache that ConvertRule looks
 * rules up in. Public methods report failures as AccessControlError values, with
 * ValidationException codes joined by GetErrorString, while the private helpers raise
 * ErrorOccurred and return null so their callers can skip the item.
 */
using SolneDor.Base;
using Siemens.SiPass.Exception;
using System;
using System.Collections.Generic;

namespace SolneDor.Controls.ViewModels.AccessControl
{
    /// <summary>
    /// AccessControlSystem implementation backed by the ADVCOMAPILib session and server objects; it
    /// keeps the last connection and the point lookups as instance state between calls.
    /// </summary>
    public class SiPassAccessControlSystem : AccessControlSystem
    {
        #region Fields (and constants)

        /// <summary>
        /// Session opened by Connect; Disconnect logs off through it but leaves the reference in
        /// place.
        /// </summary>
        private ADVCOMAPILib.AdvSession _session = null;
        /// <summary>
        /// Server object from the logged-on session or from SetServer; null means every manager
        /// property below yields null.
        /// </summary>
        private ADVCOMAPILib.IAdvServer _server = null;
        /// <summary>
        /// Cache of points refreshed at the start of GetPersons, used by ConvertRule to attach the
        /// matching point to each rule read from an employee.
        /// </summary>
        private List<AccessControlPoint> _points = new List<AccessControlPoint>();
        /// <summary>
        /// Maps a shortened component type name (the last '_' segment) to the full
        /// AdvAccessComponentType name, so a point's Type string can be parsed back into the enum
        /// when a rule is written. Rebuilt by each GetPoints call.
        /// </summary>
        private Dictionary<string, string> _pointTypesMap = new Dictionary<string, string>();

        #endregion Fields (and constants)

        #region Events

        /// <summary>
        /// Receives a message of the form "[MethodName] : details" built by FireErrorOccurred.
        /// </summary>
        public delegate void ErrorOccurredEventHandler(object sender, string error);

        /// <summary>
        /// Raised by the private helpers that swallow their exceptions, since they return null or
        /// nothing instead of an AccessControlError.
        /// </summary>
        public event ErrorOccurredEventHandler ErrorOccurred;

        #endregion Events

        #region Properties

        /// <summary>
        /// Unlike the other manager properties, a failure while reading the COM property is caught,
        /// reported through ErrorOccurred and turned into null. Each use re-reads
        /// _server.EmployeeManager, so a method that touches it several times makes several COM
        /// calls.
        /// </summary>
        private ADVCOMAPILib.IAdvEmployeeManager EmployeeManager
        {
            get
            {
                if (_server != null)
                {
                    try
                    {
                        return _server.EmployeeManager;
                    }
                    catch (Exception ex)
                    {
                        FireErrorOccurred("GetEmployeeManager", ex.ToString());
                        return null;
                    }
                }

                return null;
            }
        }

        private ADVCOMAPILib.IAdvAccessGroupManager AccessGroupManager
        {
            get
            {
                // Null while no server is set; callers check for null before use.
                return _server?.AccessGroupManager;
            }
        }

        private ADVCOMAPILib.IAdvAccessControlManager AccessControlManager
        {
            get
            {
                return _server?.AccessControlManager;
            }
        }

        private ADVCOMAPILib.IAdvAccessComponentReader AccessComponentReader
        {
            get
            {
                return _server?.AccessComponentReader;
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Builds Name from server and port, for example "SiPass_host_4000" for server "host" and
        /// port 4000, even when the connection then fails. The port is only used in that name; the
        /// session is given just the server name.
        /// </summary>
        public override AccessControlError Connect(string server, int port)
        {
            Name = "SiPass_" + server + "_" + port.ToString();

            try
            {
                // Only an exact empty string is rejected here; a null name is passed on to the
                // session.
                if (server != string.Empty)
                {
                    // A previous session is disconnected before being replaced, so repeated
                    // Connect calls do not leave the old one open.
                    if (_session != null)
                    {
                        _session.Disconnect();
                    }

                    _session = new ADVCOMAPILib.AdvSession { ServerName = server };
                    _session.Connect();

                    // Logs on with the inherited Username and Password; only after a successful
                    // logon is the server object taken from the session.
                    _session.Logon(Username, Password, 0, int.MinValue);
                    _server = _session.Server;

                    // Reached only if connect and logon did not throw; any exception leaves
                    // IsConnected false and returns its full text as the error.
                    IsConnected = true;
                    return new AccessControlError();
                }
                IsConnected = false;
                return new AccessControlError(true, "Server name is empty!");
            }
            catch (Exception e)
            {
                IsConnected = false;
                return new AccessControlError(true, e.ToString());
            }



        }


        /// <summary>
        /// Lets a caller inject a server object directly, bypassing the session and logon;
        /// IsConnected is not changed.
        /// </summary>
        public void SetServer(ADVCOMAPILib.IAdvServer server)
        {
            _server = server;
        }

        public override AccessControlError Disconnect()
        {
            // The base class runs first; the session logoff and disconnect follow, and an
            // exception from them is returned as an error rather than thrown.
            base.Disconnect();

            if (_session != null)
            {
                try
                {
                    _session.Logoff();
                    _session.Disconnect();
                    return AccessControlError.CreateErrorOkay();
                }
                catch (Exception e)
                {
                    return new AccessControlError(true, e.ToString());
                }
            }

            return AccessControlError.CreateErrorOkay();
        }

        /// <summary>
        /// Unlike the other getters, the list is returned even on error, holding the persons
        /// converted before the failure.
        /// </summary>
        public override Tuple<AccessControlError, List<AccessControlPerson>> GetPersons()
        {
            List<AccessControlPerson> result = new List<AccessControlPerson>();

            try
            {
                // Points are refreshed first because ConvertEmployee, through ConvertRule,
                // resolves each rule's point from _points. If loading points fails, the previous
                // cache is kept.
                var points = GetPoints();
                if (!points.Item1.IsError)
                {
                    _points.Clear();
                    _points.AddRange(points.Item2);
                }

                // With no server, EmployeeManager is null and this call throws; the general catch
                // below then returns that error together with an empty list.
                foreach (ADVCOMAPILib.IAdvEmployee employee in EmployeeManager.GetEmployees())
                {
                    AccessControlPerson person = ConvertEmployee(employee);
                    // ConvertEmployee only yields null for a null employee, which is skipped.
                    if (person != null)
                    {
                        result.Add(person);
                    }
                }
            }
            catch (ValidationException e)
            {
                return new Tuple<AccessControlError, List<AccessControlPerson>>(new AccessControlError(GetErrorString(e)), result);
            }
            catch (Exception e)
            {
                return new Tuple<AccessControlError, List<AccessControlPerson>>(new AccessControlError(e.ToString()), result);
            }

            return new Tuple<AccessControlError, List<AccessControlPerson>>(AccessControlError.CreateErrorOkay(), result);
        }

        /// <summary>
        /// Searches all employees for a matching EmployeeId string instead of fetching by number,
        /// so any id text works. The loop does not stop on a match, so if several employees share
        /// the id the last one found is removed.
        /// </summary>
        public override AccessControlError DeletePerson(string id)
        {
            if (EmployeeManager != null)
            {
                try
                {
                    ADVCOMAPILib.IAdvEmployees employees = EmployeeManager.GetEmployees();

                    ADVCOMAPILib.IAdvEmployee foundEmployee = null;
                    foreach(ADVCOMAPILib.IAdvEmployee employee in employees)
                    {
                        if (employee.get_Property("EmployeeId").ToString().Equals(id))
                        {
                            foundEmployee = employee;
                        }
                    }

                    if(foundEmployee != null)
                    {
                        // Removal goes through the employees collection fetched above, not through
                        // the employee object itself.
                        employees.Remove(foundEmployee);
                    }
                    else
                    {
                        return new AccessControlError("Employee with ID " + id + " could not be found.");
                    }

                    return AccessControlError.CreateErrorOkay();
                }
                catch (Exception ex)
                {
                    return new AccessControlError(ex.ToString());
                }
            }

            return new AccessControlError(true, "EmployeeManager is NULL");
        }

        public override Tuple<AccessControlError, List<AccessControlGroup>> GetGroups()
        {
            if (AccessGroupManager != null)
            {
                try
                {
                    ADVCOMAPILib.IAdvAccessGroups groups = AccessGroupManager.GetAccessGroups(null);

                    List<AccessControlGroup> result = new List<AccessControlGroup>();
                    foreach (ADVCOMAPILib.IAdvAccessGroup grp in groups)
                    {
                        AccessControlGroup group = new AccessControlGroup
                        {
                            ID = grp.Id.ToString(),
                            Name = grp.Name
                        };

                        result.Add(group);
                    }

                    return new Tuple<AccessControlError, List<AccessControlGroup>>(AccessControlError.CreateErrorOkay(), result);
                }
                catch (ValidationException e)
                {
                    return new Tuple<AccessControlError, List<AccessControlGroup>>(new AccessControlError(GetErrorString(e)), null);
                }
                catch (Exception e)
                {
                    return new Tuple<AccessControlError, List<AccessControlGroup>>(new AccessControlError(e.ToString()), null);
                }
            }

            return new Tuple<AccessControlError, List<AccessControlGroup>>(new AccessControlError("AccessGroupManager is NULL"), null);
        }

        /// <summary>
        /// Updates an existing employee found by the numeric person.ID: fixed properties,
        /// credentials, workgroups, access group, rules, license plates and image are applied in
        /// that order, then committed with one employee.SaveChanges call. Exceptions from any step
        /// return an error and skip the commit.
        /// </summary>
        public override AccessControlError SaveChanges(AccessControlPerson person)
        {
            if (EmployeeManager != null)
            {
                try
                {
                    ADVCOMAPILib.IAdvEmployee employee;

                    int id;
                    // A non-numeric ID skips all updates and falls through to the parse error at
                    // the end.
                    if (int.TryParse(person.ID, out id))
                    {
                        employee = EmployeeManager.GetEmployeeById(id);
                        if (employee != null)
                        {
                            // UpdateFixedProperties changes the object in place and returns the
                            // same instance.
                            employee = UpdateFixedProperties(person, employee);

                            foreach (AccessControlToken token in person.AccessTokens)
                            {
                                //check if we have this token already
                                ADVCOMAPILib.IAdvCredential existingCredential = null;
                                // Tokens are matched to credentials by card number, so a token
                                // whose ID changed is treated as a new credential and its old card
                                // is deleted by the removal pass below.
                                foreach (ADVCOMAPILib.IAdvCredential cred in employee.Credentials)
                                {
                                    if (cred.CardNumber == token.ID)
                                    {
                                        existingCredential = cred;
                                        break;
                                    }
                                }

                                if (existingCredential != null)
                                {
                                    //update existing token
                                    existingCredential.Active = token.IsActive;
                                    existingCredential.StartDate = token.ValidFrom;
                                    // An always-valid token ends at ValidFrom plus 100 years,
                                    // passed to TimeConversion.Minimum together with the person's
                                    // ValidTo. A span of 100 years is what ConvertCredential later
                                    // reads back as AlwaysValid.
                                    if (token.AlwaysValid)
                                    {
                                        existingCredential.EndDate = TimeConversion.Minimum(token.ValidFrom.AddYears(100), person.ValidTo);
                                    }
                                    else
                                    {
                                        existingCredential.EndDate = token.ValidTo;
                                    }

                                    existingCredential.PINNumber = token.Password;
                                }
                                else
                                {
                                    //add new token
                                    ADVCOMAPILib.IAdvCredential newCredential = ConvertAccessControlToken(person, token);
                                    if (newCredential != null)
                                    {
                                        employee.Credentials.Add(newCredential);
                                    }
                                }
                            }

                            // Any credential whose card number matches no token is removed. The
                            // candidates are collected first and removed after the enumeration of
                            // Credentials is finished.
                            List<ADVCOMAPILib.IAdvCredential> delCredentials = new List<ADVCOMAPILib.IAdvCredential>();
                            foreach (ADVCOMAPILib.IAdvCredential credential in employee.Credentials)
                            {
                                if (person.AccessTokens.Find((item) => { return item.ID.Equals(credential.CardNumber); }) == null)
                                {
                                    delCredentials.Add(credential);
                                }
                            }
                            delCredentials.ForEach((item) => { employee.Credentials.Remove(item); });

                            // Workgroups are replaced wholesale: cleared, then refilled with every
                            // server workgroup whose Id string equals a requested ID. IDs that
                            // match nothing are ignored.
                            employee.Workgroups.Clear();
                            ADVCOMAPILib.IAdvWorkgroups ws = EmployeeManager.GetWorkgroups();
                            foreach (AccessControlWorkgroup wg in person.Workgroups)
                            {
                                foreach (ADVCOMAPILib.IAdvWorkgroup w in ws)
                                {
                                    if (w.Id.ToString() == wg.ID)
                                    {
                                        // Each workgroup added is flagged as anti-passback on the
                                        // server workgroup object before it is attached.
                                        w.IsAntiPassback = true;
                                        employee.Workgroups.Add(w);
                                    }
                                }
                            }

                            // For every requested group that exists on the server, a different
                            // current group is removed first and the requested one is assigned. An
                            // empty request list removes the current group, while requested IDs
                            // that match nothing leave it unchanged.
                            ADVCOMAPILib.IAdvAccessGroups accessGroups = AccessControlManager.GetAccessGroups();
                            if (person.AccessGroups.Count > 0)
                            {
                                foreach (AccessControlGroup accessGroup in person.AccessGroups)
                                {
                                    foreach (ADVCOMAPILib.IAdvAccessGroup g in accessGroups)
                                    {
                                        if (g.Id.ToString() == accessGroup.ID)
                                        {
                                            if (employee.AccessGroup != null)
                                            {
                                                if (g.Id != employee.AccessGroup.Id)
                                                {
                                                    AccessControlManager.RemoveAccessGroupFromEmployee(employee);
                                                }
                                            }
                                            AccessControlManager.AssignAccessGroupToEmployee(employee, g);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                if (employee.AccessGroup != null)
                                {
                                    AccessControlManager.RemoveAccessGroupFromEmployee(employee);
                                }
                            }

                            // Both branches clear the policy, so the rules end up being exactly
                            // person.Rules. Each rule is added by AddAccessControlRuleToEmployee,
                            // which swallows its own failures, so a rule that cannot be mapped is
                            // dropped without failing the save.
                            if (person.Rules.Count > 0)
                            {
                                employee.AccessPolicy.Clear();

                                if (AccessControlManager != null)
                                {
                                    foreach (AccessControlRule rule in person.Rules)
                                    {
                                        AddAccessControlRuleToEmployee(rule, employee);
                                    }
                                }
                            }
                            else
                            {
                                employee.AccessPolicy.Clear();
                            }

                            // Only the first two plates are stored, in CarRego1 and CarRego2. With
                            // fewer plates the unused slot keeps its current value.
                            if (person.LicensePlates != null)
                            {
                                if (person.LicensePlates.Count > 0)
                                {
                                    employee.set_Property("CarRego1", person.LicensePlates[0].Text);
                                }

                                if (person.LicensePlates.Count > 1)
                                {
                                    employee.set_Property("CarRego2", person.LicensePlates[1].Text);
                                }
                            }

                            // The image bytes are stored as a JPEG face image; a null image leaves
                            // the existing picture.
                            if (person.Image != null)
                            {
                                employee.SetCardholderImage(person.Image, ADVCOMAPILib.AdvImageFileType.AdvImageFileTypeJpeg, ADVCOMAPILib.AdvImageType.AdvImageTypeFaceImage);
                            }

                            employee.SaveChanges();
                            return AccessControlError.CreateErrorOkay();
                        }
                        else
                        {
                            // An ID that parses but has no employee is treated as deleted on the
                            // server: the person is reported through OnPersonDeleted and an error
                            // is still returned.
                            OnPersonDeleted(person);
                            return new AccessControlError($"Employee with ID {id} not found");
                        }
                    }

                    return new AccessControlError("Failed to parse ID for person with name " + person.LastName + "," + person.FirstName + " and ID " + person.ID);
                }
                catch (ValidationException e)
                {
                    return new AccessControlError(GetErrorString(e));
                }
                catch (Exception e)
                {
                    return new AccessControlError(e.ToString());
                }
            }

            return new AccessControlError(true, "EmployeeManager is NULL");
        }

        /// <summary>
        /// Copies the scalar fields shared by AddPerson and SaveChanges. Text fields equal to the
        /// empty string are skipped, so an empty value never overwrites what the employee already
        /// has.
        /// </summary>
        private ADVCOMAPILib.IAdvEmployee UpdateFixedProperties(AccessControlPerson source, ADVCOMAPILib.IAdvEmployee destination)
        {
            // The employee's Void flag is the inverse of IsEnabled; ConvertEmployee inverts it
            // back.
            destination.set_Property("Void", !source.IsEnabled);

            if (source.FirstName != string.Empty)
            {
                destination.set_Property("FirstName", source.FirstName);
            }

            if (source.LastName != string.Empty)
            {
                destination.set_Property("LastName", source.LastName);
            }

            DateTime endTime = source.ValidTo;
            // Always valid is stored as an end exactly 100 years after ValidFrom, keeping
            // ValidFrom's time of day, for example year Y to year Y+100. ConvertEmployee treats a
            // year difference of 100 or more as AlwaysValid, so the flag survives a round trip.
            if (source.AlwaysValid)
            {
                endTime = source.ValidFrom;
                endTime = endTime.AddYears(100);
            }

            // Start values are truncated to midnight, while the end values keep the time
            // component.
            destination.set_Property("StartDate", source.ValidFrom.Date);
            destination.set_Property("StartDateTime", source.ValidFrom.Date);
            destination.set_Property("EndDate", endTime);
            destination.set_Property("EndDateTime", endTime);
            // Written as a culture-dependent short date string; ConvertEmployee reads it back with
            // DateTime.TryParse in the current culture.
            destination.set_Property("DateOfBirth", source.DateOfBirth.Date.ToShortDateString());

            if (source.PhoneNumber != string.Empty)
            {
                destination.set_Property("PhoneNumber", source.PhoneNumber);
            }

            if (source.MobileNumber != string.Empty)
            {
                destination.set_Property("MobileNumber", source.MobileNumber);
            }

            if (source.PagerNumber != string.Empty)
            {
                destination.set_Property("PagerNumber", source.PagerNumber);
            }

            if (source.EmailAddress != string.Empty)
            {
                destination.set_Property("EmailAddress", source.EmailAddress);
            }

            if (source.Address != string.Empty)
            {
                destination.set_Property("Address", source.Address);
            }
            // Every person written by this class is marked excluded from anti-passback.
            destination.set_Property("APBExclusion", true);

            return destination;
        }

        /// <summary>
        /// Creates a new employee, fills it like SaveChanges does, adds it to the server's employee
        /// collection, then writes the generated EmployeeId back into person.ID. No separate commit
        /// call is made here.
        /// </summary>
        public override AccessControlError AddPerson(AccessControlPerson person)
        {
            if (EmployeeManager != null)
            {
                try
                {
                    ADVCOMAPILib.IAdvEmployee employee = EmployeeManager.CreateNewEmployee();

                    employee = UpdateFixedProperties(person, employee);

                    // Workgroups are matched by Id string; unmatched requested IDs are ignored.
                    ADVCOMAPILib.IAdvWorkgroups ws = EmployeeManager.GetWorkgroups();
                    foreach (AccessControlWorkgroup wg in person.Workgroups)
                    {
                        foreach (ADVCOMAPILib.IAdvWorkgroup w in ws)
                        {
                            if (w.Id.ToString() == wg.ID)
                            {
                                w.IsAntiPassback = true;
                                employee.Workgroups.Add(w);
                            }
                        }
                    }

                    if (person.LicensePlates != null)
                    {
                        if (person.LicensePlates.Count > 0)
                        {
                            employee.set_Property("CarRego1", person.LicensePlates[0].Text);
                        }

                        if (person.LicensePlates.Count > 1)
                        {
                            employee.set_Property("CarRego2", person.LicensePlates[1].Text);
                        }
                    }

                    // Tokens that ConvertAccessControlToken cannot convert are reported through
                    // ErrorOccurred and left out, without failing the add.
                    foreach (AccessControlToken token in person.AccessTokens)
                    {
                        ADVCOMAPILib.IAdvCredential credential = ConvertAccessControlToken(person, token);
                        if(credential != null)
                        {
                            employee.Credentials.Add(credential);
                        }                        
                    }

                    // Rules need the point type map from GetPoints; AddAccessControlRuleToEmployee
                    // reports and drops any rule it cannot resolve.
                    if (person.Rules.Count > 0)
                    {
                        foreach (AccessControlRule rule in person.Rules)
                        {
                            AddAccessControlRuleToEmployee(rule, employee);
                        }
                    }

                    // If the employee collection is null the employee is never added, yet the
                    // method continues and reports success.
                    ADVCOMAPILib.IAdvEmployees employees = EmployeeManager.GetEmployees();
                    if (employees != null)
                    {
                        employees.Add(employee);
                    }

                    // The image and access groups are applied after the employee has been added to
                    // the collection.
                    if (person.Image != null)
                    {
                        employee.SetCardholderImage(person.Image, ADVCOMAPILib.AdvImageFileType.AdvImageFileTypeJpeg, ADVCOMAPILib.AdvImageType.AdvImageTypeFaceImage);
                    }

                    ADVCOMAPILib.IAdvAccessGroups accessGroups = AccessControlManager.GetAccessGroups();
                    if (person.AccessGroups.Count > 0)
                    {
                        foreach (AccessControlGroup accessGroup in person.AccessGroups)
                        {
                            foreach (ADVCOMAPILib.IAdvAccessGroup g in accessGroups)
                            {
                                if (g.Id.ToString() == accessGroup.ID)
                                {
                                    AccessControlManager.AssignAccessGroupToEmployee(employee, g);
                                }
                            }
                        }
                    }

                    // The server-assigned id is copied back so later SaveChanges or DeletePerson
                    // calls can find this employee.
                    person.ID = employee.get_Property("EmployeeId").ToString();

                    int cardStatus;
                    // An unparsable CardStatus gives 0 from TryParse and so marks the person
                    // valid. A non-zero status leaves IsValid as it was rather than setting it to
                    // false.
                    int.TryParse((employee.get_Property("CardStatus")).ToString(), out cardStatus);
                    if (cardStatus == 0)
                    {
                       person.IsValid = true;
                    }

                    person.OnUpdated();
                    return AccessControlError.CreateErrorOkay();
                }
                catch (ValidationException e)
                {
                    return new AccessControlError(GetErrorString(e));
                }
                catch (Exception e)
                {
                    return new AccessControlError(e.ToString());
                }
            }

            return new AccessControlError(true, "EmployeeManager is NULL");
        }

        /// <summary>
        /// Lists every access component of every known type except Unknown, as points whose Type is
        /// the shortened type name. The type map is cleared before anything else, so on failure or
        /// without a reader it stays empty until the next successful call.
        /// </summary>
        public override Tuple<AccessControlError, List<AccessControlPoint>> GetPoints()
        {
            _pointTypesMap.Clear();

            if (AccessComponentReader != null)
            {
                List<AccessControlPoint> result = new List<AccessControlPoint>();

                try
                {
                    // Enumerating the enum values makes one GetComponents call per component type.
                    foreach (ADVCOMAPILib.AdvAccessComponentType type in Enum.GetValues(typeof(ADVCOMAPILib.AdvAccessComponentType)))
                    {
                        if (type == ADVCOMAPILib.AdvAccessComponentType.AdvAccessComponentTypeUnknown)
                        {
                            continue;
                        }

                        foreach (ADVCOMAPILib.IAdvAccessComponent comp in AccessComponentReader.GetComponents(null, type))
                        {
                            AccessControlPoint point = new AccessControlPoint
                            {
                                Name = comp.Name,
                                ID = comp.Id.ToString()
                            };

                            ADVCOMAPILib.AdvAccessComponentType compType = comp.type;
                            string shortType = GetShortenedPointType(compType.ToString());
                            point.Type = shortType;

                            // The map keeps the first full type name seen for each short name; two
                            // types ending in the same segment would share the first one's entry.
                            if (!_pointTypesMap.ContainsKey(point.Type))
                                _pointTypesMap.Add(point.Type, comp.type.ToString());
                            result.Add(point);
                        }
                    }

                    return new Tuple<AccessControlError, List<AccessControlPoint>>(AccessControlError.CreateErrorOkay(), result);
                }
                catch (ValidationException e)
                {
                    return new Tuple<AccessControlError, List<AccessControlPoint>>(new AccessControlError(GetErrorString(e)), null);
                }
                catch (Exception e)
                {
                    return new Tuple<AccessControlError, List<AccessControlPoint>>(new AccessControlError(e.ToString()), null);
                }
            }

            return new Tuple<AccessControlError, List<AccessControlPoint>>(new AccessControlError(true, "AccessComponentReader is NULL"), null);
        }

        /// <summary>
        /// Returns the part after the last underscore, for example "Type_Door" becomes "Door"; a
        /// name without an underscore is returned unchanged.
        /// </summary>
        private string GetShortenedPointType(string type)
        {
            string[] tokens = type.Split('_');
            if (tokens.Length == 0)
                return type;
            return tokens[tokens.Length - 1];
        }

        public override Tuple<AccessControlError, List<AccessControlWorkgroup>> GetWorkgroups()
        {
            if (EmployeeManager != null)
            {
                try
                {
                    List<AccessControlWorkgroup> result = new List<AccessControlWorkgroup>();

                    foreach (ADVCOMAPILib.IAdvWorkgroup workgroup in EmployeeManager.GetWorkgroups())
                    {
                        AccessControlWorkgroup aWorkgroup = new AccessControlWorkgroup
                        {
                            Name = workgroup.Name,
                            ID = workgroup.Id.ToString()
                        };

                        result.Add(aWorkgroup);
                    }

                    return new Tuple<AccessControlError, List<AccessControlWorkgroup>>(AccessControlError.CreateErrorOkay(), result);
                }
                catch (ValidationException e)
                {
                    return new Tuple<AccessControlError, List<AccessControlWorkgroup>>(new AccessControlError(GetErrorString(e)), null);
                }
                catch (Exception e)
                {
                    return new Tuple<AccessControlError, List<AccessControlWorkgroup>>(new AccessControlError(e.ToString()), null);
                }
            }

            return new Tuple<AccessControlError, List<AccessControlWorkgroup>>(new AccessControlError("EmployeeManager is NULL"), null);
        }

        /// <summary>
        /// Does nothing when there are no subscribers. For example, method "X" and error "E" give
        /// "[X] : E".
        /// </summary>
        private void FireErrorOccurred(string methodName, string error)
        {
            if (ErrorOccurred != null)
            {
                string msg = "[" + methodName + "] : " + error;
                ErrorOccurred(this, msg);
            }
        }

        /// <summary>
        /// Joins the exception's codes, each followed by "; ", so two codes A and B give "A; B; ".
        /// A null exception or one without codes gives an empty string.
        /// </summary>
        private static string GetErrorString(ValidationException exception)
        {
            if (exception != null)
            {
                string result = "";

                foreach (ErrorCodeEnum code in exception.Codes)
                {
                    result += code.ToString() + "; ";
                }

                return result;
            }

            return string.Empty;
        }

        /// <summary>
        /// Maps each credential profile to a token profile with its Name and Id as text; errors
        /// return a null list.
        /// </summary>
        public override Tuple<AccessControlError, List<AccessControlTokenProfile>> GetTokenProfiles()
        {
            if (EmployeeManager != null)
            {
                try
                {
                    List<AccessControlTokenProfile> result = new List<AccessControlTokenProfile>();

                    foreach (ADVCOMAPILib.IAdvCredentialProfile profile in EmployeeManager.FetchCredentialProfiles())
                    {
                        AccessControlTokenProfile aProfile = new AccessControlTokenProfile
                        {
                            Name = profile.Name,
                            ID = profile.Id.ToString()
                        };

                        result.Add(aProfile);
                    }

                    return new Tuple<AccessControlError, List<AccessControlTokenProfile>>(AccessControlError.CreateErrorOkay(), result);
                }
                catch (ValidationException e)
                {
                    return new Tuple<AccessControlError, List<AccessControlTokenProfile>>(new AccessControlError(GetErrorString(e)), null);
                }
                catch (Exception e)
                {
                    return new Tuple<AccessControlError, List<AccessControlTokenProfile>>(new AccessControlError(e.ToString()), null);
                }
            }

            return new Tuple<AccessControlError, List<AccessControlTokenProfile>>(new AccessControlError("EmployeeManager is  NULL"), null);
        }

        /// <summary>
        /// Builds a person from the employee's named properties, credentials, access group,
        /// workgroups, access rules, license plates and face image. Dates that fail to parse become
        /// DateTime.MinValue, so two failed dates give a year difference of 0 and AlwaysValid
        /// false.
        /// </summary>
        private AccessControlPerson ConvertEmployee(ADVCOMAPILib.IAdvEmployee employee)
        {
            if (employee != null)
            {
                // The person is created with this system as its owner.
                AccessControlPerson result = new AccessControlPerson(this)
                {
                    IsEnabled = !(bool)employee.get_Property("Void"),
                    FirstName = employee.get_Property("FirstName").ToString(),
                    LastName = employee.get_Property("LastName").ToString(),
                    ID = employee.get_Property("EmployeeId").ToString()
                };

                DateTime start;
                DateTime.TryParse(employee.get_Property("StartDate").ToString(), out start);
                result.ValidFrom = start;
                DateTime end;
                DateTime.TryParse(employee.get_Property("EndDate").ToString(), out end);
                result.ValidTo = end;
                // A span of 100 or more years marks the person as always valid, matching the
                // 100-year end that UpdateFixedProperties writes. A span of 99 years stays not
                // always valid.
                result.AlwaysValid = (end.Year - start.Year) >= 100;

                DateTime dateOfBirth;
                DateTime.TryParse(employee.get_Property("DateOfBirth").ToString(), out dateOfBirth);
                result.DateOfBirth = dateOfBirth;

                int cardStatus;
                int.TryParse((employee.get_Property("CardStatus")).ToString(), out cardStatus);
                // A card status of 0, including an unparsable value, marks the person valid.
                result.IsValid = cardStatus == 0;
                result.Address = employee.get_Property("Address").ToString();
                result.PhoneNumber = employee.get_Property("PhoneNumber").ToString();
                result.MobileNumber = employee.get_Property("MobileNumber").ToString();
                result.PagerNumber = employee.get_Property("PagerNumber").ToString();
                result.EmailAddress = employee.get_Property("EmailAddress").ToString();

                foreach (ADVCOMAPILib.IAdvCredential cred in employee.Credentials)
                {
                    AccessControlToken token = ConvertCredential(cred);
                    if (token != null)
                    {
                        result.AccessTokens.Add(token);
                    }
                }

                //profile
                if (employee.AccessGroup != null)
                {
                    AccessControlGroup accessGroup = new AccessControlGroup
                    {
                        Name = employee.AccessGroup.Name,
                        ID = employee.AccessGroup.Id.ToString()
                    };

                    result.AccessGroups.Add(accessGroup);
                }

                foreach (ADVCOMAPILib.IAdvWorkgroup wg in employee.Workgroups)
                {
                    AccessControlWorkgroup workgroup = new AccessControlWorkgroup
                    {
                        Name = wg.Name,
                        ID = wg.Id.ToString()
                    };

                    result.Workgroups.Add(workgroup);
                }

                // Rules are read by index; each non-elevator rule is converted with ConvertRule,
                // whose point lookup depends on _points having been filled by GetPersons.
                ADVCOMAPILib.IAdvAccessPolicy policies = employee.AccessPolicy;
                if (policies != null)
                {
                    for (int i = 0; i < policies.Count; i++)
                    {
                        ADVCOMAPILib.AdvAccessRule rule = policies.Get(i);

                        //Ignore all access-rules on elevator-level
                        if (rule.resourceType == ADVCOMAPILib.AdvAccessRuleType.AdvAccessRuleTypeElevatorLevel)
                            continue;

                        AccessControlRule aRule = ConvertRule(rule);
                        result.Rules.Add(aRule);
                    }
                }

                //licence plates
                if ((employee.get_Property("CarRego1")).ToString() != "")
                {
                    AccessControlLicensePlate rego1 = new AccessControlLicensePlate
                    {
                        Text = employee.get_Property("CarRego1").ToString()
                    };
                    result.LicensePlates.Add(rego1);
                }
                if ((employee.get_Property("CarRego2")).ToString() != "")
                {
                    AccessControlLicensePlate rego2 = new AccessControlLicensePlate
                    {
                        Text = employee.get_Property("CarRego2").ToString()
                    };
                    result.LicensePlates.Add(rego2);
                }

                result.Image = employee.GetCardholderImage(ADVCOMAPILib.AdvImageType.AdvImageTypeFaceImage);

                return result;
            }

            return null;
        }

        /// <summary>
        /// Dates are truncated to midnight, and the 100-year rule for AlwaysValid is the same one
        /// used for persons and rules. The card number becomes the token ID, which is the key
        /// SaveChanges matches tokens on.
        /// </summary>
        private AccessControlToken ConvertCredential(ADVCOMAPILib.IAdvCredential credential)
        {
            AccessControlToken result = new AccessControlToken
            {
                IsActive = credential.Active,
                ValidFrom = credential.StartDate.Date,
                ValidTo = credential.EndDate.Date
            };
            result.AlwaysValid = (result.ValidTo.Year - result.ValidFrom.Year) >= 100;
            result.ID = credential.CardNumber;

            return result;
        }

        /// <summary>
        /// Builds a new credential for a token; every failure is reported through ErrorOccurred and
        /// gives null, which callers skip. The credential is always created active.
        /// </summary>
        private ADVCOMAPILib.IAdvCredential ConvertAccessControlToken(AccessControlPerson person, AccessControlToken token)
        {
            if (EmployeeManager != null)
            {
                try
                {
                    ADVCOMAPILib.IAdvCredential credential = EmployeeManager.CredentialFactory.CreateCredential();
                    credential.Active = true;
                    credential.CardNumber = token.ID;
                    credential.StartDate = token.ValidFrom.Date;
                    if (token.AlwaysValid)
                    {
                        // Always-valid tokens use ValidFrom plus 100 years passed with the
                        // person's ValidTo to TimeConversion.Minimum, the same as when an existing
                        // credential is updated.
                        credential.EndDate = TimeConversion.Minimum(token.ValidFrom.AddYears(100), person.ValidTo);
                    }
                    else
                    {
                        credential.EndDate = token.ValidTo;
                    }

                    credential.PINNumber = token.Password;

                    ADVCOMAPILib.IAdvCredentialProfiles existingProfiles = EmployeeManager.FetchCredentialProfiles();
                    // The token's profile is matched by Id string but stored by profile name. If
                    // no profile matches, CredentialProfile is left unset; a token without a
                    // profile throws here and takes the general catch.
                    foreach (ADVCOMAPILib.IAdvCredentialProfile profile in existingProfiles)
                    {
                        int id = profile.Id;
                        if (id.ToString().Equals(token.Profile.ID))
                        {
                            credential.CredentialProfile = profile.Name;
                        }
                    }

                    return credential;
                }
                catch (ValidationException e)
                {
                    string error = GetErrorString(e);
                    FireErrorOccurred("ConvertAccessControlToken", error);
                    return null;
                }
                catch (Exception e)
                {
                    FireErrorOccurred("ConvertAccessControlToken", e.ToString());
                    return null;
                }
            }

            FireErrorOccurred("ConvertAccessControlToken", "EmployeeManager is NULL");
            return null;
        }

        /// <summary>
        /// The rule type goes through the same last-segment shortening as point types. Point is
        /// null when the rule's resource id is not in _points, for example when GetPoints failed or
        /// was never called.
        /// </summary>
        private AccessControlRule ConvertRule(ADVCOMAPILib.AdvAccessRule sipassRule)
        {
            AccessControlRule result = new AccessControlRule
            {
                ID = sipassRule.Id.ToString(),
                Name = sipassRule.resourceName,
                ValidFrom = sipassRule.start,
                ValidTo = sipassRule.end,
                Type = GetShortenedPointType(sipassRule.resourceType.ToString())
            }; 
            result.AlwaysValid = (result.ValidTo.Year - result.ValidFrom.Year) >= 100;

            AccessControlPoint point = _points.Find((item) => { return item.ID == sipassRule.resourceId.ToString(); });
            result.Point = point;

            return result;
        }

        /// <summary>
        /// Turns a rule into an access policy entry. Any lookup step that fails (type not in the
        /// map, unparsable or Unknown type, no component with that Id) silently adds nothing, and
        /// exceptions are only reported through ErrorOccurred, so callers cannot tell whether the
        /// rule was added.
        /// </summary>
        private void AddAccessControlRuleToEmployee(AccessControlRule rule, ADVCOMAPILib.IAdvEmployee employee)
        {
            try
            {
                if (AccessControlManager != null)
                {
                    string sipassType;
                    // The short type stored on the point is mapped back to the full enum name
                    // through the map built by GetPoints, so this only works after GetPoints has
                    // run.
                    if (_pointTypesMap.TryGetValue(rule.Point.Type, out sipassType))
                    {
                        ADVCOMAPILib.AdvAccessComponentType type;
                        if (Enum.TryParse<ADVCOMAPILib.AdvAccessComponentType>(sipassType, out type))
                        {
                            if (type != ADVCOMAPILib.AdvAccessComponentType.AdvAccessComponentTypeUnknown)
                            {
                                // Filters components of that type on Id equal to the point's
                                // numeric ID; a non-numeric ID throws and is reported through
                                // ErrorOccurred.
                                ADVCOMAPILib.IAdvFilter filter = _server.Common.CreateFilter();
                                filter.Add(new ADVCOMAPILib.AdvFilterEntry { op = ADVCOMAPILib.ComparisonOperator.CO_EQUAL, propertyName = "Id", value = int.Parse(rule.Point.ID) });

                                ADVCOMAPILib.IAdvAccessComponentCollection aComponents = AccessComponentReader.GetComponents(filter, type);
                                if (aComponents.Count > 0)
                                {
                                    DateTime end = rule.ValidTo;
                                    // An always-valid rule ends 100 years after ValidFrom, which
                                    // ConvertRule reads back as AlwaysValid.
                                    if (rule.AlwaysValid)
                                    {
                                        end = rule.ValidFrom;
                                        end = end.AddYears(100);
                                    }

                                    // Only the first matching component is used.
                                    employee.AccessPolicy.AddAccessComponent((ADVCOMAPILib.IAdvAccessComponent)aComponents[0], rule.ValidFrom, end, 1);
                                }
                            }
                        }
                    }
                }
            }
            catch (ValidationException e)
            {
                string error = GetErrorString(e);
                FireErrorOccurred("AddAccessControlRuleToEmployee", error);
            }
            catch (Exception e)
            {
                FireErrorOccurred("AddAccessControlRuleToEmployee", e.ToString());
            }
        }

        #endregion Methods
    }
}
