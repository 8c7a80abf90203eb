/*
 * Supplies a fixed user built from the constructor's ID and name with no token. It denies every
 * right check and has no profile. The remaining properties are plain storage, and Dispose does
 * nothing.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.JwtToken;
using System;

namespace SolneDor.BusinessLogic
{
  public class DummyUserInformationProvider : IUserInformationProvider, IDisposable
  {
    private readonly UserInformation _userInformation;

    public DummyUserInformationProvider(long userId, string userName)
    {
      _userInformation = new UserInformation(userId, userName, null);
    }

    public UserInformation GetUserInformation()
    {
      return _userInformation;
    }

    public bool CheckUserRights(long entityId, RightType type)
    {
      return false;
    }

    public Profile GetUserProfile()
    {
      return null;
    }

    public int VideoClassification { get; set; }

    public bool UseAlternateVideoClassification { get; set; }

    public IToken Token { get; set; }
    public event Action EntityRestrictingChanged;
    public Action TokenInvalid { get; set; }

    public void Dispose()
    {
    }
  }
}
