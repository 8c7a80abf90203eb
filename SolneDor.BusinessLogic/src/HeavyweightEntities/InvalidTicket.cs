/*
 * Holds one flag that switches ad hoc mode for invalid tickets.
 */
namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class InvalidTicket
    {
        public bool EnableAdHocModeForInvalidTicket { get; set; }
    }
}
