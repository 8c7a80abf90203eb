/*
 * Decides whether a group applies to a token. The group must be enabled and must pass the
 * workstation hostname restriction when the license turns that restriction on. It must also
 * satisfy the injected time range and digital input checks for its IDs.
 */
using System;
using System.Linq;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.JwtToken;

namespace SolneDor.BusinessLogic
{
  internal class GroupValidator
  {
    private readonly Func<long, bool> _isTimeRangeValid;
    private readonly Func<long, bool> _isInputValid;
    private readonly ILicenseAgent _licenseAgent;

    internal GroupValidator(Func<long, bool> isTimeRangeValid, Func<long, bool> isInputValid, ILicenseAgent licenseAgent)
    {
      _isTimeRangeValid = isTimeRangeValid;
      _isInputValid = isInputValid;
      _licenseAgent = licenseAgent;
    }

    internal bool IsValid(Group group, IToken token)
    {
      if (!group.Enabled)
      {
        return false;
      }

      // Rejects the group when the license enables authorized workstations, the group lists
      // hostnames, and none of them matches the token's host name. A group with an empty hostname
      // list is never rejected here.
      if (_licenseAgent.CurrentLicense.EnableAuthorizedWorkstation
        && GroupContainsAnyValidHostname(group)
        && GroupContainsValidHostNameFromToken(group, token))
      {
        return false;
      }

      return _isTimeRangeValid.Invoke(group.TimeID) && _isInputValid.Invoke(group.DigitalInputID);
    }

    private bool GroupContainsAnyValidHostname(Group group)
    {
      return group.ValidHostnames.Any();
    }

    /// <summary>
    /// Returns true when the token's host name is absent from the list. The comparison ignores
    /// case, so "WS01" matches "ws01".
    /// </summary>
    private bool GroupContainsValidHostNameFromToken(Group group, IToken token)
    {
      return !group.ValidHostnames.Any(validHostname =>
        string.Equals(validHostname, token.Payload.HostName, StringComparison.InvariantCultureIgnoreCase));
    }
  }
}
