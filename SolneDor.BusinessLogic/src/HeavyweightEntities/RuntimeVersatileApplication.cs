/*
 * Base runtime entity for application modules, with failover and last-config IDs that default to
 * -1.
 */
using System;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
  public class RuntimeVersatileApplication : RuntimeHeavyweightEntity
  {
    private const string CLASS = "Versatile Application Module";

    public long FailoverID { get; set; } = -1;

    public int LastConfigID { get; set; } = -1;

    protected override String GetName()
    {
      // Name "Cam" with ID 42 gives "Versatile Application Module<Cam/42>".
      return "Versatile Application Module<" + Name + "/" + ID + ">";
    }
  }
}
