/*
 * Code-behind for the options panel of a complex scenario. It keeps typed input to digits. On a
 * left-button drag, it packs the selected rule, that rule's channel and the current options view
 * model into a DragScenarioViewModel and sends it with an image. Clicking that image later
 * restores those options and that rule here.
 */
#region

using System;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Input;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels.Counting;
using DataObject = System.Windows.DataObject;
using System.Windows.Media;
using System.Windows;

#endregion

namespace SolneDor.Controls {
  /// <summary>
  ///   Interaktionslogik für ComplexScenarioOptions.xaml
  /// </summary>
  public partial class ComplexScenarioOptions : UserControl {
    public ComplexScenarioOptions() {
      this.InitializeComponent();
    }


    private void CheckNumber(object sender, TextCompositionEventArgs e) {
      // The pattern matches any non-digit character, so typing "7" passes while "a" or "-" is
      // marked handled and never reaches the text box.
      Regex regex = new Regex("[^0-9]+");
      e.Handled = regex.IsMatch(e.Text);
    }


    private void OnMouseMove(object sender, System.Windows.Input.MouseEventArgs e) {
      base.OnMouseMove(e);


      if (e.LeftButton == MouseButtonState.Pressed) {
        ComplexOptionsViewModel vm = this.DataContext as ComplexOptionsViewModel;

        // With no selected rule there is nothing to drag, so the move is ignored.
        if (vm.SelectedRule != null) {
          DataObject dragData = new DataObject();

          // The drag visual copies the scenario border image at a fixed height of 30.
          Image borderImage = new Image() {
            AllowDrop = false,
            Name = this.BorderScenario.Name,
            Source = this.BorderScenario.Source,
            Stretch = Stretch.Fill,
            Height = 30,
            Width = this.BorderScenario.Width
          };

          VideoAnalysisRule rule = vm.SelectedRule;
          LightweightEntity channel = vm.GetChannelForRule(rule);
          DragScenarioViewModel shareViewModel = new DragScenarioViewModel(DragScenarioViewModel.MathSigns.NONE);
          shareViewModel.SetOptionData(this.DataContext as ComplexOptionsViewModel, rule, channel);

          // A new label copies the rule name label because a WPF element can have only one parent.
          // Its size comes from the rendered ActualHeight and ActualWidth.
          Label borderLabel = new Label();
          borderLabel.Content = this.ruleNameLabel.Content;
          borderLabel.Height = this.ruleNameLabel.ActualHeight;
          borderLabel.Width = this.ruleNameLabel.ActualWidth;
          borderLabel.Name = this.ruleNameLabel.Name;
          borderLabel.HorizontalAlignment = HorizontalAlignment.Center;
          borderLabel.VerticalAlignment = VerticalAlignment.Center;
          shareViewModel.Label = borderLabel;
          borderImage.DataContext = shareViewModel;
          // Releasing the left button on the dropped image brings the captured options back into
          // this control.
          borderImage.MouseLeftButtonUp += UpdateOptions;
          dragData.SetData(typeof(Image), borderImage);


          // DoDragDrop returns only when the drop ends. The image is stored under the Image type
          // as its data format.
          System.Windows.DragDrop.DoDragDrop(borderImage, dragData, DragDropEffects.Move);
        }
      }
    }

    private void UpdateOptions(Object sender, MouseButtonEventArgs e) {
      if (sender is Image image) {
        if (image.DataContext is DragScenarioViewModel viewModel) {
          // Replacing DataContext rebinds the whole panel to the captured options before the rule
          // is selected again in the list.
          this.DataContext = viewModel.OptionData;
          this.listBox1.SelectedItem = viewModel.Rule;
        }
      }
    }
  }
}
