/*
 * Runs a delegate and swallows any exception it throws, so callers continue regardless.
 */
namespace Patterns
{
    public class WhoCaresIfItThrows
    {
        public delegate void delegateType();

        public static void Execute( delegateType d )
        {
            try
            {
                d();
            }
            catch { }
        }
    }
}
