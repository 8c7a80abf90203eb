/*
 * Shows a palette of four math-operation images (And, Minus, Mul, Plus) from which new nodes are
 * dragged. With the left button held, OnMouseMove finds the image under the pointer, clones it
 * through a XAML round trip, attaches a DragScenarioViewModel whose sign follows the clone's name,
 * and starts a Move drag that carries the clone as Image data. The clone is never a child of the
 * drop canvas yet, so ComplexScenarioDropArea.OnDrop treats it as a new element and adds it there.
 * The palette images themselves are never moved.
 */
using SolneDor.Controls.ViewModels.Counting;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Xml;

namespace SolneDor.Controls
{
    /// <summary>
    /// Interaction logic for ComplexScenarioMathOp.xaml
    /// </summary>
    public partial class ComplexScenarioMathOp : UserControl
    {
        public ComplexScenarioMathOp()
        {
            InitializeComponent();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DataObject dataObject = new DataObject();
                // A direct hit test is tried first. When it does not return an Image, the pointer
                // is tested against each palette image's bounding box instead.
                Image image = VisualTreeHelper.HitTest(this, e.GetPosition(this)).VisualHit as Image;
                if (image == null)
                {
                    Point position = e.GetPosition(this);
                    // Each image's top-left corner is mapped into this control's coordinates with
                    // TransformToAncestor. The boxes are checked in the order And, Minus, Mul,
                    // Plus, and the first match wins. Every box uses MathOpAnd's ActualWidth and
                    // ActualHeight. Example: MathOpMinus at (0, 50) with MathOpAnd 40x40 covers
                    // (0..40, 50..90), so the point (20, 70) selects Minus.
                    Point point = MathOpAnd.TransformToAncestor(this).Transform(new Point(0.0, 0.0));
                    if (position.X >= point.X && position.Y >= point.Y && position.X <= point.X + MathOpAnd.ActualWidth && position.Y <= point.Y + MathOpAnd.ActualHeight)
                    {
                        image = MathOpAnd;
                    }
                    else
                    {
                        point = MathOpMinus.TransformToAncestor(this).Transform(new Point(0.0, 0.0));
                        if (position.X >= point.X && position.Y >= point.Y && position.X <= point.X + MathOpAnd.ActualWidth && position.Y <= point.Y + MathOpAnd.ActualHeight)
                        {
                            image = MathOpMinus;
                        }
                        else
                        {
                            point = MathOpMul.TransformToAncestor(this).Transform(new Point(0.0, 0.0));
                            if (position.X >= point.X && position.Y >= point.Y && position.X <= point.X + MathOpAnd.ActualWidth && position.Y <= point.Y + MathOpAnd.ActualHeight)
                            {
                                image = MathOpMul;
                            }
                            else
                            {
                                point = MathOpPlus.TransformToAncestor(this).Transform(new Point(0.0, 0.0));
                                if (position.X >= point.X && position.Y >= point.Y && position.X <= point.X + MathOpAnd.ActualWidth && position.Y <= point.Y + MathOpAnd.ActualHeight)
                                {
                                    image = MathOpPlus;
                                }
                                else
                                {
                                    image = null;
                                }
                            }
                        }
                    }
                }
                if (image != null)
                {
                    // XamlWriter.Save and XamlReader.Load build an independent copy, so the
                    // palette image keeps its place and the copy can be given a new visual parent
                    // on the drop canvas. The copy keeps the original's Name, which the checks
                    // below rely on.
                    Image image2 = (Image)XamlReader.Load(XmlReader.Create(new StringReader(XamlWriter.Save(image))));
                    // The names are checked in the order Plus, Minus, Mul; any other name becomes
                    // AND.
                    if (image2.Name.Contains("Plus"))
                    {
                        image2.DataContext = new DragScenarioViewModel(DragScenarioViewModel.MathSigns.PLUS);
                    }
                    else if (image2.Name.Contains("Minus"))
                    {
                        image2.DataContext = new DragScenarioViewModel(DragScenarioViewModel.MathSigns.MINUS);
                    }
                    else if (image2.Name.Contains("Mul"))
                    {
                        image2.DataContext = new DragScenarioViewModel(DragScenarioViewModel.MathSigns.MULTIPLICATION);
                    }
                    else
                    {
                        image2.DataContext = new DragScenarioViewModel(DragScenarioViewModel.MathSigns.AND);
                    }
                    if (image != null)
                    {
                        // The data is stored under typeof(Image), the format
                        // ComplexScenarioDropArea.OnDrop reads. DoDragDrop blocks until the drop
                        // finishes.
                        dataObject.SetData(typeof(Image), image2);
                        DragDrop.DoDragDrop(this, dataObject, DragDropEffects.Move);
                    }
                }
            }
        }

    }
}
