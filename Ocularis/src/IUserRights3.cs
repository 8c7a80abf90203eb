namespace Ocularis
{
    /// <summary>
    /// This interface can be used to retrieve additional information about the current user.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface IUserRights3
    {
        /// <summary>
        /// Gets the name of the current user's user group name.
        /// </summary>
        /// <value>The name of the user group.</value>        
        string UserGroupName { get; }

        /// <summary>
        /// Gets a value indicating whether the current user is an administrative user.  In other words, if the current user is an administrator.
        /// </summary>
        /// <value><c>true</c> if the current user is an administrative user; otherwise, <c>false</c>.</value>
        bool IsAdminUser { get; }

    }
}
