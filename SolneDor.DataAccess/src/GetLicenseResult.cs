/*
 * Holds license bytes, the remaining trial period and a reboot flag that defaults to false.
 */
namespace SolneDor.DataAccess
{
    public class GetLicenseResult
    {
        public byte[] LicenseData;
        public long TrialPeriodRest;

        public bool IsRebootable = false;
    }
}
