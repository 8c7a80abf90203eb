/*
 * Adapts a COM access-control API, reached through an AdvSession and its IAdvServer, to the
 * AccessControlSystem base. It converts employees, credentials, workgroups, access groups, access
 * components and access-policy rules to and from the base's person, token, workgroup, group, point
 * and rule types. Connect opens and logs on a session and caches its server, and the private
 * manager properties read from that server on every access. GetPoints fills PointTypesMap, and
 * GetPersons also copies the points into Points; ConvertRule needs Points and
 * AddAccessControlRuleToEmployee needs PointTypesMap, so rules only resolve after points have been
 * loaded. Public methods report failure through the AccessControlError they return, while private
 * helpers that return null or nothing report through the ErrorOccurred event.
 */
using ADVCOMAPILib;
using Siemens.SiPass.Exception;
using System;
using System.Collections.Generic;
using SolneDor.Base;

namespace SolneDor.Controls
{
    /// <summary>
    /// Holds one session and one server per instance. Every operation relies on Connect or
    /// SetServer having set Server; without it the manager properties yield null, and operations
    /// either return a "NULL" error or catch the resulting exception.
    /// </summary>
    public class SiPassAccessControlSystem : AccessControlSystem
    {
        #region MEMBERS

        /// <summary>
        /// Points copied in by GetPersons from a successful GetPoints call; ConvertRule looks up
        /// each rule's point here by ID. A failed refresh keeps the previous contents, and an empty
        /// list leaves every converted rule's Point null.
        /// </summary>
        private List<AccessControlPoint> Points = new List<AccessControlPoint>();
        /// <summary>
        /// Maps a shortened point type (the last underscore-separated segment of the component type
        /// name) to the full enum name it came from. GetPoints rebuilds it and
        /// AddAccessControlRuleToEmployee reads it to turn a point type back into an
        /// AdvAccessComponentType. When two full names share a last segment, only the first one
        /// seen is kept.
        /// </summary>
        private Dictionary<string, string> PointTypesMap = new Dictionary<string, string>();
        /// <summary>
        /// Session opened by Connect; Disconnect keeps the reference, so the next Connect
        /// disconnects it again before replacing it.
        /// </summary>
        private AdvSession Session;
        /// <summary>
        /// Server from the logged-on session or from SetServer; every manager property returns null
        /// while it is null.
        /// </summary>
        private IAdvServer Server;

        #endregion MEMBERS

        /// <summary>
        /// Signature for errors raised by helpers that cannot return an AccessControlError; the
        /// string arrives already formatted by FireErrorOccurred.
        /// </summary>
        public delegate void ErrorOccurredEventHandler(object sender, string error);

        public event ErrorOccurredEventHandler ErrorOccurred;

        #region PROPERTIES

