/*
 * Contract for a source that hands out certificate data as raw bytes.
 */
namespace SolneDor.Base.PluginSystem
{
    public interface ICertificateReader
    {
        byte[] GetCertificateData();
    }
}
