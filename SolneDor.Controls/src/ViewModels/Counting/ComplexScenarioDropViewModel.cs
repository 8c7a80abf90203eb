/*
 * Builds a transparent, drop-enabled WPF canvas holding one 100x100 image whose Canvas.Left and
 * Canvas.Bottom are bound to DeleteLeft and DeleteBottom. The NewSize command receives a canvas
 * with its drag arguments and grows that canvas to enclose its Border children, never going below
 * the first size it measured. SetDeletePosition shifts the two offsets on scroll changes so the
 * image moves with the viewport. It compares against DefaultSize, which NewCanvasSize records.
 */
using SolneDor.Base;
using SolneDor.ImageResources;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace SolneDor.Controls.ViewModels.Counting
{
    public class ComplexScenarioDropViewModel : DependencyObject
    {
        /// <summary>
        /// Stays zero until NewCanvasSize first sees a canvas, then holds that canvas's measured
        /// size as the minimum.
        /// </summary>
        public Size DefaultSize;

        public static readonly DependencyProperty DeleteBottomProperty =
            DependencyProperty.Register("DeleteBottom", typeof(double), typeof(ComplexScenarioDropViewModel),
            new UIPropertyMetadata(0.0));

        public double DeleteBottom
        {
            get { return (double)GetValue(DeleteBottomProperty); }
            set { SetValue(DeleteBottomProperty, value); }
        }

        public static readonly DependencyProperty DeleteLeftProperty =
            DependencyProperty.Register("DeleteLeft", typeof(double), typeof(ComplexScenarioDropViewModel),
            new UIPropertyMetadata(0.0));

        public double DeleteLeft
        {
            get { return (double)GetValue(DeleteLeftProperty); }
            set { SetValue(DeleteLeftProperty, value); }
        }

        public static readonly DependencyProperty CanvasCopyProperty =
            DependencyProperty.Register("CanvasCopy", typeof(Canvas), typeof(ComplexScenarioDropViewModel),
            new UIPropertyMetadata(null));

        public Canvas CanvasCopy
        {
            get { return (Canvas)GetValue(CanvasCopyProperty); }
            set { SetValue(CanvasCopyProperty, value); }
        }
        public ComplexScenarioDropViewModel()
        {
            Image image = new Image
            {
                Name = "DeleteAreaBorder",
                Margin = new Thickness(5),
                Source = ImageSourceFactory.CreateFromUri("counting_paper.png"),
                Width = 100,
                Height = 100,
            };

            // Binding to this instance means setting DeleteLeft or DeleteBottom moves the image at
            // once.
            BindingOperations.SetBinding(image, Canvas.LeftProperty, new Binding("DeleteLeft") { Source = this });
            BindingOperations.SetBinding(image, Canvas.BottomProperty, new Binding("DeleteBottom") { Source = this });

            CanvasCopy = new Canvas
            {
                AllowDrop = true,
                Name = "canvas1",
                Background = Brushes.Transparent,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
            };
            CanvasCopy.Children.Add(image);
        }


        public ICommand NewSize
        {
            // A new RelayCommand is built on every get; the parameter must be a Tuple of the
            // dropped-on element and its DragEventArgs.
            get { return new RelayCommand((param) => { NewCanvasSize(param as Tuple<UIElement, DragEventArgs>); }); }
        }

        private void NewCanvasSize(Tuple<UIElement, DragEventArgs> data)
        {
            if (data.Item1 is Canvas c)
            {
                // If the canvas had not been laid out and reported zero height, the size is
                // measured again on the next call.
                if (DefaultSize.Height == 0)
                {
                    DefaultSize = new Size(c.ActualWidth, c.ActualHeight);
                }

                Size size = new Size(DefaultSize.Width, DefaultSize.Height);
                foreach (UIElement child in c.Children)
                {
                    // Exact type comparison, so subclasses of Border do not widen the canvas.
                    if (child.GetType() == typeof(Border))
                    {
                        var border = (Border)child;
                        var left = Canvas.GetLeft(border);
                        var right = Canvas.GetTop(border);

                        // Borders without both Left and Top set return NaN and are ignored.
                        if (!double.IsNaN(left) && !double.IsNaN(right))
                        {
                            // With DefaultSize 800x600 and a 120x50 border at left 750, top 100,
                            // the size becomes 870x600.
                            size = new Size(
                                Math.Max(size.Width, left + border.ActualWidth),
                                Math.Max(size.Height, right + border.ActualHeight)
                            );
                        }
                    }
                }

                c.Height = size.Height;
                c.Width = size.Width;
            }
            // The drag event is marked handled whether or not the element was a canvas.
            data.Item2.Handled = true;

        }

        public void SetDeletePosition(ScrollViewer scroll, ScrollChangedEventArgs e)
        {
            // && binds tighter than ||, so this is a plain scroll when the extent is unchanged or
            // changed by exactly DefaultSize; the offsets then move against the scroll, e.g.
            // VerticalChange 40 lowers DeleteBottom by 40.
            if (e.ExtentHeightChange == DefaultSize.Height && e.ExtentWidthChange == DefaultSize.Width ||
                e.ExtentHeightChange == 0 && e.ExtentWidthChange == 0)
            {
                DeleteBottom -= e.VerticalChange;
                DeleteLeft -= e.HorizontalChange;
            }
            else
            {
                // Any other extent change is added as-is, following the canvas growth.
                DeleteBottom += e.ExtentHeightChange;
                DeleteLeft += e.ExtentWidthChange;
            }
        }
    }
}
