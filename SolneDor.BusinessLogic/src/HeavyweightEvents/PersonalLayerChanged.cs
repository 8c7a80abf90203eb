/*
 * Heavyweight event of type PersonalLayerChanged that carries a single SecureId string, which
 * defaults to empty rather than null.
 */
namespace SolneDor.BusinessLogic.HeavyweightEvents
{
  /// <summary>
  /// Holds data for event.
  /// </summary>
  public sealed class PersonalLayerChanged : HeavyweightEvent
  {
    #region Properties

    public string SecureId { get; set; } = "";

    #endregion

    #region ---------------------> Construction <------------------------

    public PersonalLayerChanged() : base(SolneDor.Base.EventType.PersonalLayerChanged) { }

    #endregion
  }
}
