/*
 * COM-visible interface exposing a rule's id, GUID, name, priority and its active and must-handle
 * flags.
 */
using System.Runtime.InteropServices;

namespace MessageTypes
{
    [ComVisible(true)]
    public interface IEventRule
    {
        int GetID();
        string GetGuid();
        string GetName();
        int GetPriority();
        bool IsActive();
        bool MustHandle();
    }
}
