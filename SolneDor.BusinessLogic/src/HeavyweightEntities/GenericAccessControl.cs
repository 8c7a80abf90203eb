/*
 * Device entity for a generic access control system, recording whether host, port and credentials
 * may be set, the connection values, and a list of event entity types.
 */
using SolneDor.Base;
using System.Collections.Generic;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class GenericAccessControl : DeviceEntity
    {
        public bool CanSetHostOrIP;

        public bool CanSetPort;

        public bool CanAuthenticate;

        public string User = string.Empty;

        public string Password = string.Empty;

        /// <summary>
        /// A port of -1 means none has been set; IP, user and password start empty.
        /// </summary>
        public int Port = -1;

        public string IP = string.Empty;

        public List<EntityType> EventIDs = new List<EntityType>();

        public bool NewlyCreated = true;

        public GenericAccessControl()
            : base(-1, "Generic Access Control", EntityType.GenericAccessControl, 101)
        { }
    }
}
