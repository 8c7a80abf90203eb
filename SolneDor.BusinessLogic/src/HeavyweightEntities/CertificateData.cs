/*
 * Carries certificate bytes with their password; SSL is enabled unless it is set to false.
 */
namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class CertificateData
    {
        public string Password { get; set; }
        public byte[] Data { get; set; }
        public bool EnableSsl { get; set; } = true;
    }
}
