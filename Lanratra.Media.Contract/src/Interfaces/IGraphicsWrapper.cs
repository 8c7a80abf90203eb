/*
 * Draws text inside a rectangle using a System.Drawing font and brush.
 */
using System.Drawing;

namespace Lanratra.Media.Contract.Interfaces
{
    public interface IGraphicsWrapper
    {
        void DrawString(string text, Font font, Brush brush, Rectangle rectangle);
    }
}
