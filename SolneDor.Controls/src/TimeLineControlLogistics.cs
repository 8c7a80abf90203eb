using System.Windows.Controls;
using System.Windows.Media;

namespace SolneDor.Controls
{
    /// <summary>
    /// The time line strip of the logistics layouts (ArchivePlayerLogistics, ISearchLogistic): the area the time line
    /// of the logistics player lies in, which takes the keyboard focus so the arrow keys step through the archive.
    /// </summary>
    public class TimeLineControlLogistics : UserControl
    {
        public TimeLineControlLogistics()
        {
            Focusable = true;
            // Transparent, not null, so a click anywhere on the strip gives it the focus.
            Background = Brushes.Transparent;
            MinHeight = 40;
        }

        protected override void OnMouseDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
        }
    }
}
