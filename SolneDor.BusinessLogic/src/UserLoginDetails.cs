namespace SolneDor.BusinessLogic
{
  /// <summary>
  /// This class contains full details info about a user logging in and the corresponding results 
  /// </summary>
  public class UserLoginDetails
  {
    /// <summary>
    /// Unique user id
    /// </summary>
    public long UserID;
    /// <summary>
    /// IP-address string
    /// </summary>
    public string IpAddress;
    /// <summary>
    /// Sent user name as info
    /// </summary>
    public string WindowsUserName;
    /// <summary>
    /// Info about which user is on the host machine
    /// </summary>
    public string ActiveDirectoryUserName;
    /// <summary>
    /// Additional comment about the login
    /// </summary>
    public string Comment;
  }
}
