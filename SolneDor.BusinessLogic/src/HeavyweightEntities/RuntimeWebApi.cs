/*
 * Runtime entity that adds an external access URL to the inherited last IP.
 */
namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class RuntimeWebApi : RuntimeHeavyweightEntity
    {
        public string ExternalAccessUrl { get; set; }
    }
}
