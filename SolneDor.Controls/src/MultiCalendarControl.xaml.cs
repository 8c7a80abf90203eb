namespace SolneDor.Controls
{
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;

    public partial class MultiCalendarControl : UserControl
    {
        public MultiCalendarControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The check runs on the preview (tunnelling) pass, so the capture is released before any
        /// child calendar handles the mouse-up.
        /// </summary>
        protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseUp(e);

            // The Calendar captures the mouse while a day is pressed.
            // So after releasing it a second calendar may get the mouse.
            if (Mouse.Captured is Calendar || Mouse.Captured is CalendarItem)
            {
                Mouse.Capture(null);
            }
        }
    }
}
