/*
 * Builds the configuration layer for an alarm manager extension: one general page, then one rule
 * page for each named group of counting templates read from the recognition agent.
 * CreateConfigPages walks the flat template list and collects neighbouring entries that share a
 * name and are typed 1 or 2. When a group ends, it fills a rule page's settings from the group's
 * last entry and draws the whole group onto the page's canvas through ParseToCanvas. The general
 * page's NewRule callback does the same for a rule the user has just created, then selects it.
 * Save and Apply both send every rule page through its SaveRuleHandler, and once a canvas loads,
 * its scenario image is centred.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using SolneDor.BusinessLogic;
using SolneDor.Base;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.Controls.ViewModels.Counting;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
    public class AlarmManagerExtensionConfigLayerViewModel : ConfigLayerViewModel
    {
        #region Properties
        /// <summary>
        /// Both agents are looked up again on every access, through the installation manager and
        /// this layer's InstallationID; nothing is cached here.
        /// </summary>
        public IRecognitionAgent RecAgent => InstallationManager.GetInstance().GetInstallation(this.InstallationID).RecognitionAgent;
        public IEntityAgent EntAgent => InstallationManager.GetInstance().GetInstallation(this.InstallationID).EntityAgent;
        #endregion

        #region ConfigPageViewModel/LayerViewModel - Override Methods
        /// <summary>
        /// Only pages of the rule type are saved, and the general page is not asked. The layer is
        /// closed after every rule has been handled, and null is returned because no asynchronous
        /// operation is started.
        /// </summary>
        protected override IAsyncResult Save()
        {
            foreach (ConfigPageViewModel ach in ConfigPages)
            {
                if (ach is AlarmManagerExtensionRuleConfigViewModel rule3)
                    rule3.SaveRuleHandler();

            }
            this.CloseLayer();
            return null;
        }

        /// <summary>
        /// Does the same saving as Save but keeps the layer open, and reports OK whatever the rule
        /// handlers did.
        /// </summary>
        protected override ErrorCode Apply()
        {
            foreach (ConfigPageViewModel ach in ConfigPages)
            {
                if (ach is AlarmManagerExtensionRuleConfigViewModel rule3)
                    rule3.SaveRuleHandler();
            }
            return ErrorCode.OK;
        }

        protected override void CreateConfigPages()
        {
            this.ConfigModeType = Resource1.Common_General;
            // The list arrives flat, so the entries of one rule must sit next to each other: the
            // grouping below compares each entry only with the entry that follows it.
            List<CountingTemplates> completeTemplates = this.RecAgent.GetAllTemplateData();
            AlarmManagerExtensionConfigPageViewModel viewModel = new AlarmManagerExtensionConfigPageViewModel();
            // Invoked by the general page with the templates of a newly stored rule. The caption
            // and names come from the first template, and the alarm and reset settings come from
            // the last one, where AddRuleHandler puts them. New pages start disabled and with type
            // 1.
            viewModel.NewRule = new Action<Collection<CountingTemplates>>(template =>
            {
                AlarmManagerExtensionRuleConfigViewModel confVM = new AlarmManagerExtensionRuleConfigViewModel(this.InstallationID);
                confVM.PageCaption = template.First().Name;
                confVM.RuleName = template.First().Name;
                confVM.RuleNameOnDataBase = template.First().Name;
                confVM.IsReportingOrCounting = 1;
                confVM.IsRuleEnabled = false;
                confVM.SelectedAlarm = EntAgent.GetLightweightEntity(template.Last().Alarm);
                confVM.Settings.SelectedIntervall = template.Last().ResetInterval;
                confVM.Settings.SelectedOperation = template.Last().AlarmCondition;
                confVM.Settings.SelectedTimeValue = template.Last().ResetTime;
                confVM.Settings.Value = template.Last().AlarmValue.ToString();
                ParseToCanvas(template, confVM.DropViewModel.CanvasCopy);
                // Unlike the pages added at load time, this page is also selected so the user
                // lands on the new rule.
                AddConfigPageAndSelect(confVM);
            });

            // The general page is added before the loop, so it precedes every rule page.
            AddConfigPage(viewModel);

            // oldName, connectedTemplates and viewModelRule carry state across iterations. runner
            // is always the index of compTemplate in completeTemplates and is used to peek at the
            // next entry.
            string oldName = string.Empty;
            Collection<CountingTemplates> connectedTemplates = new Collection<CountingTemplates>();
            AlarmManagerExtensionRuleConfigViewModel viewModelRule = null;
            int runner = 0;

            foreach (CountingTemplates compTemplate in completeTemplates)
            {
                // Entries of any other type are passed over, but runner still advances so the
                // index stays aligned.
                if (compTemplate.IsReportingOrCounting == 1 || compTemplate.IsReportingOrCounting == 2)
                {
                    // A new page starts only when the name differs from the previous kept entry.
                    // Example: names A, A, B create a page at index 0, reuse it at index 1, and
                    // create a second page at index 2.
                    if (oldName != compTemplate.Name)
                    {
                        viewModelRule = new AlarmManagerExtensionRuleConfigViewModel(this.InstallationID);
                        viewModelRule.PageCaption = compTemplate.Name;
                        viewModelRule.RuleName = compTemplate.Name;
                        viewModelRule.RuleNameOnDataBase = compTemplate.Name;
                    }
                    // The type is overwritten on every entry of the group, so the value of the
                    // last entry wins.
                    viewModelRule.IsReportingOrCounting = compTemplate.IsReportingOrCounting;
                    connectedTemplates.Add(compTemplate);
                    // The group closes at the end of the list, or when the next raw entry
                    // (whatever its type) carries a different name.
                    if (runner + 1 == completeTemplates.Count || compTemplate.Name != completeTemplates[runner + 1].Name)
                    {
                        // The enabled state, alarm and reset settings are taken from compTemplate,
                        // which at this point is the group's last entry.
                        ParseToCanvas(connectedTemplates, viewModelRule.DropViewModel.CanvasCopy);
                        viewModelRule.IsRuleEnabled = compTemplate.IsEnabled;
                        viewModelRule.SelectedAlarm = EntAgent.GetLightweightEntity(compTemplate.Alarm);
                        viewModelRule.Settings.SelectedIntervall = compTemplate.ResetInterval;
                        viewModelRule.Settings.SelectedOperation = compTemplate.AlarmCondition;
                        viewModelRule.Settings.SelectedTimeValue = compTemplate.ResetTime;
                        viewModelRule.Settings.Value = compTemplate.AlarmValue.ToString();
                        AddConfigPage(viewModelRule);
                        // The collection is emptied only after ParseToCanvas has read it
                        // synchronously, so the next group starts with no entries.
                        connectedTemplates.Clear();
                    }
                    oldName = compTemplate.Name;
                }
                runner++;
            }
        }

        /// <summary>
        /// Gathers all templates into one NewScenarioViewModel as parallel lists, where position i
        /// in each Multiple list belongs to template i. The scenario is then handed to
        /// ComplexScenarioManager, and the elements it returns are added to the canvas.
        /// ScenarioName, SelectedIntervall, StartTime, EndTime and FixIsSelected are single values,
        /// so the last template that sets them wins.
        /// </summary>
        public void ParseToCanvas(Collection<CountingTemplates> templates, Canvas canvas)
        {
            NewScenarioViewModel scenario = new NewScenarioViewModel(InstallationID);
            Collection<UIElement> ret;
            foreach (CountingTemplates templ in templates)
            {
                // Templates with a channel and rule ID, and those with -1 in either, go through
                // the same sequence of steps.
                if (templ.ChannelID != -1 && templ.RuleID != -1)
                {
                    scenario.ScenarioName = templ.Name;
                    scenario.MultipleAverage.Add(templ.Average);
                    scenario.SelectedIntervall = (NewQueryViewModel.Period)templ.Intervall;
                    scenario.MultipleChannelID.Add(templ.ChannelID);
                    scenario.MultipleCombSigns.Add(templ.CombSign);
                    scenario.MultiplePeriod.Add(templ.Intervall);
                    scenario.MultipleRuleID.Add(templ.RuleID);
                    scenario.MultipleSelMathNumber.Add(templ.RestrictionNumber);
                    scenario.MultipleSelMathNumberBetween.Add(templ.RestrictionNumberBetween);
                    try
                    {
                        // If RestrictionSign cannot be converted, 0 is added instead, so this list
                        // keeps one entry for each template.
                        scenario.MultipleSelMathSign.Add(Convert.ToInt32(templ.RestrictionSign));
                    }
                    catch (Exception ex)
                    {
                        scenario.MultipleSelMathSign.Add(0);
                    }
                    scenario.MultipleSelNumber.Add(templ.Number);
                    // A Period containing '/' is a fixed range of two long values, start/end. For
                    // example, "100/200" sets StartTime from 100 and EndTime from 200 and selects
                    // the fixed mode; in that case nothing is added to MultipleSelPeriod.
                    if (templ.Period.Contains("/"))
                    {
                        string[] temp = templ.Period.Split('/');
                        try
                        {
                            scenario.StartTime = TimeConversion.LongToDateTime(Convert.ToInt64(temp[0]));
                            scenario.EndTime = TimeConversion.LongToDateTime(Convert.ToInt64(temp[1]));
                        }
                        catch (Exception ex)
                        {
                        }
                        scenario.FixIsSelected = true;
                    }
                    else
                    {
                        try
                        {
                            // A plain count such as "12" adds 12; text that is not numeric adds 0.
                            scenario.MultipleSelPeriod.Add(Convert.ToInt32(templ.Period));
                        }
                        catch (Exception)
                        {
                            scenario.MultipleSelPeriod.Add(0);
                        }
                        scenario.FixIsSelected = false;
                    }
                    try
                    {
                        // TimeIntervall follows the same rule, with 0 standing in for a value that
                        // does not convert.
                        scenario.MultipleSelTime.Add(Convert.ToInt32(templ.TimeIntervall));
                    }
                    catch (Exception)
                    {
                        scenario.MultipleSelTime.Add(0);
                    }
                }
                else
                {
                    scenario.ScenarioName = templ.Name;
                    scenario.MultipleAverage.Add(templ.Average);
                    scenario.SelectedIntervall = (NewQueryViewModel.Period)templ.Intervall;
                    scenario.MultipleChannelID.Add(templ.ChannelID);
                    scenario.MultipleCombSigns.Add(templ.CombSign);
                    scenario.MultiplePeriod.Add(templ.Intervall);
                    scenario.MultipleRuleID.Add(templ.RuleID);
                    scenario.MultipleSelMathNumber.Add(templ.RestrictionNumber);
                    scenario.MultipleSelMathNumberBetween.Add(templ.RestrictionNumberBetween);
                    try
                    {
                        scenario.MultipleSelMathSign.Add(Convert.ToInt32(templ.RestrictionSign));
                    }
                    catch (Exception ex)
                    {
                        scenario.MultipleSelMathSign.Add(0);
                    }
                    scenario.MultipleSelNumber.Add(templ.Number);
                    if (templ.Period.Contains("/"))
                    {
                        string[] temp = templ.Period.Split('/');
                        try
                        {
                            scenario.StartTime = TimeConversion.LongToDateTime(Convert.ToInt64(temp[0]));
                            scenario.EndTime = TimeConversion.LongToDateTime(Convert.ToInt64(temp[1]));
                        }
                        catch (Exception ex)
                        {
                            
                        }
                        scenario.FixIsSelected = true;
                    }
                    else
                    {
                        try
                        {
                            scenario.MultipleSelPeriod.Add(Convert.ToInt32(templ.Period));
                        }
                        catch (Exception)
                        {
                            scenario.MultipleSelPeriod.Add(0);
                        }
                        scenario.FixIsSelected = false;
                    }
                    try
                    {
                        scenario.MultipleSelTime.Add(Convert.ToInt32(templ.TimeIntervall));
                    }
                    catch (Exception)
                    {
                        scenario.MultipleSelTime.Add(0);
                    }
                }
            }
            // Complex elements are built only when the first template's CombSign is not empty.
            // Otherwise ret stays null and the canvas receives no children.
            ret = null;
            if (scenario.MultipleCombSigns.First() != string.Empty)
            {
                ret = ComplexScenarioManager.ParseScenarioToComplex(scenario, EntAgent);
            }
            if (null != ret)
            {
                foreach (var child in ret)
                {
                    canvas.Children.Add(child);
                    // An image whose DragScenarioViewModel carries a Label gets that label added
                    // as a separate canvas child, straight after the image.
                    if (child is Image image)
                    {
                        DragScenarioViewModel callmodel = image.DataContext as DragScenarioViewModel;
                        if (callmodel.Label != null)
                        {
                            canvas.Children.Add(callmodel.Label);
                        }
                    }
                }
            }

            // Actual sizes in WPF are zero until layout has run, so centring is deferred to the
            // canvas's Loaded event.
            canvas.Loaded += CanvasCopy_LayoutUpdated;
        }

        /// <summary>
        /// Runs when a filled canvas loads. Every Image child has its Width pinned to its current
        /// rendered width, but only the last Image found is centred. Example: a canvas 400 wide and
        /// an image 100 wide give Left = 200 - 50 = 150.
        /// </summary>
        private void CanvasCopy_LayoutUpdated(object sender, RoutedEventArgs e)
        {
            Canvas canvas = sender as Canvas;
            // A canvas that is not a Canvas, or that holds exactly one child, is left untouched.
            if (null != canvas && canvas.Children.Count != 1)
            {
                Image image = null;
                foreach (var child in canvas.Children)
                {
                    if (child.GetType() == typeof(Image))
                    {
                        image = child as Image;
                        if (null != image)
                        {
                            image.Width = image.ActualWidth;
                        }
                    }
                }
                if (null == image)
                {
                    return;
                }
                Canvas.SetLeft(image, canvas.ActualWidth / 2 - image.ActualWidth / 2);
                Canvas.SetTop(image, canvas.ActualHeight / 2 - image.ActualHeight / 2);
                DragScenarioViewModel callmodel = image.DataContext as DragScenarioViewModel;

                if (null != callmodel)
                {
                    // Layout is forced first, so the new Left and Top are in effect before the
                    // drag model recomputes its position from the image.
                    canvas.UpdateLayout();
                    callmodel.SetNewPosition(image);
                }
            }
        }
        #endregion
    }
}
