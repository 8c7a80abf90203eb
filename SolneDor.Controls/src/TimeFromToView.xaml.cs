/*
 * Code-behind for a movable dialog that exposes a TimeFromTillViewModel through a dependency
 * property so the XAML can bind to it.
 */
using System.Windows;
using System.Windows.Input;
using SolneDor.Base;
using TimeFromToViewModel = SolneDor.Controls.ViewModels.TimeFromTillViewModel;

namespace SolneDor.Controls
{
    public partial class TimeFromToView
    {
        public static readonly DependencyProperty TimeFromToViewModelProperty = DependencyProperty.Register("TimeFromToViewModel", typeof(TimeFromToViewModel), typeof(TimeFromToView));

        public TimeFromToViewModel TimeFromToViewModel
        {
            get => (TimeFromToViewModel) GetValue(TimeFromToViewModelProperty);
            set => SetValue(TimeFromToViewModelProperty, value);
        }

        public TimeFromToView()
        {
            // Runs before InitializeComponent, so anything it adds to Resources is present when
            // the XAML loads.
            Resources.AddStyleResources();
            InitializeComponent();
        }

        void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult to true closes a window shown with ShowDialog and reports
            // acceptance.
            DialogResult = true;
        }

        void Close_button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// While the left button is held, this shows the move cursor and drags the window; DragMove
        /// returns once the button is released.
        /// </summary>
        void Drag(object sender, MouseButtonEventArgs e)
        {
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                Cursor = Cursors.SizeAll;

                DragMove();
            }
        }

        /// <summary>
        /// Restores the arrow cursor once the left button is up.
        /// </summary>
        void ResetCursor(object sender, MouseEventArgs e)
        {
            if (Mouse.LeftButton != MouseButtonState.Pressed)
            {
                Cursor = Cursors.Arrow;
            }
        }
    }
}
