/*
 * Pair of strings with a parameterless constructor for XML serialization. VcaApiChannelEntity
 * keeps a list of these as its generic parameters.
 */
namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// Holds a generic parameter pair
    /// </summary>
    public class GenericParameterSet
    {
        public string Item1 { get; set; }
        public string Item2 { get; set; }
        public GenericParameterSet()
        {
        }
        public GenericParameterSet(string item1, string item2)
        {
            Item1 = item1;
            Item2 = item2;
        }
    }
}
