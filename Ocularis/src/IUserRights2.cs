/*
 * Lists privilege values, and reads one bool privilege by category and name with a caller-supplied
 * default.
 */
using System.Runtime.InteropServices;

namespace Ocularis
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface IUserRights2
    {
        PrivilegeValue[] GetPrivilegeValues();

        bool GetBoolPrivilegeValue(string Category, string Privilege, bool defaultValue);
    }
}
