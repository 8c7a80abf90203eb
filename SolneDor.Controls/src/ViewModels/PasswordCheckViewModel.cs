/*
 * Checks a pair of entered passwords for the current user. SetInstallation, or SetAuthAgent and
 * SetSalt called directly, must run before CheckPassword, which reads the agent, salt and
 * installation they store. Whether the agent reports an Active Directory name decides both where
 * UserName comes from and which check runs.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;

namespace SolneDor.Controls.ViewModels
{
  public class PasswordCheckViewModel
  {
    private string _salt;
    private IInstallationFacade _installation;
    private IAuthorizationAgent _authAgent;

    public string UserName { get; private set; }
    public string Password { get; set; }
    public string Password2 { get; set; }

    /// <summary>
    /// Stores the installation even when it is null. On null it returns InvalidParameter and leaves
    /// salt and agent untouched; otherwise it copies the installation's salt and returns the result
    /// of the agent setup.
    /// </summary>
    public Error SetInstallation(IInstallationFacade installation)
    {
      _installation = installation;
      if (_installation == null)
      {
        return new Error(ErrorCode.InvalidParameter);
      }

      SetSalt(_installation.Salt);
      return SetAuthAgent(_installation.AuthAgent);
    }

    public Error SetAuthAgent(IAuthorizationAgent agent)
    {
      if (agent == null)
      {
        return new Error(ErrorCode.InvalidParameter);
      }

      _authAgent = agent;
      Error err = Error.OK;
      string activeDirectoryName = _authAgent.CurrentUserActiveDirectoryName;
      if (string.IsNullOrWhiteSpace(activeDirectoryName))
      {
        // Without an Active Directory name, the name is looked up by user ID. If the lookup fails,
        // UserName keeps its previous value and the lookup error is returned.
        MethodResult<string> result = _authAgent.GetUserName(_authAgent.CurrentUserID);
        err = result.Result;
        if (result.Result == Error.OK)
        {
          UserName = result.ReturnValue;
        }
      }
      else
        UserName = activeDirectoryName;

      return err;
    }

    public void SetSalt(string salt)
    {
      _salt = salt;
    }

    public Error CheckPassword()
    {
      Error result;
      string name = UserName;
      // Null entries stay null rather than becoming empty.
      string pw1 = Password?.Trim();
      string pw2 = Password2?.Trim();
      // Users without a directory name are checked against the salted plain password with the
      // default timeout. Directory users go through the installation, which is only set by
      // SetInstallation.
      if (string.IsNullOrWhiteSpace(_authAgent.CurrentUserActiveDirectoryName))
      { 
        result = _authAgent.IsAuthorizedWithPlainPass(name, pw1, pw2, _salt, VmsTimeout.Default).Result;
      }
      else
      {
        result = _installation.IsAuthorized(pw1, pw2);
      }
      return result;
    }
  }
}
