/*
 * Handler signature taking one IMediaFrame as its only argument.
 */
namespace Ocularis
{
    public delegate void NewFrameReady(IMediaFrame frame);
}
