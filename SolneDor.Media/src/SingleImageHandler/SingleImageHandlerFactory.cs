/*
 * Creates archive handlers; each call returns a new instance needing Init.
 */
namespace SolneDor.Media.SingleImageHandler
{
  public class SingleImageHandlerFactory
  {
    public static SingleImageArchiveHandler CreateSingleImageArchiveHandler()
    {
      return new SingleImageArchiveHandlerImpl();
    }
  }
}
