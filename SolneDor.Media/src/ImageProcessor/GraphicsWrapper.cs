using System.Drawing;
using Lanratra.Media.Contract.Interfaces;

namespace SolneDor.Media.ImageProcessor
{
    /// <summary>Draws overlay text on a System.Drawing graphics.</summary>
    public class GraphicsWrapper : IGraphicsWrapper
    {
        private readonly Graphics _graphics;

        public GraphicsWrapper(Graphics graphics)
        {
            _graphics = graphics;
        }

        public void DrawString(string text, Font font, Brush brush, Rectangle rectangle)
        {
            _graphics.DrawString(text, font, brush, rectangle);
        }
    }
}
