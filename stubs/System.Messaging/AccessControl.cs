// Stands in for the MSMQ access-control types of System.Messaging; the in-memory queues have no
// owner, so these only take what callers pass.
using System.Collections;

namespace System.Messaging
{
    public enum AccessControlEntryType
    {
        Allow = 1
    }

    public enum MessageQueueAccessRights
    {
        WriteMessage = 0x4,
        FullControl = 0xF003F
    }

    public enum GenericAccessRights
    {
        All = 0x10000000
    }

    public enum StandardAccessRights
    {
        All = 0x1F0000
    }

    public class Trustee
    {
        public Trustee(string name)
        {
        }
    }

    public class AccessControlEntry
    {
        protected AccessControlEntry()
        {
        }

        public AccessControlEntry(Trustee trustee, GenericAccessRights genericAccessRights,
            StandardAccessRights standardAccessRights, AccessControlEntryType entryType)
        {
        }
    }

    public class MessageQueueAccessControlEntry : AccessControlEntry
    {
        public MessageQueueAccessControlEntry(Trustee trustee, MessageQueueAccessRights rights,
            AccessControlEntryType entryType)
        {
        }
    }

    public class AccessControlList : CollectionBase
    {
        public int Add(AccessControlEntry entry)
        {
            return List.Add(entry);
        }
    }
}
