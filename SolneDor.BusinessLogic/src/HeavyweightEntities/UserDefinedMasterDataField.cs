/*
 * Describes one user-defined field by its title and whether it is required and searchable.
 */
namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class UserDefinedMasterDataField
    {
        public string Title { get; set; }
        public bool Required { get; set; }
        public bool Searchable { get; set; }
    }
}
