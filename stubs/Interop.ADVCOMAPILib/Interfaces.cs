// Stand-in for the interfaces, records and enums of the access-control server's COM API (ADVCOMAPILib) that the
// callers name. Only a connected server hands them out, and none is reached here (see AdvSession).
using System;
using System.Collections;

namespace ADVCOMAPILib
{
    public enum AdvAccessComponentType
    {
        AdvAccessComponentTypeUnknown
    }

    public enum AdvAccessRuleType
    {
        AdvAccessRuleTypeElevatorLevel
    }

    public enum AdvImageFileType
    {
        AdvImageFileTypeJpeg
    }

    public enum AdvImageType
    {
        AdvImageTypeFaceImage
    }

    public enum ComparisonOperator
    {
        CO_EQUAL
    }

    public struct AdvFilterEntry
    {
        public ComparisonOperator op;
        public string propertyName;
        public object value;
    }

    public struct AdvAccessRule
    {
        public int Id;
        public string resourceName;
        public AdvAccessRuleType resourceType;
        public int resourceId;
        public DateTime start;
        public DateTime end;
    }

    public interface IAdvServer
    {
        IAdvEmployeeManager EmployeeManager { get; }
        IAdvAccessGroupManager AccessGroupManager { get; }
        IAdvAccessControlManager AccessControlManager { get; }
        IAdvAccessComponentReader AccessComponentReader { get; }
        IAdvCommon Common { get; }
    }

    public interface IAdvCommon
    {
        IAdvFilter CreateFilter();
    }

    public interface IAdvFilter
    {
        void Add(AdvFilterEntry entry);
    }

    public interface IAdvEmployeeManager
    {
        IAdvCredentialFactory CredentialFactory { get; }
        IAdvEmployees GetEmployees();
        IAdvEmployee GetEmployeeById(int id);
        IAdvEmployee CreateNewEmployee();
        IAdvWorkgroups GetWorkgroups();
        IAdvCredentialProfiles FetchCredentialProfiles();
    }

    public interface IAdvEmployees : IEnumerable
    {
        void Add(IAdvEmployee employee);
        void Remove(IAdvEmployee employee);
    }

    public interface IAdvEmployee
    {
        IAdvCredentials Credentials { get; }
        IAdvWorkgroups Workgroups { get; }
        IAdvAccessGroup AccessGroup { get; }
        IAdvAccessPolicy AccessPolicy { get; }
        object get_Property(string name);
        void set_Property(string name, object value);
        byte[] GetCardholderImage(AdvImageType imageType);
        void SetCardholderImage(byte[] image, AdvImageFileType fileType, AdvImageType imageType);
        void SaveChanges();
    }

    public interface IAdvCredentialFactory
    {
        IAdvCredential CreateCredential();
    }

    public interface IAdvCredentials : IEnumerable
    {
        void Add(IAdvCredential credential);
        void Remove(IAdvCredential credential);
    }

    public interface IAdvCredential
    {
        string CardNumber { get; set; }
        string PINNumber { get; set; }
        bool Active { get; set; }
        DateTime StartDate { get; set; }
        DateTime EndDate { get; set; }
        string CredentialProfile { get; set; }
    }

    public interface IAdvCredentialProfiles : IEnumerable
    {
    }

    public interface IAdvCredentialProfile
    {
        int Id { get; }
        string Name { get; }
    }

    public interface IAdvWorkgroups : IEnumerable
    {
        void Add(IAdvWorkgroup workgroup);
        void Clear();
    }

    public interface IAdvWorkgroup
    {
        int Id { get; }
        string Name { get; }
        bool IsAntiPassback { get; set; }
    }

    public interface IAdvAccessGroupManager
    {
        IAdvAccessGroups GetAccessGroups(IAdvFilter filter);
    }

    public interface IAdvAccessControlManager
    {
        IAdvAccessGroups GetAccessGroups();
        void AssignAccessGroupToEmployee(IAdvEmployee employee, IAdvAccessGroup accessGroup);
        void RemoveAccessGroupFromEmployee(IAdvEmployee employee);
    }

    public interface IAdvAccessGroups : IEnumerable
    {
    }

    public interface IAdvAccessGroup
    {
        int Id { get; }
        string Name { get; }
    }

    public interface IAdvAccessPolicy
    {
        int Count { get; }
        AdvAccessRule Get(int index);
        void AddAccessComponent(IAdvAccessComponent component, DateTime start, DateTime end, int flags);
        void Clear();
    }

    public interface IAdvAccessComponentReader
    {
        IAdvAccessComponentCollection GetComponents(IAdvFilter filter, AdvAccessComponentType type);
    }

    public interface IAdvAccessComponentCollection : IEnumerable
    {
        int Count { get; }
        object this[int index] { get; }
    }

    public interface IAdvAccessComponent
    {
        int Id { get; }
        string Name { get; }
        AdvAccessComponentType type { get; }
    }
}
