/*
 * Draws a small warning or error image beside an adorned element, with a tooltip that holds a bold
 * heading and the error text split onto lines. The constructors and the ErrorText setter build the
 * image through CreateChild, which first drops any earlier image through RemoveChild, so the
 * adorner owns at most one visual child, held in _adornerChild. The layout overrides size the
 * adorner to that image and center it on the adorned element's top-left corner, while
 * VisualChildrenCount and GetVisualChild expose it to the visual tree. IsWarning is read only when
 * the image is built, so setting it later changes nothing until ErrorText is set again to
 * non-empty text.
 */
using System;

using System.Windows;
using System.Windows.Media;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using System.Windows.Controls;

namespace SolneDor.Controls
{
    public class BindingErrorAdorner : Adorner
    {
        /// <summary>
        /// Builds the image at once even without text, so the tooltip then shows only the heading
        /// followed by a space.
        /// </summary>
        public BindingErrorAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
            this.Focusable = false;
            CreateChild();
        }

        /// <summary>
        /// No image is created for null or empty text; a later non-empty ErrorText adds it.
        /// </summary>
        public BindingErrorAdorner(UIElement adornedElement, string errorText)
            : base(adornedElement)
        {
            this.Focusable = false;
            _adornerErrorText = errorText;
            if (!String.IsNullOrEmpty(this._adornerErrorText))
            {
                CreateChild();
            }
        }

        public BindingErrorAdorner(UIElement adornedElement, string errorText, bool isWarning)
            : base(adornedElement)
        {
            this.Focusable = false;
            // IsWarning must be set before CreateChild runs, because CreateChild uses it to choose
            // both the image and the heading.
            IsWarning = isWarning;
            _adornerErrorText = errorText;
            if (!String.IsNullOrEmpty(this._adornerErrorText))
            {
                CreateChild();
            }
        }

        private void CreateChild()
        {
            // Dropping the old image first keeps the adorner at a single visual child when
            // ErrorText is set repeatedly.
            RemoveChild();

            //use warning image instead of red "error" border
            BitmapImage bi3 = new BitmapImage();

            bi3.BeginInit();


            // The pack URIs load the image from resources of the SolneDor.Controls assembly.
            Uri tooltipUri = IsWarning ? new Uri("pack://application:,,,/SolneDor.Controls;component/Images/Warning.png",
                                               UriKind.RelativeOrAbsolute) : new Uri("pack://application:,,,/SolneDor.Controls;component/Images/Error.png",
                                               UriKind.RelativeOrAbsolute);
            bi3.UriSource = tooltipUri;
            bi3.EndInit();
            Image tooltipImage = new Image
            {
                Source = bi3,
                Stretch = Stretch.None,
                VerticalAlignment = VerticalAlignment.Stretch
            };

            TextBlock errorTextFirstline = new TextBlock
            {
                FontWeight = FontWeights.Bold,
                Text = IsWarning ? "Datenbindungswarnung" : "Datenbindungsfehler",
                Padding = new Thickness(5)
            };

            // Splits the binding message for the tooltip: each "; " becomes a line break, and ".
            // BindingExpression:Path" becomes "." followed by a new line that starts with "Path",
            // so "A; B" shows as the two lines "A" and "B".
            TextBlock addTooltipText = new TextBlock
            {
                Text = (ErrorText ?? string.Empty).Replace("; ", "\n").Replace(". BindingExpression:Path", ".\nPath"),
                TextWrapping = TextWrapping.Wrap,
                Padding = new Thickness(5, 0, 5, 5),
                MinWidth = 200
            };

            tooltipImage.ToolTip = errorTextFirstline.Text + " " + addTooltipText.Text;
            // Keeps the tooltip open for up to 50,000 ms (50 seconds) so long messages can be
            // read.
            ToolTipService.SetShowDuration(tooltipImage, 50000);//high value to ensure the whole tooltip is shown, also with extra long errors --> https://stackoverflow.com/questions/44631650/long-tooltip-automatically-hiding

            _adornerChild = tooltipImage;

            // Registering the image as a visual child and then invalidating measure makes layout
            // call MeasureOverride and ArrangeOverride again.
            this.AddVisualChild(_adornerChild);
            this.InvalidateMeasure();
        }

        private void RemoveChild()
        {
            if (_adornerChild != null)
            {
                // The child is detached from the visual tree before the field is cleared, so
                // VisualChildrenCount drops to zero only after the removal.
                this.RemoveVisualChild(_adornerChild);
                this.InvalidateMeasure();
                _adornerChild = null;
            }
        }

        private string _adornerErrorText;

        public string ErrorText
        {
            get { return _adornerErrorText; }
            // Non-empty text rebuilds the image; null or empty text removes it.
            set
            {
                _adornerErrorText = value;
                if (!String.IsNullOrEmpty(this._adornerErrorText))
                {
                    CreateChild();
                }
                else
                {
                    RemoveChild();
                }
            }
        }

        public bool IsWarning { get; set; }

        private FrameworkElement _adornerChild;

        protected override Size MeasureOverride(Size constraint)
        {
            if (_adornerChild != null)
            {
                // The image is measured within a fixed 100 by 100 box, and its desired size
                // becomes the adorner's size, whatever constraint is passed in.
                _adornerChild.Measure(new Size(100, 100)); // since we know that our adorner child will have no children.
                return _adornerChild.DesiredSize;
            }
            return base.MeasureOverride(constraint);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // CHILD ELEMENT
            if (_adornerChild != null)
            {
                Point adornerLocation = new Point(0, 0);

                // Centers the image on the adorned element's top-left corner: a 16 by 16 image is
                // arranged at (-8, -8).
                adornerLocation.X -= _adornerChild.DesiredSize.Width / 2;
                adornerLocation.Y = (-1 * (_adornerChild.DesiredSize.Height / 2));

                _adornerChild.Arrange(new Rect(adornerLocation, _adornerChild.DesiredSize));
            }
            else
            {
                // With no image, the base arrange is skipped and the given size is returned
                // unchanged.
                return finalSize;
            }

            // BASE ELEMENT
            return base.ArrangeOverride(finalSize);
        }

        protected override int VisualChildrenCount
        {
            get
            {
                // Must agree with GetVisualChild: there is exactly one child while _adornerChild
                // is set and none otherwise.
                if (_adornerChild != null)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
        }

        protected override Visual GetVisualChild(int index)
        {
            if (index == 0 && _adornerChild != null)
            {
                return _adornerChild;
            }
            else
            {
                return base.GetVisualChild(index);
            }
        }
    }

}
