/*
 * Grants one right type on one entity ID, and formats the ID through FormatAsIDWithOriginalValue
 * when printed.
 */
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
  public class Right
  {
    public RightType Type;
    public long EntityID;

    public Right()
    {
    }

    public Right(RightType type, long entityId)
    {
      Type = type;
      EntityID = entityId;
    }

    public override string ToString()
    {
      return string.Format("{0}, {1} on entity {2}", GetType().Name, Type, EntityID.FormatAsIDWithOriginalValue());
    }
  }
}
