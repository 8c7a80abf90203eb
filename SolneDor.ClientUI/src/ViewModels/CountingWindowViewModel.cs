/*
 * Sets up the counting window: the constructor builds six child view models, subscribes to two of
 * their selection events, and hands each of them references to the others it works with. A
 * save-as-template command on the query list is passed out to the host through a delegate.
 * Choosing a chart style moves the tab control to tab index 1, passes the chart type on and marks
 * the export data as modified. A change of tab selection turns printing on or off. Public helper
 * methods write synthetic counting rows for each channel and rule through the query view model's
 * agents. A second class is a relay command that shows the multi-installation login dialog
 * modally, saves its changes, and falls back to choosing an installation when none remain.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels;
using SolneDor.Controls.ViewModels.Counting;

namespace SolneDor.ClientUI.ViewModels
{
    /// <summary>
    /// Owns the child view models of the counting window and relays events between them. It holds
    /// no counting data of its own.
    /// </summary>
    public class CountingWindowViewModel : DependencyObject
    {
        #region Private

        /// <summary>
        /// Kept only to build NewQueryViewModel, which receives it in the constructor.
        /// </summary>
        private Guid _installationID;

        #endregion

        #region Public Properties

        public ChartStyleViewModel ChartStyleVm { get; protected set; }

        public CountingTabControlViewModel CountingTabControlVm { get; protected set; }

        public ExportDataViewModel ExportDataVm { get; protected set; }

        public NewQueryViewModel NewQueryVm { get; protected set; }

        public PrintChartViewModel PrintChartVm { get; protected set; }

        public QuerysViewModel QuerysVm { get; protected set; }

        /// <summary>
        /// Set by the host. SaveQueryAsTemplateHandler invokes it without a null check, so it must
        /// be assigned before the save-as-template command can run.
        /// </summary>
        public Action<NewQueryViewModel> DelegateSaveTemplate;

        #endregion

        #region ctor

        /// <summary>
        /// Every child view model is created before any SetViewModels call, because each of those
        /// calls passes references to the other instances. Calling them earlier would pass null
        /// properties.
        /// </summary>
        public CountingWindowViewModel(Guid installationID)
        {
            _installationID = installationID;
            ChartStyleVm = new ChartStyleViewModel();
            ChartStyleVm.SelectionChanged += ChartStyle_EventSelectionChanged;
            CountingTabControlVm = new CountingTabControlViewModel();
            CountingTabControlVm.SelectionChanged += EnablePrint_EventSelectionChanged;

            ExportDataVm = new ExportDataViewModel();
            NewQueryVm = new NewQueryViewModel(_installationID);
            PrintChartVm = new PrintChartViewModel();
            QuerysVm = new QuerysViewModel();
            // The command ignores its parameter and reads the checked state from QuerysVm.Querys
            // instead.
            QuerysVm.SaveQueryAsTemplate = new RelayCommand((param) => SaveQueryAsTemplateHandler());
            // Cross-wiring starts only after all six instances exist. It links the tab control,
            // export, new-query, print and query-list view models in both directions.
            CountingTabControlVm.SetNewQueryVm(NewQueryVm);
            CountingTabControlVm.SetQuerysVm(QuerysVm);
            ExportDataVm.SetViewModels(QuerysVm, CountingTabControlVm, NewQueryVm, ChartStyleVm);
            NewQueryVm.SetViewModels(QuerysVm, CountingTabControlVm);
            PrintChartVm.SetViewModels(QuerysVm, NewQueryVm, CountingTabControlVm);
            QuerysVm.SetViewModels(NewQueryVm, CountingTabControlVm);
        }

        /// <summary>
        /// Hands only the first checked query to DelegateSaveTemplate, then stops looking. If no
        /// query is checked, nothing is saved.
        /// </summary>
        private void SaveQueryAsTemplateHandler()
        {
            foreach (CheckableViewModel<NewQueryViewModel> item in QuerysVm.Querys)
            {
                if (item.IsChecked)
                {
                    DelegateSaveTemplate.Invoke(item.Value);
                    break;
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Switches the tab control to index 1 before forwarding the chart type. It then sets
        /// ChartModified so the export view model knows the chart differs from its last state.
        /// </summary>
        private void ChartStyle_EventSelectionChanged(ChartStyleViewModel.ChartType chartStyle)
        {
            CountingTabControlVm.SelectedTab = 1;
            CountingTabControlVm.SelectedChartChanged(chartStyle);
            ExportDataVm.ChartModified = true;
        }

        /// <summary>
        /// Fired by the tab control; forwards the flag unchanged to the print view model.
        /// </summary>
        private void EnablePrint_EventSelectionChanged(bool enablePrint)
        {
            PrintChartVm.EnablePrintChanged(enablePrint);
        }

        #endregion
        #region AddTestData
        //Performance-Test start 
        public void AddTestDataForJoinCheck(DateTime dateTime)
        {
            // For each channel, clears the counting data of every rule, then writes one row per
            // minute over the three hours from dateTime. Each row has a one-minute interval and
            // delta 1. The method returns at the first failed lookup, delete or insert, and any
            // exception ends it without propagating. Each channel needs at least two rules,
            // because Rules[1] is indexed. Example: if dateTime is 10:00, the rows are 10:00–10:59
            // for rule 0, 11:00–11:59 for rules 0 and 1, and 12:00–12:59 for rule 1. That makes
            // 240 rows per channel.
            try
            {
                // A single instance is reused for every insert, with its fields overwritten before
                // each AddCountEventData call.
                CountingEventData countingEventData = new CountingEventData();
                DateTime tempDateTime = new DateTime(dateTime.Ticks);
                int timeCount = 0;
                foreach (LightweightEntity lightweightEntity in NewQueryVm.Channels)
                {
                    MethodResult<VideoAnalysis> methodResult = NewQueryVm.EntAgent.GetHeavyweightEntityByID<VideoAnalysis>(lightweightEntity.ID);
                    if (methodResult.Result != Error.OK)
                    {
                        return;
                    }
                    foreach (var item in methodResult.ReturnValue.Rules)
                    {
                        if (NewQueryVm.RecAgent.DeleteCountingData(item.UniqueID) != Error.OK)
                        {
                            return;
                        }
                    }
                    // Restarts the minute walk for each channel. The loop ends when the walk
                    // equals dateTime plus three hours, which one-minute steps reach after 180
                    // passes.
                    tempDateTime = new DateTime(dateTime.Ticks);
                    while (tempDateTime.CompareTo(dateTime.AddHours(3)) != 0)
                    {

                        if (tempDateTime.CompareTo(dateTime.AddHours(1)) < 0)
                        {

                            VideoAnalysisRuleOV6 videoAnalysisRule1 = methodResult.ReturnValue.Rules[0];
                          
                                countingEventData.ChannelId = lightweightEntity.ID;
                                countingEventData.Delta = 1;
                                countingEventData.EndTime = TimeConversion.DateTimeToLong(tempDateTime.AddMinutes(1));
                                countingEventData.RuleId = videoAnalysisRule1.UniqueID;
                                countingEventData.StartTime = TimeConversion.DateTimeToLong(tempDateTime);
                            
                            


                            if (NewQueryVm.RecAgent.AddCountEventData(countingEventData) != Error.OK)
                            {
                                return;
                            }
                        }
                        else if (tempDateTime.CompareTo(dateTime.AddHours(2)) < 0)
                        {
                            VideoAnalysisRuleOV6 videoAnalysisRule1 = methodResult.ReturnValue.Rules[0];
                            countingEventData.ChannelId = lightweightEntity.ID;
                            countingEventData.Delta = 1;
                            countingEventData.EndTime = TimeConversion.DateTimeToLong(tempDateTime.AddMinutes(1)); ;
                            countingEventData.RuleId = videoAnalysisRule1.UniqueID;
                            countingEventData.StartTime = TimeConversion.DateTimeToLong(tempDateTime);
                            if (NewQueryVm.RecAgent.AddCountEventData(countingEventData) != Error.OK)
                            {
                                return;
                            }

                            // The second insert keeps the channel and interval from the first and
                            // changes only the rule. Each minute of the second hour therefore gets
                            // one row for rule 0 and one for rule 1.
                            videoAnalysisRule1 = methodResult.ReturnValue.Rules[1];                         
                            countingEventData.Delta = 1;
                            countingEventData.RuleId = videoAnalysisRule1.UniqueID;
                           
                            if (NewQueryVm.RecAgent.AddCountEventData(countingEventData) != Error.OK)
                            {
                                return;
                            }

                        }
                        else if (tempDateTime.CompareTo(dateTime.AddHours(3)) < 0)
                        {
                            VideoAnalysisRuleOV6 videoAnalysisRule2 = methodResult.ReturnValue.Rules[1];
                          
                            countingEventData.ChannelId = lightweightEntity.ID;
                            countingEventData.Delta = 1;
                            countingEventData.EndTime = TimeConversion.DateTimeToLong(tempDateTime.AddMinutes(1)); ;
                            countingEventData.RuleId = videoAnalysisRule2.UniqueID;
                            countingEventData.StartTime = TimeConversion.DateTimeToLong(tempDateTime);
                            if (NewQueryVm.RecAgent.AddCountEventData(countingEventData) != Error.OK)
                            {
                                return;
                            }
                        }

                        tempDateTime = tempDateTime.AddMinutes(1);
                        timeCount++;
                    }
                }

            }
            catch (System.Exception e)
            {

            }    
        }

        /// <summary>
        /// Steps a one-minute window back from now for 43200 × 3 = 129600 passes, which covers 90
        /// days. Each pass writes one row per rule of every channel, with a random delta from 0 to
        /// 19, since the upper bound of Random.Next is exclusive. Insert results are not checked.
        /// </summary>
        public void AddTestData()
        {
            long count = 0;
            DateTime endTimeTemp = DateTime.Now;
            DateTime startTimeTemp = DateTime.Now;
            // endTimeTemp starts one minute before startTimeTemp and is written as the row's
            // StartTime, while startTimeTemp becomes its EndTime. Together they give a one-minute
            // interval ending at the later time.
            endTimeTemp = endTimeTemp.AddMinutes(-1);            
            Random ran = new Random();
            CountingEventData cd = new CountingEventData();
            int outputLineNUm = 43200;
            int noSaveNum = 0;
            while (count < ( outputLineNUm*3))
            {              
                foreach (var item in NewQueryVm.Channels)
                {
                    cd.ChannelId = item.ID;
                    // Uses ReturnValue without checking Result.
                    VideoAnalysis videoAnalysis = NewQueryVm.EntAgent.GetHeavyweightEntityByID<VideoAnalysis>(cd.ChannelId).ReturnValue;
                    cd.StartTime = TimeConversion.DateTimeToLong(endTimeTemp);
                    cd.EndTime = TimeConversion.DateTimeToLong(startTimeTemp);
                    if (videoAnalysis.Rules.Count != 0)
                    {
                        foreach (var item2 in videoAnalysis.Rules)
                        {
                            cd.RuleId = item2.UniqueID;
                            cd.Delta = ran.Next(0, 20);
                            NewQueryVm.RecAgent.AddCountEventData(cd);
                            // The counter starts at 0 and resets to 1, so the first line prints at
                            // the 1001st row and then every 1000 rows after that.
                            if (noSaveNum == 1000)
                            {
                                Console.WriteLine("Line: {0};Channel: {1},Rule: {2},start: {3},Delta: {4}",count,videoAnalysis.Name,item2.RuleName,endTimeTemp.ToShortDateString(),cd.Delta);
                                noSaveNum = 1;
                            }
                            else
                            {
                                noSaveNum++;
                            }
                        }
                    }
                }


                endTimeTemp = endTimeTemp.AddMinutes(-1);
                startTimeTemp = startTimeTemp.AddMinutes(-1);
                count++;                             
            }

            Console.WriteLine( "Insert Data completed!!!");
        }

        /// <summary>
        /// For every rule of every channel, fills minute rows backwards from the current minute,
        /// with a random delta from 0 to 4. If the rule has no stored rows, it fills one month
        /// back. Otherwise it fills back to the latest stored EndTime. If the query fails, that
        /// rule is skipped.
        /// </summary>
        public void NewAddTestData()
        {
           
            Random ran = new Random();
            CountingEventData cd = new CountingEventData();
            // Rounds the current TimeConversion value down to a multiple of 60000 before
            // converting it back. For example, 125000 becomes floor(2.083) × 60000 = 120000.
            DateTime startTimeTemp = TimeConversion.LongToDateTime((long)((Math.Floor(TimeConversion.NowAsLong / (1000.0 * 60))) * 1000 * 60));
            
            foreach (var item in NewQueryVm.Channels)
            {

                VideoAnalysis videoAnalysis = NewQueryVm.EntAgent.GetHeavyweightEntityByID<VideoAnalysis>(item.ID).ReturnValue;
                foreach (var item2 in videoAnalysis.Rules)
                {

                    DateTime tempStartTime = startTimeTemp;
                    DateTime tempEndTime = startTimeTemp;
                    tempStartTime = tempStartTime.AddMinutes(-1);
                    // Reads the rule's existing rows whose START_TIME lies between 1 January 2000
                    // and now. Only their EndTime values are used below.
                    MethodResult<IEnumerable<CountingEventData>> methodResult = NewQueryVm.RecAgent.GetCountingQueryData("Select DELTA, START_TIME, END_TIME, RULE_ID, CHANNEL_ID From COUNTING_EVENT_DATA where CHANNEL_ID = " + item.ID + " AND RULE_ID = " + item2.UniqueID +
                    " AND START_TIME between " + TimeConversion.DateTimeToLong(new DateTime(2000, 1, 1)) + " AND " + TimeConversion.DateTimeToLong(DateTime.Now));
                    string s = string.Empty;
                    if (methodResult.Result == Error.OK)
                    {
                          List<CountingEventData> countingDataList = new List<CountingEventData>(methodResult.ReturnValue);

                      
                          cd.ChannelId = item.ID;
                          cd.RuleId = item2.UniqueID;
                        if (countingDataList.Count == 0)
                        {
                            int noSaveNum = 0;
                            long lineNum = 0;
                            // The walk starts one minute before startTimeTemp and moves in whole
                            // minutes. A month back keeps the time of day, so the walk reaches
                            // startTimeTemp.AddMonths(-1) exactly, and the loop ends before
                            // writing a row that starts there.
                            while (tempStartTime != startTimeTemp.AddMonths(-1))
                            {
                                cd.Delta = ran.Next(0, 5);
                                cd.StartTime = TimeConversion.DateTimeToLong(tempStartTime);
                                cd.EndTime = TimeConversion.DateTimeToLong(tempEndTime);
                                NewQueryVm.RecAgent.AddCountEventData(cd);
                                if (noSaveNum == 1000)
                                {
                                    s += "Line: " + lineNum + ";Channel: " + item.Name + ",Rule: " + item2.RuleName + ",start: " + tempStartTime.ToShortDateString() + ",Delta: " + cd.Delta + ""; ;
                                    noSaveNum = 1;
                                }
                                else
                                {
                                    noSaveNum++;
                                }

                                tempStartTime = tempStartTime.AddMinutes(-1);
                                tempEndTime = tempEndTime.AddMinutes(-1);
                                lineNum++;
                            }
                        }
                        else
                        {
                            int noSaveNum = 0;
                            long lineNum = 0;
                            // Starts from the first row and keeps the largest EndTime, which marks
                            // the newest stored data.
                            DateTime maxEndTime = TimeConversion.LongToDateTime(countingDataList[0].EndTime);
                            foreach (var item4 in countingDataList)
                            {
                                if (DateTime.Compare(maxEndTime, TimeConversion.LongToDateTime(item4.EndTime)) < 0)
                                {
                                    maxEndTime = TimeConversion.LongToDateTime(item4.EndTime);
                                }
                            }
                            // Stops once a row's start would no longer be after maxEndTime.
                            // Example: if now is 12:00 and the latest end is 11:57, the rows
                            // written are 11:59–12:00 and 11:58–11:59, and the loop stops at
                            // 11:57.
                            while (DateTime.Compare(tempStartTime, maxEndTime) > 0)
                            {
                                cd.Delta = ran.Next(0, 5);
                                cd.StartTime = TimeConversion.DateTimeToLong(tempStartTime);
                                cd.EndTime = TimeConversion.DateTimeToLong(tempEndTime);
                                NewQueryVm.RecAgent.AddCountEventData(cd);
                                if (noSaveNum == 1000)
                                {
                                    s += "Line: " + lineNum + ";Channel: " + item.Name + ",Rule: " + item2.RuleName + ",start: " + tempStartTime.ToShortDateString() + ",Delta: " + cd.Delta + ""; ;
                                    noSaveNum = 1;
                                }
                                else
                                {
                                    noSaveNum++;
                                }
                                tempStartTime = tempStartTime.AddMinutes(-1);
                                tempEndTime = tempEndTime.AddMinutes(-1);
                                lineNum++;
                            }
                        }
                    }
                 
                }
               
            }
        }
        /// <summary>
        /// For each channel, deletes the counting data of every rule, then writes one row per rule
        /// for each minute from `from` until next equals `to`. The loop therefore ends only if `to`
        /// lies a whole number of minutes after `from`. At most four rules per channel fit the
        /// delta array.
        /// </summary>
        public void AddTestDataForSalesMeeting(DateTime from,DateTime to)
        {
            Random ran = new Random();
            CountingEventData cd = new CountingEventData();
            DateTime curr  = from;
            DateTime next = from.AddMinutes(1);
            
            // Running totals per rule index. The array is declared outside the channel loop, so
            // its totals carry over from one channel to the next.
            long[] delta = new long[4] { 0, 0, 0, 0 };

            foreach (var item in NewQueryVm.Channels)
            {
               
                MethodResult<VideoAnalysis> methodResult = NewQueryVm.EntAgent.GetHeavyweightEntityByID<VideoAnalysis>(item.ID);
                foreach (var item2 in methodResult.ReturnValue.Rules)
                {
                    // Tries the delete once and then up to 10 more times. If it still fails, the
                    // whole method returns, leaving the channels processed so far already written.
                    int cnt = 10;
                    Error result = NewQueryVm.RecAgent.DeleteCountingData(item2.UniqueID);
                    while (result != Error.OK && cnt != 0)
                    {
                        cnt--;
                        result = NewQueryVm.RecAgent.DeleteCountingData(item2.UniqueID);
                    }
                    if (result != Error.OK)
                    {
                        return;
                    }
                }
                // init
                curr = from;
                next = from.AddMinutes(1);

                cd.ChannelId = item.ID;


                // curr and next stay one minute apart, so each row spans [curr, next).
                while (!next.Equals(to))
                {

                    int ruleCount = 0;
                    foreach (var item2 in methodResult.ReturnValue.Rules)
                    {
                        cd.RuleId = item2.UniqueID;
                        // Between 08:00 and 19:59, rule indexes 0 and 1 get random deltas from 0
                        // to 4. Later indexes get a value just under diff, the sum of totals 0 and
                        // 1 minus totals 2 and 3. Example: if diff is 12, Next(7, 12) gives 7 to
                        // 11.
                        if (curr.Hour >= 8 && curr.Hour < 20)
                        {
                            if (ruleCount == 0 || ruleCount == 1)
                            {
                                cd.Delta = ran.Next(0, 5);
                            }
                            else
                            {
                                long diff = delta[0] + delta[1] - delta[2] - delta[3];
                                if (diff > 5)
                                {
                                    cd.Delta = ran.Next((int)diff - 5, (int)diff);
                                }
                                else
                                {
                                    cd.Delta = ran.Next(0, (int)diff);
                                }

                            }
                            delta[ruleCount] += cd.Delta;

                            cd.StartTime = TimeConversion.DateTimeToLong(curr);
                            cd.EndTime = TimeConversion.DateTimeToLong(next);
                            NewQueryVm.RecAgent.AddCountEventData(cd);
                        }

                        else
                        {
                            // At exactly 20:00, rule 2 takes a random part of the open difference.
                            // Rule 3 then recomputes the difference after rule 2's total is
                            // updated and takes all of what remains. Example: with 100 against 90,
                            // temp is 10; if rule 2 gets 4, rule 3 gets 6, and both sums become
                            // 100.
                            if (curr.Hour == 20 && curr.Minute == 0)
                            {
                                if (ruleCount == 2 || ruleCount == 3)
                                {

                                    long temp = delta[0] + delta[1] - delta[2] - delta[3];
                                    if (temp > 0)
                                    {
                                        cd.Delta = ruleCount == 3 ? temp : ran.Next(0, (int)temp);
                                    }
                                    else
                                    {
                                        cd.Delta = 0;
                                    }
                                }
                                else
                                {
                                    cd.Delta = 0;
                                }
                            }
                            else
                            {
                                // Outside 08:00–20:00, rows are still written for every minute,
                                // but with delta 0.
                                cd.Delta = 0;
                            }
                            delta[ruleCount] += cd.Delta;

                            cd.StartTime = TimeConversion.DateTimeToLong(curr);
                            cd.EndTime = TimeConversion.DateTimeToLong(next);
                            NewQueryVm.RecAgent.AddCountEventData(cd);
                        }

                        ruleCount++;
                    }
                    curr = curr.AddMinutes(1);
                    next = next.AddMinutes(1);
                }
            }
        }

        //Performance-test end 
        #endregion
    }

    /// <summary>
    /// Command that runs the multi-installation login dialog when executed.
    /// </summary>
    public class MultiInstallationLoginRelayCommand : RelayCommand
    {
        /// <summary>
        /// The suppression covers the rule against calling overridable members in constructors. The
        /// constructor's only action is assigning ExecuteProperty.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public MultiInstallationLoginRelayCommand()
        {
            this.ExecuteProperty = InstallationAdministration;
        }

        #region Methods

        /// <summary>
        /// Shows the dialog modally and saves the view model's changes after it closes. While the
        /// dialog is open, it sets the dialog as the owner of the license timer and license-change
        /// notification singletons. Both owners are cleared after saving.
        /// </summary>
        private void InstallationAdministration(object state)
        {
            MultiInstallationLoginListViewModel viewModel = new MultiInstallationLoginListViewModel();
            MultiInstallationLoginView multiInstallationLoginView = new MultiInstallationLoginView();
            multiInstallationLoginView.DataContext = viewModel;
            // Store the owner on the VM
            viewModel.Owner = multiInstallationLoginView;
            // Both owners point at the dialog only while ShowDialog blocks, and are reset to null
            // right after SaveChanges.
            LicenseCheckTimer.GetInstance().Owner = multiInstallationLoginView;
            LicenseChangeNotification.GetInstance().Owner = multiInstallationLoginView;
            multiInstallationLoginView.ShowDialog();
            // Save the changes if any
            viewModel.SaveChanges();
            LicenseCheckTimer.GetInstance().Owner = null;
            LicenseChangeNotification.GetInstance().Owner = null;

            // All Servers Removed, show Installation list
            if (InstallationManager.GetInstance().GetInstallationIDs().Count == 0)
            {
                // Passing null when the installation count is zero hands control back to
                // installation selection.
                MenuCommands.ChangeInstallation(null);
            }
        }

        #endregion Methods

        #region Fields

        /// <summary>
        /// Static logger for this command type.
        /// </summary>
        private static ILogger Log = LoggerFactory.GetLogger(typeof(MultiInstallationLoginRelayCommand));

        #endregion Fields
    }
}
