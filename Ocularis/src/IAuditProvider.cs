/*
 * Supplies an audit privilege flag plus user, group, session and IP strings.
 */
namespace Ocularis
{
    public interface IAuditProvider
    {
        bool GetAuditPrivilege();
        string GetAuditUserGroup();
        string GetAuditUser();
        string GetAuditSessionID();
        string GetAuditMachineIP();
    }
}
