namespace SolneDor.Base
{
    /// <summary>
    /// One resolution step of the bandwidth optimization: its ID, display name and height in lines.
    /// </summary>
    public class BandwidthOptimizationResolution
    {
        public BandwidthOptimizationResolution(int id, string name, int height)
        {
            ID = id;
            Name = name;
            Height = height;
        }

        public int ID { get; }
        public string Name { get; }
        public int Height { get; }

        public override string ToString()
        {
            return Name;
        }
    }
}
