using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using SolneDor.Controls.ViewModels.Map;
using SolneDor.Controls.ViewModels.Map.Advanced;

namespace SolneDor.Controls.Map
{
    /// <summary>
    ///     Interaction logic for IconViewCircleSegmentConfigMode.xaml
    /// </summary>
    public partial class IconViewCircleSegmentConfigMode : UserControl
    {
        public IconViewCircleSegmentConfigMode()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Pressing the icon selects it, as a click on the user mode's icon does.
        /// </summary>
        private void Thumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            (DataContext as IconViewModel)?.OnMouseClick();
        }

        /// <summary>
        /// Throws if the sender is not a Thumb or its data context is not an IconViewModel; drag
        /// offsets go to the view model as they are.
        /// </summary>
        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            ((IconViewModel) ((Thumb) sender).DataContext).OnDragDelta(e.HorizontalChange, e.VerticalChange);
        }

        private void UIElement_OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Same wheel forwarding as the other map views; a null receiver is passed when the
            // context does not take wheel events.
            new MouseWheelHandler().Handle(DataContext as IMouseWheelEventReceiver /* AdvancedMapViewModel or any other */,
                                           e);
        }
    }
}
