namespace SolneDor.BusinessLogic
{
  /// <summary>
  /// Defines an object containing important user information
  /// </summary>
  public class UserInformation
  {
    #region fields

    /// <summary>
    /// Specifies the user id
    /// </summary>
    public readonly long UserId;

    /// <summary>
    /// Specifies the username
    /// </summary>
    public readonly string Username;

    /// <summary>
    /// Specifies the active directory username
    /// </summary>
    public readonly string ActiveDirectoryUsername;

    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="UserInformation"/> class
    /// </summary>
    /// <param name="userId"></param>
    /// <param name="username"></param>
    /// <param name="activeDirectoryUsername"></param>
    public UserInformation(long userId, string username, string activeDirectoryUsername = null)
    {
      // Fields are readonly, so an instance keeps these values for its lifetime.
      UserId = userId;
      Username = username;
      ActiveDirectoryUsername = activeDirectoryUsername;
    }

    #endregion
  }
}
