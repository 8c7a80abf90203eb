namespace Database
{
    /// <summary>
    /// The access-control database kind, as the ini's [database] dbtype gives it: 1 is an Access
    /// file, 2 is SQL Server. MSAccess and SQLServer are the same values under the names ConfigView
    /// uses.
    /// </summary>
    public enum DatabaseType
    {
        Access = 1,
        MSAccess = Access,
        SQL = 2,
        SQLServer = SQL
    }
}
