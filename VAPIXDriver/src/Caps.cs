/*
 * Declares an empty capability holder with only a parameterless constructor.
 */
namespace VAPIXDriver
{
    public class Caps
    {
        public Caps() {}
    }
}
