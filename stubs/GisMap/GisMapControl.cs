// Stand-in for the GIS map renderer's control that 057's AdvancedMap shows under the advanced map tile's objects: no
// served package draws a map from a map URI, so this control draws nothing of the map. It fills the tile and paints its
// background, so that it takes the pointer where no object is.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace GisMap
{
    public class GisMapControl : Control
    {
        public GisMapControl()
        {
            Background = Brushes.Transparent;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(Background, null, new Rect(RenderSize));
        }
    }
}
