/*
 * Holds a ping reply's ID, time and main core service availability.
 */
namespace SolneDor.DataAccess
{
    public struct PingResult
    {
        public long ID { get; set; }
        public long Time { get; set; }
        public bool MainCoreServiceAvailable { get; set; }
    }
}
