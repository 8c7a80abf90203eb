/*
 * A video wall station, which callers can identify only by its host string.
 */
namespace Ocularis
{
    public interface IVideoWallStation
    {
        string GetHost();
    }
}
