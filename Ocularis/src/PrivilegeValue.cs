namespace Ocularis
{
    /// <summary>
    /// Base of the typed privilege values that IUserRights2.GetPrivilegeValues returns.
    /// </summary>
    public class PrivilegeValue
    {
    }
}
