/*
 * Kind of entity change; Unknown is -1, so default(ChangedType) is Added.
 */
namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    public enum ChangedType
    {
        Unknown = -1,
        Added = 0,
        Changed,
        Deleted
    }
}
