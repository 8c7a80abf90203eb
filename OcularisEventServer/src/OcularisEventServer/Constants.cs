namespace OcularisEventServer
{
  /// <summary>
  /// HRESULTs that the class factories return or throw.
  /// </summary>
  internal static class Constants
  {
    public const int S_OK = 0;
    public const int E_NOINTERFACE = unchecked((int)0x80004002);
    public const int CLASS_E_NOAGGREGATION = unchecked((int)0x80040110);
  }
}
