/// <summary>
/// Namespace where all Client Codes are located.
/// </summary>
namespace SolneDor.Controls
{
     #region Using Directives

    using SolneDor.Base;
    using SolneDor.Controls.ViewModels.Counting;
    using SolneDor.BusinessLogic;
    using SolneDor.BusinessLogic.HeavyweightEntities;
    using SolneDor.TextResources;
    using SolneDor.Media;
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Shapes;
#endregion

    /// <summary>
    /// ViewModel Class for ComplexScenarioView.
    /// </summary>
      public class DragScenarioViewModel
      {
          #region Nested

          /// <summary>
          /// Enum for all math. Operators.
          /// </summary>
          public enum MathSigns { PLUS, MINUS, MULTIPLICATION, AND, NONE };
        #endregion
        #region Attributes

        /// <summary>
        /// Attributes and Properties.
        /// </summary>
        public LightweightEntity Channel;

        /// <summary>
        /// Analysis rule stored by SetOptionData together with Channel.
        /// </summary>
        public VideoAnalysisRule Rule;

        /// <summary>
        /// Built from the options passed to SetOptionData; left unchanged when those options are
        /// null.
        /// </summary>
        public ComplexOptionsViewModel OptionData;

        public bool HasParent;

        /// <summary>
        /// Fixed by the constructor; nothing in this class changes it afterwards.
        /// </summary>
        public MathSigns SignValue;

        /// <summary>
        /// Each entry pairs a child image, placed to the left of this node, with the line that
        /// connects it. SetNewPosition lays them out in list order.
        /// </summary>
        public List<Tuple<Image, Line>> Children;

        /// <summary>
        /// Image of the node this one is attached to, with ParentLine as the connecting line;
        /// CheckParents clears both.
        /// </summary>
        public Image Parent;

        public Line ParentLine;

        /// <summary>
        /// CheckParents sets it to false when the parent's last child is removed; nothing here sets
        /// it to true.
        /// </summary>
        public bool HasChildren;

        /// <summary>
        /// When set, SetNewPosition keeps it 5 units right of and below the top-left corner of this
        /// node's image.
        /// </summary>
        public Label Label;
        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="sign">Value for Operator.</param>
        public DragScenarioViewModel(MathSigns sign)
        {
            SignValue = sign;
            Children = new List<Tuple<Image, Line>>();
        }
        #endregion

        #region Methods
        
        /// <summary>
        /// Method for updating Connector Lines.
        /// </summary>
        /// <param name="border">Parent Image.</param>
        public void SetNewPosition(Image border)
          {
              double initialLeft;

              double initialTop;

              double newChildTop = 0;

              Image previousImage = null;

              // Child positions derive from the parent's canvas coordinates, so border must
              // already be placed on a Canvas.
              initialLeft = Canvas.GetLeft(border);

              initialTop = Canvas.GetTop(border);

              border.VerticalAlignment = VerticalAlignment.Stretch;

              border.HorizontalAlignment = HorizontalAlignment.Stretch;
              
              // Fill lets the image follow the explicit Height that is set below when the node
              // grows.
              border.Stretch = Stretch.Fill;

              foreach (Tuple<Image, Line> tuple in Children)
              {
                  // Pins Height to the rendered height on every pass, so the growth step below
                  // adds to what is currently shown.
                  border.Height = border.ActualHeight;

                  // Following children sit 5 units below the previous child, a single child is
                  // centred half its height below the parent's top, and the first of several
                  // starts 5 units plus its full height down. Example with parent top 100 and
                  // children 40 high: one child gives a line at 120, two children give 145 and
                  // then 125 + 40 + 5 + 20 = 190.
                  if (previousImage != null)
                  {
                      newChildTop = Canvas.GetTop(previousImage) + previousImage.ActualHeight + 5 + tuple.Item1.ActualHeight / 2;
                  }
                  else if (Children.Count == 1)
                  {
                      newChildTop = initialTop +  tuple.Item1.ActualHeight / 2;
                  }
                  else
                  {
                      newChildTop = initialTop + 5 + tuple.Item1.ActualHeight;
                  }

                  // Keeps the line's horizontal length but moves its right end to the parent's
                  // left edge; a 50-unit line with parent left 300 then runs from 250 to 300.
                  tuple.Item2.X1 = initialLeft - (tuple.Item2.X2 - tuple.Item2.X1);

                  tuple.Item2.X2 = initialLeft;

                  tuple.Item2.Y1 = newChildTop;

                  tuple.Item2.Y2 = newChildTop;

                  // The child image ends where the line starts, so it sits entirely to the left of
                  // the line.
                  Canvas.SetLeft(tuple.Item1, tuple.Item2.X1 - tuple.Item1.ActualWidth);

                  // When the child reports no usable height, half its width stands in to centre it
                  // on the line.
                  if (double.IsNaN(tuple.Item1.ActualHeight))
                  {
                      Canvas.SetTop(tuple.Item1, tuple.Item2.Y1 - tuple.Item1.ActualWidth/2);
                  }
                  else
                  {
                      Canvas.SetTop(tuple.Item1, tuple.Item2.Y1 - tuple.Item1.ActualHeight/2);
                  }

                  // Each child image's DataContext is expected to be a DragScenarioViewModel.
                  DragScenarioViewModel subVM = tuple.Item1.DataContext as DragScenarioViewModel;

                  if (subVM.Label != null)
                  {
                      Canvas.SetLeft(subVM.Label, Canvas.GetLeft(tuple.Item1) + 5);

                      Canvas.SetTop(subVM.Label, Canvas.GetTop(tuple.Item1) + 5);
                  }

                  // A child with no Channel is treated as an operator node and its own children
                  // are laid out recursively, so moving one node repositions everything to its
                  // left.
                  if (subVM.Channel == null)
                  {
                      subVM.SetNewPosition(tuple.Item1);
                  }
                  
                  // When a connector falls below the parent's bottom edge, the parent grows by the
                  // child's height plus 5. UpdateLayout refreshes ActualHeight so the next pass
                  // measures the enlarged image.
                  if (newChildTop > initialTop + border.ActualHeight)
                  {
                      border.Height = border.Height + tuple.Item1.ActualHeight + 5;

                      border.UpdateLayout();
                  }

                  previousImage = tuple.Item1;
              }
          }

