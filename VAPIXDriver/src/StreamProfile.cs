/*
 * Holds a stream profile's name, description and parameter string.
 */
namespace VAPIXDriver
{
    public class StreamProfile
    {
        public string Name;
        public string Desc;
        public string Params;

        
    }
}
