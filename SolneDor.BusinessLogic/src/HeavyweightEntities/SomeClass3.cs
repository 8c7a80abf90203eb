using System.Xml.Serialization;


namespace SolneDor.BusinessLogic.HeavyweightEntities
{
  /// <summary>
  /// 	Class, who holds configuration values which are used by the Solnedor-SIP-Bypass.
  /// </summary>
  public class SomeClass3
  {
    /// <summary>
    /// 	Indicates whether to use the field CustomName1 for the outgoing SIP-Adress or
    ///   to use the logged-in SolneDor-SIM-Username.
    /// </summary>
    public bool UseCustomName1;

    /// <summary>
    /// 	Custom/Private name to use for the outgoing SIP-Adress as local user.
    ///   if UseCustomName1 is set tot true the SolneDor-SIM-Username is been used and this
    ///   attribute is getting ignored.
    /// </summary>
    public string CustomName1;

    /// <summary>
    /// 	Custom/Private name to use for the outgoing SIP-Adress as remote user.
    /// </summary>
    public string CustomName2;

    /// <summary>
    /// 	Indicates whether to use the field CustomName2 instead of the actually
    /// 	called phone- or sip-adress.
    /// </summary>
    public bool UseCustomName2;

    /// <summary>
    /// Both switches start as false, and the two name strings stay null until they are set.
    /// </summary>
    public SomeClass3()
    {
      // While this is false, CustomName1 is not used.
      UseCustomName1 = false;

      // While this is false, CustomName2 is not used.
      UseCustomName2 = false;
    }
  }
}
