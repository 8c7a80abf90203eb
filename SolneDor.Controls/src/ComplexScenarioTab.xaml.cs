/*
 * Joins the list of existing scenarios to the options panel. The constructor gives the list a
 * callback that copies a chosen scenario's settings into the panel's ComplexOptionsViewModel and
 * then refreshes the layout.
 */
#region

using System.Windows;
using System.Windows.Controls;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels.Counting;
using DataObject = System.Windows.DataObject;
using System.Security.Principal;

#endregion

namespace SolneDor.Controls {
  /// <summary>
  ///   Interaktionslogik für ComplexScenarioTab.xaml
  /// </summary>
  public partial class ComplexScenarioTab : UserControl {
    public ComplexScenarioTab() {
      this.InitializeComponent();

      this.ExistingScenarios.UpdateOptions = (NewScenarioViewModel data) => {
        // If the panel's DataContext is not a ComplexOptionsViewModel, the callback does nothing.
        if (this.ScenarioOptions.DataContext is ComplexOptionsViewModel options) {
          options.IsExistingScenario = true;
          options.IsScenarioRule = true;
          options.AverageIsChecked = data.MultipleAverage[0];
          options.SelectedTimeTemplate = data.SelectedTimeTemplate;
          options.StartTime = data.StartTime;
          options.EndTime = data.EndTime;

          // Only the first entry of each multiple-selection list is used. These lists are read at
          // index 0 with no count check, unlike the period list below.
          options.MathNumber = data.MultipleSelMathNumber[0];
          options.MathSignCountBetween = data.MultipleSelMathNumberBetween[0];
          options.RuleName = data.ScenarioName;
          options.SelectedIntervall = data.SelectedIntervall;
          options.SelectedMathSign = data.MultipleSelMathSign[0];
          options.SelectedNumberIndex = data.MultipleSelNumber[0];
          if (data.MultipleSelPeriod.Count > 0) {
            options.SelectedPeriod = data.MultipleSelPeriod[0];
          }
          options.SelectedRule = data.SelectedRule;
          // This overwrites the template set from data.SelectedTimeTemplate above, so the first
          // MultipleSelTime entry is the value that stays.
          options.SelectedTimeTemplate = data.MultipleSelTime[0];
          // Forces a synchronous layout pass so the panel shows the new values at once.
          this.ScenarioOptions.UpdateLayout();
        }
      };
    }
  }
}