          /// <summary>
          /// Method checks if the Parents should be inforned about deletion from Child.
          /// </summary>
          /// <param name="border">Parent Image.</param>
          /// <returns>The Line if its a Parents Child, othersie Null.</returns>
          public Line CheckParents(Image border)
          {
              // Detaches this node from its parent and returns the removed connector so the caller
              // can take it off the canvas; returns null when there is no parent link.
              if (Parent != null && ParentLine != null)
              {
                  Line lin = ParentLine;

                  DragScenarioViewModel vm = Parent.DataContext as DragScenarioViewModel;

                  // ReduceHeight reads Parent through border's DataContext, so it must run before
                  // the links are cleared below.
                  vm.ReduceHeight(border);

                  // Tuples compare by their items, so a new tuple holding the same image and line
                  // finds the stored entry.
                  vm.Children.Remove(new Tuple<Image, Line>(border, ParentLine));

                  // Lays out the remaining children again so the gap left by this node closes.
                  vm.SetNewPosition(Parent);

                  if (vm.Children.Count == 0)
                  {
                      vm.HasChildren = false;
                  }

                  Parent = null;
                  ParentLine = null;

                  return lin;
              }
              else
              {
                  return null;
              }
          }

          /// <summary>
          /// Method writes configured options to cache
          /// </summary>
          /// <param name="data">Configured Options.</param>
          /// <param name="rule">Dataabsed Rule.</param>
          /// <param name="channel">Channel of Selection.</param>
          public void SetOptionData(ComplexOptionsViewModel data, VideoAnalysisRule rule, LightweightEntity channel)
          {
              // Null options leave Channel, Rule and OptionData as they were. A non-null channel
              // marks the node as one that SetNewPosition does not descend into.
              if (data != null)
              {
                  Channel = channel;

                  Rule = rule;

                  OptionData = new ComplexOptionsViewModel(data);
              }
          }

          /// <summary>
          /// Method resizes Parents height.
          /// </summary>
          /// <param name="image"></param> Parent Image.
          public void ReduceHeight(Image image)
          {
              // Sizes the parent of image to fit its other children, adding each child's height
              // plus 20, and never goes below 64. Example: two remaining children 40 high give
              // 120, while one child 30 high gives 50, so 64 is used.
              DragScenarioViewModel selfVM = image.DataContext as DragScenarioViewModel;

              if (selfVM != null)
              {
                  // The view model of image must have a Parent when this runs.
                  DragScenarioViewModel vm = selfVM.Parent.DataContext as DragScenarioViewModel;

                  if (vm != null)
                  {
                      double height = 0;
                      foreach (Tuple<Image, Line> tuple in vm.Children)
                      {
                          // The image being removed is skipped, so the height already excludes it
                          // while it is still in the Children list.
                          if (tuple.Item1 != image)
                          {
                              height += tuple.Item1.ActualHeight;
                              height += 20;
                          }
                      }

                      if (height > 64)
                      {
                          selfVM.Parent.Height = height;
                      }
                      else
                      {
                          selfVM.Parent.Height = 64;
                      }

                      selfVM.Parent.UpdateLayout();
                  }
              }
          }
        #endregion
      }
}
