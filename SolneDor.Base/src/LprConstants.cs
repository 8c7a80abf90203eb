/*
 * Group sentinels for plate data: -1 with an empty name means no group, and -2 with "Multiple"
 * means several groups.
 */
namespace SolneDor.Base
{
#pragma warning disable 1591
  public class LprConstants
  {
    public const long NO_GROUP_ID = -1;
    public const long MULTIPLE_GROUP_IDS = -2;
    public const long COUNT_EMAIL_MACROS = 19;
    public const string NO_GROUP_NAME = "";
    public const string MULTIPLE_GROUP_NAMES = "Multiple";
  }
}
