using System;

namespace Ocularis
{
    /// <summary>
    /// Boolean-valued privilege.
    /// </summary>
    public class BoolPrivilegeValue : PrivilegeValue
    {
        /// <summary>
        /// Defaults to false when the privilege object is created without setting it.
        /// </summary>
        public bool Value;
    }
}
