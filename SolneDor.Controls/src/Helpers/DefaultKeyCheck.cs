/*
 * Implements IKeyCheck by forwarding each modifier-key query to KeyboardHelper on every call.
 */
namespace SolneDor.Controls.Helpers
{
  public class DefaultKeyCheck : IKeyCheck
  {
    #region Public methods

    public bool IsControlKeyDown () => KeyboardHelper.IsControlKeyDown();

    public bool IsAltKeyDown () => KeyboardHelper.IsAltKeyDown();

    public bool IsShiftKeyDown () => KeyboardHelper.IsShiftKeyDown();

    #endregion
  }
}
