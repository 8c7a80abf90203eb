/// <summary>
/// This is the main class for accesscontrol. It contains all information to connect to an accesscontrol system, get a lit of the persons, get a list of all available rights and forms.
/// It also contains the informations for all the WPF controls involved in accesscontrol
/// </summary>
using System;
using System.Collections.Generic;

namespace SolneDor.Controls
{
    /// <summary>
    /// Base for a concrete system. The virtual methods here do nothing and return null, so a null
    /// error means success and getters return null until a subclass overrides them.
    /// </summary>
    public class AccessControlSystem
    {        
        public event Action<AccessControlPerson> PersonDeleted;
        public event Action<AccessControlSystem> Disconnected;

        public String Name { get; set; }
        public string Username { get; protected set; }
        public string Password { get; protected set; }
        public bool CredentialsSet { get; protected set; }

        public bool IsConnected;

        /// <summary>
        /// Sets the credendital to connect to the system. Is expected to be called before any other calls
        /// </summary>
        /// <param name="username">Username to use</param>
        /// <param name="password">Password to use</param>
        public virtual void SetCredentials(string username, string password)
        {
            // Stored as given. CredentialsSet only records that this was called; empty strings
            // also set it.
            Username = username;
            Password = password;
            CredentialsSet = true;
        }

        /// <summary>
        /// Connect to the system
        /// </summary>
        /// <param name="server">Serveraddress (Hostname or IP)</param>
        /// <param name="port">Port</param>
        /// <returns>Error if method could not be called</returns>
        public virtual AccessControlError Connect(string server, int port)
        {
            // The base version does not set IsConnected.
            return null;
        }

        /// <summary>
        /// Close the connection to the system.
        /// </summary>
        /// <returns>Error if method could not be called</returns>
        public virtual AccessControlError Disconnect()
        {
            // Marks the system disconnected without raising Disconnected; FireDisconnected does
            // that.
            IsConnected = false;
            return null;
        }

        /// <summary>
        /// Gets a list of persons from this system
        /// </summary>
        /// <returns>Error if call failed, List of persons on success</returns>
        public virtual Tuple<AccessControlError, List<AccessControlPerson>> GetPersons()
        {
            return null;
        }

        /// <summary>
        /// Adds a person to this system
        /// </summary>
        /// <param name="person">Personobject to add</param>
        /// <returns>Error if method could not be called</returns>
        public virtual AccessControlError AddPerson(AccessControlPerson person)
        {
            return null;
        }

        /// <summary>
        /// Save changes made to a userobject in this system
        /// </summary>
        /// <param name="person">Personobject to save</param>
        /// <returns>Error if method could not be called</returns>
        public virtual AccessControlError SaveChanges(AccessControlPerson person)
        {
            return null;
        }

        /// <summary>
        /// Deletes a person from this system
        /// </summary>
        /// <param name="person">Person to remove</param>
        /// <returns>Error if method could not be called</returns>
        public AccessControlError DeletePerson(AccessControlPerson person)
        {
            // A null person is reported as an error rather than thrown. Otherwise the call goes to
            // the id overload, so subclasses override only that one.
            if (person != null)
                return DeletePerson(person.ID);
            else return new AccessControlError("Given person is NULL");
        }

        /// <summary>
        /// Deletes a person from this system
        /// </summary>
        /// <param name="id">Id of the person</param>
        /// <returns>Error if method could not be called</returns>
        public virtual AccessControlError DeletePerson(string id)
        {
            return null;
        }

        /// <summary>
        /// Gets a list of all groups from this system
        /// </summary>
        /// <returns>Error if call failed, List of groups if otherwise</returns>
        public virtual Tuple<AccessControlError, List<AccessControlGroup>> GetGroups()
        {
            // Unlike the other getters, this returns a tuple with both items null rather than null
            // itself, so callers must check the list as well.
            return new Tuple<AccessControlError, List<AccessControlGroup>>(null, null);
        }

        /// <summary>
        /// Gets a list of all rights from this system
        /// </summary>
        /// <returns>Error if call failed, List of rights if otherwise</returns>
        public virtual Tuple<AccessControlError, List<AccessControlPoint>> GetPoints()
        {
            // Returns null in the base class, not a tuple.
            return null;
        }

        /// <summary>
        /// Gets a list of all workgroups from this system
        /// </summary>
        /// <returns>Error if call failed, List of workgroups if otherwise</returns>
        public virtual Tuple<AccessControlError, List<AccessControlWorkgroup>> GetWorkgroups()
        {
            return null;
        }
        public virtual Tuple<AccessControlError, List<AccessControlTokenProfile>> GetTokenProfiles()
        {
            return null;
        }

        /// <summary>
        /// Signalling that a user has been deleted
        /// </summary>
        /// <param name="person">Person whose user object has been deleted</param>
        public void OnPersonDeleted(AccessControlPerson person)
        {
            // Raised only when a handler is attached.
            if (PersonDeleted != null)
                PersonDeleted(person);
        }


        /// <summary>
        /// Generate Disconnection in case of an error
        /// </summary>
        public void FireDisconnected()
        {
            // Passes this system so one handler can serve several systems.
            if (Disconnected != null)
                Disconnected(this);
        }
    } 

}
