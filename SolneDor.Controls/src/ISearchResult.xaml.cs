/*
 * Window code-behind: style resources are added before the XAML loads, the close button closes the
 * window, and dragging shows a move cursor until the button is released.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SolneDor.Controls
{
    public partial class ISearchResult
	{
        public ISearchResult()
        {
			Resources.AddStyleResources();
            InitializeComponent();
        }

        private void CloseButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
		
		private void Drag(object sender, MouseButtonEventArgs e)
		{
			// DragMove requires the left button to be down.
			if(Mouse.LeftButton == MouseButtonState.Pressed)
			{
				Cursor = Cursors.SizeAll;
				DragMove();
			}
		}
		
		private void ResetCursor(object sender, MouseEventArgs e)
		{
			if(Mouse.LeftButton != MouseButtonState.Pressed)
			{
				Cursor = Cursors.Arrow;
			}
		}
    }
}
