/*
 * Plain settable holder for a named camera preset, its ID and PTZ data.
 */
namespace SolneDor.Base
{
    public class CameraPreset
    {
        public string Name { get; set; }
        public long Id { get; set; }
        public string PtzData { get; set; }
    }
}