        /// <summary>
        /// Reads the manager from Server on each access. Unlike the other manager properties, a
        /// failure while reading it is reported through ErrorOccurred and turned into null, so
        /// callers see the same null as when no server is set. Each access may raise the event
        /// again.
        /// </summary>
        private IAdvEmployeeManager EmployeeManager
        {
            get
            {
                if (Server != null)
                {
                    try
                    {
                        return Server.EmployeeManager;
                    }
                    catch (Exception e)
                    {
                        FireErrorOccurred("GetEmployeeManager", e.ToString());
                        return null;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Returns null when no server is set; exceptions thrown while reading the manager pass
        /// through to the caller unchanged. The two properties below follow the same pattern.
        /// </summary>
        private IAdvAccessGroupManager AccessGroupManager
        {
            get
            {
                if (Server != null)
                {
                    return Server.AccessGroupManager;
                }
                else
                    return null;
            }
        }

        private IAdvAccessControlManager AccessControlManager
        {
            get
            {
                if (Server != null)
                {
                    return Server.AccessControlManager;
                }
                else
                {
                    return null;
                }
            }
        }

        private IAdvAccessComponentReader AccessComponentReader
        {
            get
            {
                if (Server != null)
                {
                    return Server.AccessComponentReader;
                }
                else
                {
                    return null;
                }
            }
        }

        #endregion PROPERTIES

        #region METHODS

        /// <summary>
        /// Sets Name from a fixed prefix, the server and the port joined with underscores (server
        /// srv1 and port 4000 end in "_srv1_4000"); the port is used for nothing else. It then
        /// replaces any existing session with a new one, connects, logs on with the Username and
        /// Password members and caches the session's server. Any exception leaves IsConnected false
        /// and returns the full exception text. An empty server name fails without touching the
        /// existing session.
        /// </summary>
        public override AccessControlError Connect(String server, int port)
        {
            Name = "SiPass_" + server + "_" + port;

            try
            {
                if (server != String.Empty)
                {
                    // The previous session is only disconnected here, not logged off, before a
                    // fresh one replaces it.
                    if (Session != null)
                    {
                        Session.Disconnect();
                    }
                    Session = new AdvSessionClass();
                    Session.ServerName = server;
                    Session.Connect();
                    Session.Logon(Username, Password, 0, Int32.MinValue);
                    // Server is read only after Connect and Logon have both succeeded, so
                    // IsConnected becomes true only on a logged-on session.
                    Server = Session.Server;
                    IsConnected = true;
                    return new AccessControlError();
                }
                else
                {
                    IsConnected = false;
                    return new AccessControlError(true, "Server name is empty!");
                }
            }
            catch (Exception e)
            {
                IsConnected = false;
                return new AccessControlError(true, e.ToString());
            }
        }

        /// <summary>
        /// Injects a server without a session. The manager properties work from it, while Session
        /// and IsConnected stay as they were; Disconnect then acts only on a session that Connect
        /// created.
        /// </summary>
        public void SetServer(IAdvServer server)
        {
            Server = server;
        }

        /// <summary>
        /// Calls the base Disconnect first, then logs off and disconnects the session, and reports
        /// success when there is no session. Session and Server keep their references, so the
        /// manager properties do not fall back to null after this call.
        /// </summary>
        public override AccessControlError Disconnect()
        {
            base.Disconnect();

            if (Session != null)
            {
                try
                {
                    Session.Logoff();
                    Session.Disconnect();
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
        /// Refreshes Points first so that ConvertRule can attach points to each person's rules,
        /// then converts every employee. On failure the tuple carries the persons converted so far
        /// rather than null. A null EmployeeManager surfaces as a caught exception whose text
        /// becomes the error. A failed GetPoints is ignored and leaves the previous Points.
        /// </summary>
        public override Tuple<AccessControlError, List<AccessControlPerson>> GetPersons()
        {
            var persons = new List<AccessControlPerson>();
            try
            {
                var pointsResult = GetPoints();
                if (!pointsResult.Item1.IsError)
                {
                    Points.Clear();
                    Points.AddRange(pointsResult.Item2);
                }
                var employees = EmployeeManager.GetEmployees();
                foreach (IAdvEmployee employee in employees)
                {
                    AccessControlPerson person = ConvertEmployee(employee);
                    if (person != null)
                        persons.Add(person);
                }
            }
            catch (ValidationException ex)
            {
                // Validation failures are reported as their concatenated error codes instead of
                // the exception text; the same split is used by every method below.
                string error = GetErrorString(ex);
                return new Tuple<AccessControlError, List<AccessControlPerson>>(new AccessControlError(error), persons);
            }
            catch (Exception e)
            {
                return new Tuple<AccessControlError, List<AccessControlPerson>>(new AccessControlError(e.ToString()), persons);
            }
            return new Tuple<AccessControlError, List<AccessControlPerson>>(AccessControlError.CreateErrorOkay(), persons);
        }

        /// <summary>
        /// Walks every employee and keeps the last one whose EmployeeId text equals id, then
        /// removes it from the employee collection. No match returns a not-found error, and a null
        /// id throws inside the try and returns the exception text.
        /// </summary>
        public override AccessControlError DeletePerson(string id)
        {
            if (EmployeeManager != null)
            {
                try
                {
                    IAdvEmployees employees = EmployeeManager.GetEmployees();
                    IAdvEmployee toDel = null;
                    foreach (IAdvEmployee employee in employees)
                    {

                        if (employee.get_Property("EmployeeId").ToString().Equals(id.ToString()))
                        {
                            toDel = employee;
                        }
                    }
                    if (toDel != null)
                    {
                        employees.Remove(toDel);
                    }
                    else
                    {
                        return new AccessControlError(string.Format("Employee with ID {0} could not be found.", id));
                    }

                    return AccessControlError.CreateErrorOkay();
                }
                catch (Exception e)
                {
                    return new AccessControlError(e.ToString());
                }
            }
            else
                return new AccessControlError(true, "EmployeeManager is NULL");
        }

        /// <summary>
        /// Lists access groups as ID and name pairs, with the ID being the numeric Id as text.
        /// Errors return a null list. The null check runs outside the try, so an exception while
        /// reading the manager leaves this method.
        /// </summary>
        public override Tuple<AccessControlError, List<AccessControlGroup>> GetGroups()
        {
            if (AccessGroupManager != null)
            {
                try
                {
                    // A null filter is passed here; SaveChanges and AddPerson instead list groups
                    // through AccessControlManager.GetAccessGroups and match them by the same Id
                    // text.
                    IAdvAccessGroups accessGroups = AccessGroupManager.GetAccessGroups(null);
                    List<AccessControlGroup> groups = new List<AccessControlGroup>();
                    foreach (IAdvAccessGroup accessGroup in accessGroups)
                    {
                        AccessControlGroup group = new AccessControlGroup();
                        group.ID = accessGroup.Id.ToString();
                        group.Name = accessGroup.Name;
                        groups.Add(group);
                    }
                    return new Tuple<AccessControlError, List<AccessControlGroup>>(AccessControlError.CreateErrorOkay(), groups);
                }
                catch (ValidationException ex)
                {
                    string error = GetErrorString(ex);
                    return new Tuple<AccessControlError, List<AccessControlGroup>>(new AccessControlError(error.ToString()), null);
                }
                catch (Exception e)
                {
                    return new Tuple<AccessControlError, List<AccessControlGroup>>(new AccessControlError(e.ToString()), null);
                }
            }
            else
                return new Tuple<AccessControlError, List<AccessControlGroup>>(new AccessControlError("AccessGroupManager is NULL"), null);
        }

        /// <summary>
        /// Appends each validation code's enum name followed by "; ", so two codes A and B give "A;
        /// B; " with a trailing separator; a null exception gives an empty string.
        /// </summary>
        private static string GetErrorString(ValidationException exception)
        {
            if (exception != null)
            {
                var error = "";
                foreach (ErrorCodeEnum code in exception.Codes)
                {
                    error += code + "; ";
                }
                return error;
            }
            else
                return string.Empty;
        }

        /// <summary>
        /// Static logger created for the type that declares the running method, which in a field
        /// initializer is this class.
        /// </summary>
        private static readonly Logger Log = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Writes a person back onto the employee whose numeric EmployeeId equals person.ID: fixed
        /// properties, credentials, workgroups, access group, policy rules, licence plates and
        /// image. Most of these are set on the employee object and committed by
        /// employee.SaveChanges at the end. An ID that does not parse returns an error naming the
        /// person. When no employee has that ID, OnPersonDeleted is raised for the person before
        /// the not-found error is returned.
        /// </summary>
        public override AccessControlError SaveChanges(AccessControlPerson person)
        {
            if (EmployeeManager != null)
            {
                try
                {
                    int id = -1;
                    // person.ID must be the decimal EmployeeId produced by ConvertEmployee or
                    // AddPerson: "42" looks up employee 42, while "" or "A1" returns the parse
                    // error.
                    if (int.TryParse(person.ID, out id))
                    {
                        IAdvEmployee employee = EmployeeManager.GetEmployeeById(id);
                        if (employee != null)
                        {
                            bool imgChanged = false;
                            employee = UpdateFixedProperties(person, employee);

                            // Tokens are matched to credentials by card number. A match is updated
                            // in place. An unmatched token becomes a new credential through
                            // ConvertAccessControlToken, which reports failures through
                            // ErrorOccurred and returns null, so that token is skipped.
                            foreach (AccessControlToken token in person.AccessTokens)
                            {
                                IAdvCredential credential = null;
                                foreach (IAdvCredential cred in employee.Credentials)
                                {
                                    if (cred.CardNumber == token.ID)
                                    {
                                        credential = cred;
                                        break;
                                    }
                                }
                                if (credential != null)
                                {
                                    // An existing credential takes the token's IsActive, whereas
                                    // ConvertAccessControlToken always makes new ones active. Here
                                    // the start keeps the token's time of day, while new
                                    // credentials start at the date only.
                                    credential.Active = token.IsActive;
                                    DateTime dateTo = token.ValidTo;
                                    // AlwaysValid is stored as an end 100 years after ValidFrom,
                                    // so a start in year Y ends in year Y+100. ConvertCredential
                                    // reads any gap of 100 or more calendar years back as
                                    // AlwaysValid.
                                    if (token.AlwaysValid)
                                    {
                                        dateTo = token.ValidFrom;
                                        dateTo = dateTo.AddYears(100);
                                    }
                                    credential.StartDate = token.ValidFrom;
                                    credential.EndDate = dateTo;
                                    credential.PINNumber = token.Password;
                                }
                                else
                                {
                                    IAdvCredential newCred = ConvertAccessControlToken(token);
                                    if (newCred != null)
                                        employee.Credentials.Add(newCred);
                                }
                            }

                            // Credentials whose card number no longer appears among the person's
                            // tokens are collected first and removed afterwards, so the credential
                            // collection is not changed while it is being enumerated. This runs
                            // after the additions above, so the credentials just created are kept.
                            List<IAdvCredential> toDel = new List<IAdvCredential>();
                            foreach (IAdvCredential credential in employee.Credentials)
                            {
                                if (person.AccessTokens.Find(item => item.ID.Equals(credential.CardNumber)) == null)
                                {
                                    //Der Credential wurde entfernt.
                                    toDel.Add(credential);
                                }
                            }

                            toDel.ForEach(item => {
                                //Access Tokens in SiPass entfernen, die zwischenzeitlich in Nxt entfernt wurden.
                                employee.Credentials.Remove(item);
                            });


                            // Workgroups are rebuilt from scratch: the list is cleared, then each
                            // server workgroup whose Id text equals one of the person's workgroup
                            // IDs is flagged IsAntiPassback and added. Person workgroups with no
                            // matching ID end up missing from the employee.
                            employee.Workgroups.Clear();

                            IAdvWorkgroups workgroups = EmployeeManager.GetWorkgroups();

                            List<AccessControlWorkgroup> toDelWorkgroups = new List<AccessControlWorkgroup>();
                            foreach (AccessControlWorkgroup workgroup in person.Workgroups)
                            {
                                foreach (IAdvWorkgroup advWorkgroup in workgroups)
                                {
                                    if (advWorkgroup.Id.ToString() == workgroup.ID)
                                    {
                                        advWorkgroup.IsAntiPassback = true;
                                        employee.Workgroups.Add(advWorkgroup);

                                    }
                                }
                            }

                            toDelWorkgroups.ForEach(item => {
                                person.Workgroups.Remove(item);
                            });

                            // The employee holds a single AccessGroup. For each person group found
                            // on the server, a different current group is removed before the new
                            // one is assigned, and with several matches the assignments run in
                            // list order. An empty group list removes any current group.
                            IAdvAccessGroups sipassGorups = AccessControlManager.GetAccessGroups();
                            if (person.AccessGroups.Count > 0)
                            {
                                foreach (AccessControlGroup group in person.AccessGroups)
                                {
                                    foreach (IAdvAccessGroup advGroup in sipassGorups)
                                    {
                                        if (advGroup.Id.ToString() == group.ID)
                                        {
                                            if (employee.AccessGroup != null && advGroup.Id != employee.AccessGroup.Id)
                                            {
                                                AccessControlManager.RemoveAccessGroupFromEmployee(employee);
                                            }
                                            AccessControlManager.AssignAccessGroupToEmployee(employee, advGroup);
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

                            // The access policy is cleared in both branches and then rebuilt rule
                            // by rule. AddAccessControlRuleToEmployee adds nothing for a rule
                            // whose point type is absent from PointTypesMap, so GetPoints must
                            // have run on this instance for rules to be kept through a save.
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

                            // Only the first two plates are written, to CarRego1 and CarRego2.
                            // With one plate CarRego2 keeps its previous value, and a null list
                            // leaves both unchanged.
                            if(person.LicensePlates != null)
                            {
                                if(person.LicensePlates.Count > 0)
                                {
                                    employee.set_Property("CarRego1", person.LicensePlates[0].Text);
                                }
                                if(person.LicensePlates.Count > 1)
                                {
                                    employee.set_Property("CarRego2", person.LicensePlates[1].Text);
                                }
                            }
                            #region IMAGE
                            // The image is passed as a JPEG portrait on every save, whatever
                            // person.Image holds.
                            employee.SetCardholderImage(person.Image, AdvImageFileType.AdvImageFileTypeJpeg, AdvImageType.AdvImageTypePortrait);
                            if (imgChanged)
                                person.OnUpdated();
                            #endregion IMAGE

                            // Commits the employee; an exception here or in any earlier step is
                            // caught below, and no step after it runs.
                            employee.SaveChanges();

                            return AccessControlError.CreateErrorOkay();
                        }
                        OnPersonDeleted(person);
                        return new AccessControlError(string.Format("Employee with ID {0} not found", id));
                    }
                    else
                    {
                        return new AccessControlError(string.Format("Failed to parse ID for person with name {0},{1} and ID {2}", person.LastName, person.FirstName, person.ID));
                    }
                }
                catch (ValidationException ex)
                {
                    string error = GetErrorString(ex);
                    return new AccessControlError(error);
                }
                catch (Exception e)
                {
                    return new AccessControlError(e.ToString());
                }
            }
            else
                return new AccessControlError(true, "EmployeeManager is NULL");
        }

        /// <summary>
        /// Copies the person's scalar fields onto the employee and returns the same object. Name,
        /// phone, mobile, email and address are written only when they differ from the empty
        /// string, so blank values keep the server's values. Void is the inverse of IsEnabled, and
        /// APBExclusion is set to true on every call.
        /// </summary>
        private IAdvEmployee UpdateFixedProperties(AccessControlPerson source, IAdvEmployee destination)
        {
            destination.set_Property("Void", !source.IsEnabled);
            if (source.FirstName != string.Empty)
                destination.set_Property("FirstName", source.FirstName);
            if (source.LastName != string.Empty)
                destination.set_Property("LastName", source.LastName);
            
                // An AlwaysValid person gets an end 100 years after ValidFrom, which
                // ConvertEmployee turns back into AlwaysValid. The start properties get the date
                // only, while the end properties keep ValidTo's time, or ValidFrom's time when
                // AlwaysValid.
                DateTime dateTo = source.ValidTo;
            if (source.AlwaysValid)
            {
                dateTo = source.ValidFrom;
                dateTo = dateTo.AddYears(100);
            }
            destination.set_Property("StartDate", source.ValidFrom.Date);
            destination.set_Property("StartDateTime", source.ValidFrom.Date);
            destination.set_Property("EndDate", dateTo);
            destination.set_Property("EndDateTime", dateTo);
            
            // The birth date is written as a short date string in the current culture and read
            // back by ConvertEmployee with DateTime.TryParse, which also uses the current culture.
            destination.set_Property("DateOfBirth", source.DateOfBirth.Date.ToShortDateString());

            if (source.PhoneNumber != string.Empty)
                destination.set_Property("PhoneNumber", source.PhoneNumber);
            if (source.MobileNumber != string.Empty)
                destination.set_Property("MobileNumber", source.MobileNumber);
            if (source.EmailAddress != string.Empty)
                destination.set_Property("EmailAddress", source.EmailAddress);
            if (source.Address != string.Empty)
                destination.set_Property("Address", source.Address);

            //damit werden die workgroups auch aktiv
            destination.set_Property("APBExclusion", true);
            return destination;
        }

        /// <summary>
        /// Builds a new employee with the same steps SaveChanges uses to update one. It adds the
        /// employee to the employee collection, then sets the image and access groups and copies
        /// the resulting EmployeeId back into person.ID. As in SaveChanges, rules need
        /// PointTypesMap from GetPoints, and tokens that fail to convert are skipped after an
        /// ErrorOccurred report.
        /// </summary>
        public override AccessControlError AddPerson(AccessControlPerson person)
        {
            if (EmployeeManager != null)
            {
                try
                {
                    IAdvEmployee employee = EmployeeManager.CreateNewEmployee();

                    employee = UpdateFixedProperties(person, employee);

                    IAdvWorkgroups workgroups = EmployeeManager.GetWorkgroups();

                    List<AccessControlWorkgroup> toDel = new List<AccessControlWorkgroup>();
                    foreach (AccessControlWorkgroup workgroup in person.Workgroups)
                    {
                        foreach (IAdvWorkgroup advWorkgroup in workgroups)
                        {
                            if (advWorkgroup.Id.ToString() == workgroup.ID)
                            {
                                advWorkgroup.IsAntiPassback = true;
                                employee.Workgroups.Add(advWorkgroup);
                            }
                        }
                    }

                    toDel.ForEach(item => {
                        person.Workgroups.Remove(item);
                    });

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

                    foreach (AccessControlToken token in person.AccessTokens)
                    {
                        IAdvCredential credential = ConvertAccessControlToken(token);
                        if (credential != null)
                            employee.Credentials.Add(credential);
                    }

                    if (person.Rules.Count > 0)
                    {
                        foreach (AccessControlRule rule in person.Rules)
                        {
                            AddAccessControlRuleToEmployee(rule, employee);
                        }
                    }

                    // The employee is added to the collection before the image and access groups
                    // are applied; a null collection skips the add without an error.
                    IAdvEmployees employees = EmployeeManager.GetEmployees();
                    if (employees != null)
                    {
                        employees.Add(employee);
                    }
                    if (person.Image != null)
                    {
                        employee.SetCardholderImage(person.Image, AdvImageFileType.AdvImageFileTypeJpeg, AdvImageType.AdvImageTypePortrait);
                    }

                    // Each person group whose ID matches a server access group's Id text is
                    // assigned; unlike SaveChanges, no removal step runs first.
                    IAdvAccessGroups sipassGorups = AccessControlManager.GetAccessGroups();
                    if (person.AccessGroups.Count > 0)
                    {
                        foreach (AccessControlGroup group in person.AccessGroups)
                        {
                            foreach (IAdvAccessGroup advGroup in sipassGorups)
                            {
                                if (advGroup.Id.ToString() == group.ID)
                                {
                                    AccessControlManager.AssignAccessGroupToEmployee(employee, advGroup);
                                }
                            }
                        }

                    }

                    // person.ID takes whatever EmployeeId holds after the steps above; SaveChanges
                    // and DeletePerson later find the employee by this value.
                    person.ID = employee.get_Property("EmployeeId").ToString();

                    // IsValid is set to true only when CardStatus parses to 0; any other value
                    // leaves the person's IsValid as it was. person.OnUpdated then runs before
                    // each successful return.
                    int status = -1;
                    int.TryParse(employee.get_Property("CardStatus").ToString(), out status);
                    if(status == 0)
                    {
                        person.IsValid = true;
                    }

                    person.OnUpdated();

                    return AccessControlError.CreateErrorOkay();
                }
                catch (ValidationException ex)
                {
                    string error = GetErrorString(ex);
                    return new AccessControlError(error);
                }
                catch (Exception e)
                {
                    return new AccessControlError(e.ToString());
                }
            }
            else
                return new AccessControlError(true, "EmployeeManager is NULL");
        }

        /// <summary>
        /// Queries every AdvAccessComponentType except None and turns each returned component into
        /// a point whose Type is the shortened type name. PointTypesMap is cleared first and
        /// rebuilt alongside, so after a failure it holds only the types seen before the failure,
        /// and when the reader is null it stays empty.
        /// </summary>
        public override Tuple<AccessControlError,List<AccessControlPoint>> GetPoints()
        {
            PointTypesMap.Clear();
            if (AccessComponentReader != null)
            {
                List<AccessControlPoint> points = new List<AccessControlPoint>();
                try
                {

                    var values = System.Enum.GetValues(typeof(AdvAccessComponentType));
                    foreach (AdvAccessComponentType type in values)
                    {
                        if (type != AdvAccessComponentType.AdvAccessComponentTypeNone)
                        {
                            IAdvAccessComponentCollection components = AccessComponentReader.GetComponents(null, type);

                            foreach (IAdvAccessComponent component in components)
                            {
                                AccessControlPoint point = new AccessControlPoint();
                                point.Name = component.Name;
                                point.ID = component.Id.ToString();
                                var saveType = GetShortenedPointType(component.type.ToString());
                                point.Type = saveType;

                                if(!PointTypesMap.ContainsKey(point.Type))
                                {
                                    PointTypesMap.Add(point.Type, component.type.ToString());                                  
                                }
                                
                                points.Add(point);
                            }
                        }
                    }
                    return new Tuple<AccessControlError,List<AccessControlPoint>>(AccessControlError.CreateErrorOkay(), points);
                }
                catch (ValidationException ex)
                {
                    string error = GetErrorString(ex);
                    return new Tuple<AccessControlError, List<AccessControlPoint>>(new AccessControlError(error), null);
                }
                catch (Exception e)
                {
                    return new Tuple<AccessControlError, List<AccessControlPoint>>(new AccessControlError(e.ToString()), null);
                }
            }
            else
                return new Tuple<AccessControlError, List<AccessControlPoint>>(new AccessControlError(true, "AccessComponentReader is NULL"), null);
        }

        /// <summary>
        /// Returns the part after the last underscore: "A_B_C" gives "C", and a name without
        /// underscores comes back whole because Split then yields one element. ConvertRule uses the
        /// same shortening for rule resource types.
        /// </summary>
        private string GetShortenedPointType(string type)
        {
            string[] texts = type.Split(new char[] { '_' });
            if (texts.Length > 0)
            {
                string text = texts[texts.Length - 1];
                return text;
            }
            else
                return type;
        }

        /// <summary>
        /// Lists server workgroups as ID and name pairs, with the ID being the numeric Id as text;
        /// SaveChanges and AddPerson match person workgroups against the same text.
        /// </summary>
        public override Tuple<AccessControlError,List<AccessControlWorkgroup>> GetWorkgroups()
        {
            if (EmployeeManager != null)
            {
                try
                {
                    List<AccessControlWorkgroup> toReturn = new List<AccessControlWorkgroup>();
                    IAdvWorkgroups workgroups = EmployeeManager.GetWorkgroups();
                    foreach (IAdvWorkgroup workgroup in workgroups)
                    {
                        AccessControlWorkgroup awg = new AccessControlWorkgroup();
                        awg.Name = workgroup.Name;
                        awg.ID = workgroup.Id.ToString();
                        toReturn.Add(awg);
                    }
                    return new Tuple<AccessControlError,List<AccessControlWorkgroup>>(AccessControlError.CreateErrorOkay(), toReturn);
                }
                catch (ValidationException ex)
                {
                    string error = GetErrorString(ex);
                    return new Tuple<AccessControlError, List<AccessControlWorkgroup>>(new AccessControlError(error), null);
                }
                catch (Exception e)
                {
                    return new Tuple<AccessControlError, List<AccessControlWorkgroup>>(new AccessControlError(e.ToString()), null);
                }
            }
            else
                return new Tuple<AccessControlError, List<AccessControlWorkgroup>>(new AccessControlError("EmployeeManager is NULL"), null);
        }

        /// <summary>
        /// Formats "[method] : error" and raises ErrorOccurred; with no subscribers the error is
        /// dropped. For example, ("ConvertAccessControlToken", "EmployeeManager is NULL") yields
        /// "[ConvertAccessControlToken] : EmployeeManager is NULL".
        /// </summary>
        private void FireErrorOccurred(String methodName, String error)
        {
            if (ErrorOccurred != null)
            {
                String message = String.Format("[{0}] : {1}", methodName, error);
                ErrorOccurred(this, message);
            }
        }

        /// <summary>
        /// Lists credential profiles as ID and name pairs; ConvertAccessControlToken matches a
        /// token's Profile.ID against the same Id text.
        /// </summary>
        public override Tuple<AccessControlError,List<AccessControlTokenProfile>> GetTokenProfiles()
        {
            if (EmployeeManager != null)
            {
                try
                {
                    List<AccessControlTokenProfile> toReturn = new List<AccessControlTokenProfile>();
                    IAdvCredentialProfileCollection profiles = EmployeeManager.FetchCredentialProfiles();
                    foreach (IAdvCredentialProfile profile in profiles)
                    {
                        AccessControlTokenProfile acp = new AccessControlTokenProfile();
                        acp.Name = profile.Name;
                        acp.ID = profile.Id.ToString();
                        toReturn.Add(acp);
                    }
                    return new Tuple<AccessControlError,List<AccessControlTokenProfile>>(AccessControlError.CreateErrorOkay(), toReturn);
                }
                catch (ValidationException ex)
                {
                    string error = GetErrorString(ex);
                    return new Tuple<AccessControlError, List<AccessControlTokenProfile>>(new AccessControlError(error), null);
                }
                catch (Exception e)
                {
                    return new Tuple<AccessControlError, List<AccessControlTokenProfile>>(new AccessControlError(e.ToString()), null);
                }
            }
            else
                return new Tuple<AccessControlError, List<AccessControlTokenProfile>>(new AccessControlError("EmployeeManager is  NULL"), null);
        }

        /// <summary>
        /// Builds a person from the employee's properties, credentials, single access group,
        /// workgroups, non-workgroup policy rules, plates and portrait image. Null input gives
        /// null, which GetPersons skips. Properties are read with ToString and Void is cast to
        /// bool, so a null or non-bool value throws and sends the whole GetPersons call into its
        /// catch.
        /// </summary>
        private AccessControlPerson ConvertEmployee(IAdvEmployee employee)
        {
            if (employee != null)
            {
                AccessControlPerson erg = new AccessControlPerson(this);
                erg.IsEnabled = !(bool)employee.get_Property("Void");
                erg.FirstName = employee.get_Property("FirstName").ToString();
                erg.LastName = employee.get_Property("LastName").ToString();
                erg.ID = employee.get_Property("EmployeeId").ToString();

                // A date that does not parse leaves DateTime.MinValue, the value TryParse assigns
                // on failure.
                DateTime validFrom;
                DateTime.TryParse(employee.get_Property("StartDate").ToString(), out validFrom);
                erg.ValidFrom = validFrom;

                DateTime validTo;
                DateTime.TryParse(employee.get_Property("EndDate").ToString(), out validTo);
                erg.ValidTo = validTo;
                // AlwaysValid is derived from calendar years only: years Y and Y+100 give a gap of
                // 100 and count, matching the 100-year end written by UpdateFixedProperties.
                if(validTo.Year - validFrom.Year >= 100)
                {
                    erg.AlwaysValid = true;
                }
                else
                {
                    erg.AlwaysValid = false;
                }

                DateTime dateOfBirth;
                DateTime.TryParse(employee.get_Property("DateOfBirth").ToString(), out dateOfBirth);
                erg.DateOfBirth = dateOfBirth;

                // Only a CardStatus that parses to 0 makes the person valid; anything else,
                // including text that does not parse, gives false.
                int validation = -1;
                int.TryParse(employee.get_Property("CardStatus").ToString(), out validation);
                if(validation == 0)
                {
                    erg.IsValid = true;
                }
                else
                { 
                    erg.IsValid = false;
                }
                erg.Address = employee.get_Property("Address").ToString();
                erg.PhoneNumber = employee.get_Property("PhoneNumber").ToString();
                erg.MobileNumber = employee.get_Property("MobileNumber").ToString();
                erg.EmailAddress = employee.get_Property("EmailAddress").ToString();


                // Each credential becomes a token carrying the card number, the active flag,
                // date-only validity and AlwaysValid; the PIN and profile are not read back.
                foreach (IAdvCredential credential in employee.Credentials)
                {
                    AccessControlToken token = ConvertCredential(credential);
                    if (token != null)
                        erg.AccessTokens.Add(token);
                }

                // The employee has at most one AccessGroup, so the person's list gets zero or one
                // group here, although SaveChanges accepts several.
                if (employee.AccessGroup != null)
                {
                    AccessControlGroup group = new AccessControlGroup();
                    group.Name = employee.AccessGroup.Name;
                    group.ID = employee.AccessGroup.Id.ToString();
                    erg.AccessGroups.Add(group);
                }

                foreach (IAdvWorkgroup sipassWorkgroup in employee.Workgroups)
                {
                    AccessControlWorkgroup workgroup = new AccessControlWorkgroup();
                    workgroup.Name = sipassWorkgroup.Name;
                    workgroup.ID = sipassWorkgroup.Id.ToString();
                    erg.Workgroups.Add(workgroup);
                }

                IAdvAccessPolicy sipassAccessPolicy = employee.AccessPolicy;

                if (sipassAccessPolicy != null)
                {
                    // Rules whose resource is a workgroup are left out; workgroup membership
                    // reaches the person through employee.Workgroups above. ConvertRule attaches
                    // points from Points, which GetPersons refreshes before calling this.
                    for (int i = 0; i < sipassAccessPolicy.Count; i++)
                    {
                        AdvAccessRule sipassRule = sipassAccessPolicy.Get(i);

                        if (sipassRule.resourceType != AdvAccessRuleType.AdvAccessRuleTypeWorkgroup)
                        {
                            AccessControlRule nxtRule = ConvertRule(sipassRule);
                            erg.Rules.Add(nxtRule);
                        }
                    }
                }

                // A plate is added only for a non-empty CarRego value, so an employee with only
                // CarRego2 set yields a one-element list, which SaveChanges would write back into
                // CarRego1.
                if (employee.get_Property("CarRego1").ToString() != "")
                {
                    AccessControlLicensePlate pl = new AccessControlLicensePlate();
                    pl.Text = employee.get_Property("CarRego1").ToString();
                    erg.LicensePlates.Add(pl);
                }

                if (employee.get_Property("CarRego2").ToString() != "")
                {
                    AccessControlLicensePlate pl = new AccessControlLicensePlate();
                    pl.Text = employee.get_Property("CarRego2").ToString();
                    erg.LicensePlates.Add(pl);
                }
                erg.Image = employee.GetCardholderImage(AdvImageType.AdvImageTypePortrait);
                return erg;
            }
            return null;
        }

        /// <summary>
        /// Dates are cut to their date part before the 100-year check, so a 100-year end written by
        /// SaveChanges or ConvertAccessControlToken reads back as AlwaysValid.
        /// </summary>
        private AccessControlToken ConvertCredential(IAdvCredential credential)
        {
            AccessControlToken result = new AccessControlToken();
            result.IsActive = credential.Active;
            result.ValidFrom = credential.StartDate.Date;
            result.ValidTo = credential.EndDate.Date;
            if (result.ValidTo.Year - result.ValidFrom.Year >= 100)
            {
                result.AlwaysValid = true;
            }
            else
            {
                result.AlwaysValid = false;
            }
            result.ID = credential.CardNumber;
            return result;
        }

        /// <summary>
        /// Creates a credential for a token that is always active, starts at the token's date and
        /// ends at ValidTo or, when AlwaysValid, 100 years after ValidFrom. The profile is matched
        /// by Id text against the server's credential profiles, and with no match it is left unset.
        /// Failures, including a null Profile when the server returns any profile, are reported
        /// through ErrorOccurred and yield null, which callers skip.
        /// </summary>
        private IAdvCredential ConvertAccessControlToken(AccessControlToken token)
        {
            if (EmployeeManager != null)
            {
                try
                {
                    IAdvCredentialFactory credFact = EmployeeManager.CredentialFactory;
                    IAdvCredential credential = credFact.CreateCredential();
                    credential.Active = true;
                    credential.CardNumber = token.ID;
                    credential.StartDate = token.ValidFrom.Date;

                    DateTime dateTo = token.ValidTo;
                    if(token.AlwaysValid)
                    {
                        dateTo = token.ValidFrom;
                        dateTo = dateTo.AddYears(100);
                    }
                    credential.EndDate = dateTo;
                    credential.PINNumber = token.Password;

                    IAdvCredentialProfileCollection sipasssProfiles = EmployeeManager.FetchCredentialProfiles();
                    foreach (IAdvCredentialProfile profile in sipasssProfiles)
                    {
                        if (profile.Id.ToString().Equals(token.Profile.ID))
                        {
                            credential.CredentialProfile = profile.Name;
                        }
                    }
                    return credential;
                }
                catch (ValidationException ex)
                {
                    string error = GetErrorString(ex);
                    FireErrorOccurred("ConvertAccessControlToken", error);
                    return null;
                }
                catch (Exception e)
                {
                    FireErrorOccurred("ConvertAccessControlToken", e.ToString());
                    return null;
                }
            }
            else
            {
                FireErrorOccurred("ConvertAccessControlToken", "EmployeeManager is NULL");
                return null;
            }
        }

        /// <summary>
        /// Copies a policy rule into a rule with the shortened resource type, AlwaysValid from a
        /// gap of 100 or more calendar years, and the point from Points whose ID equals the
        /// resource id. With no such point, Point stays null, and AddAccessControlRuleToEmployee
        /// then reports that rule through ErrorOccurred instead of adding it.
        /// </summary>
        private AccessControlRule ConvertRule(AdvAccessRule sipassRule)
        {
            AccessControlRule nxtRule = new AccessControlRule();
            nxtRule.ID = sipassRule.Id.ToString();
            nxtRule.Name = sipassRule.resourceName;
            nxtRule.ValidFrom = sipassRule.start;
            nxtRule.ValidTo = sipassRule.end;
            nxtRule.Type = GetShortenedPointType(sipassRule.resourceType.ToString());

            if (nxtRule.ValidTo.Year - nxtRule.ValidFrom.Year >= 100)
            {
                nxtRule.AlwaysValid = true;
                
            }
            else
            {
                nxtRule.AlwaysValid = false;
            }

            var foundPoint = Points.Find(item => item.ID == sipassRule.resourceId.ToString());
            nxtRule.Point = foundPoint;

            return nxtRule;
        }

        /// <summary>
        /// Resolves rule.Point back to a server component. The shortened type is looked up in
        /// PointTypesMap and parsed to AdvAccessComponentType, then a filter on Id fetches the
        /// component, and the first match is added to the policy. A missing map entry, an
        /// unparsable name or no matching component adds nothing without a report. Exceptions, such
        /// as a non-numeric point ID in Int32.Parse or a null Point, go to ErrorOccurred.
        /// </summary>
        private void AddAccessControlRuleToEmployee(AccessControlRule rule, IAdvEmployee employee)
        {
            try
            {
                if (AccessControlManager != null)
                {
                    var advAccessComponentType = AdvAccessComponentType.AdvAccessComponentTypeNone;
                    string name;
                    if(PointTypesMap.TryGetValue(rule.Point.Type, out name))
                    {
                        if(Enum.TryParse(name, out advAccessComponentType))
                        {
                            if (advAccessComponentType != AdvAccessComponentType.AdvAccessComponentTypeNone)
                            {
                                IAdvFilter filter = Server.Common.CreateFilter();
                                filter.Add(new AdvFilterEntry
                                {
                                    op = ComparisonOperator.Equal,
                                    propertyName = "Id",
                                    value = Int32.Parse(rule.Point.ID)
                                });
                                IAdvAccessComponentCollection components = AccessComponentReader.GetComponents(filter, advAccessComponentType);
                                if (components.Count > 0)
                                {
                                    // AlwaysValid rules get an end 100 years after ValidFrom,
                                    // which ConvertRule reads back as AlwaysValid.
                                    DateTime endDate = rule.ValidTo;
                                    if (rule.AlwaysValid)
                                    {
                                        endDate = rule.ValidFrom;
                                        endDate = endDate.AddYears(100);
                                    }
                                    
                                    employee.AccessPolicy.AddAccessComponent(components[0], rule.ValidFrom, endDate, 1);
                                }
                            }
                        }
                    }
                }
            }
            catch(ValidationException ex)
            {
                string error = GetErrorString(ex);
                FireErrorOccurred("AddAccessControlRuleToEmployee", error);
            }
            catch (Exception e)
            {
                FireErrorOccurred("AddAccessControlRuleToEmployee", e.ToString());
            }
        }

        #endregion METHODS
    }
}
