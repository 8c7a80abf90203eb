/*
 * Creates SingleImageArchiveHandler objects, returning a new SingleImageArchiveHandlerImpl on each
 * call, so each caller gets its own instance.
 */
namespace SolneDor.Media
{
    public class SingleImageHandlerFactory
    {
        /// <summary>
        /// creates the SingleImageArchiveHandler
        /// </summary>
        public static SingleImageArchiveHandler CreateSingleImageArchiveHandler()
        {
            return new SingleImageArchiveHandlerImpl();
        }
    }
}
