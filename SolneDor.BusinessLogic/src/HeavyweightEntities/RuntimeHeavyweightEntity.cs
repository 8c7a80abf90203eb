/*
 * Abstract base that adds a last IP string, starting empty, to heavyweight entities.
 */
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public abstract class RuntimeHeavyweightEntity : HeavyweightEntity
    {
        public string LastIP { get; set; } = "";
    }
}
