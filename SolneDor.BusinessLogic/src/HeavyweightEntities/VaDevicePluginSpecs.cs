/*
 * Two entity types whose parameterless constructors use ID -1, the name "unnamed", their own
 * entity type and media OTHER_SYSTEM; the full constructors pass every argument straight to the
 * base.
 */
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
  public class VaDeviceInfo: HeavyweightEntity
  {
    public VaDeviceInfo() : this(-1, "unnamed", EntityType.VA_DEVICE_INFO, MediaType.OTHER_SYSTEM)
    {  }

    public VaDeviceInfo(long id, string name, EntityType type, long mediaID)
      : base(id, name, type, mediaID)
    { }
  }

  public class VaDeviceCommand : HeavyweightEntity
  {
    public VaDeviceCommand()
      : this(-1, "unnamed", EntityType.VA_DEVICE_CONNECTION_COMMAND, MediaType.OTHER_SYSTEM)
    { }


    public VaDeviceCommand(long id, string name, EntityType type, long mediaID)
      : base(id, name, type, mediaID)
    { }
  }
}
