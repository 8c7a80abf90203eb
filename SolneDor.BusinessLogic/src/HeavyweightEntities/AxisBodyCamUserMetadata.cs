/*
 * Holds one user entry that the connector's user name mapping looks up by Id.
 */
namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class AxisBodyCamUserMetadata
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string AdditionalData { get; set; }

    }
}
