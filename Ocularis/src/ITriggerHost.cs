/*
 * Exposes a set of triggers. COM clients cannot use the generic enumeration, so they use
 * TriggerCount and GetTrigger by offset.
 */
using System.Collections.Generic;

namespace Ocularis
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface ITriggerHost
    {
        [System.Runtime.InteropServices.ComVisible(false)]
        IEnumerable<ITrigger> Triggers();

        int TriggerCount();

        ITrigger GetTrigger(int offset);
    }
}
