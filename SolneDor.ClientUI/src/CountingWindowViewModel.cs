/*
 * Builds the counting window's six child view models and links them to one another. It forwards
 * chart-style and tab selection events between them and supplies the save-as-template command. It
 * also has several routines that fill the recording store with generated counting events. Each
 * routine takes the channels from NewQueryVm, loads each channel's VideoAnalysis through EntAgent,
 * and writes one-minute CountingEventData records through RecAgent. Each routine keeps a single
 * CountingEventData instance and changes its fields before every AddCountEventData call.
 */
using System;
using System.Windows;
using SolneDor.ClientUI.Properties;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Counting;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SolneDor.ClientUI
{
	public class CountingWindowViewModel : DependencyObject
	{
		/// <summary>
		/// Called with the first checked query when the save-as-template command runs. It is
		/// invoked directly, so it must be assigned before that command can fire.
		/// </summary>
		public Action<NewQueryViewModel> DelegateSaveTemplate;

		public ChartStyleViewModel ChartStyleVm { get; protected set; }
		public CountingTabControlViewModel CountingTabControlVm { get; protected set; }
		public ExportDataViewModel ExportDataVm { get; protected set; }
		public NewQueryViewModel NewQueryVm { get; protected set; }
		public PrintChartViewModel PrintChartVm { get; protected set; }
		public QuerysViewModel QuerysVm { get; protected set; }

		/// <summary>
		/// Constructor
		/// </summary>
		public CountingWindowViewModel(Guid installationID)
		{
			// Stored before the child view models are built because NewQueryViewModel is
			// constructed with this value.
			this.installationID = installationID;
			ChartStyleVm = new ChartStyleViewModel();
			ChartStyleVm.SelectionChanged += ChartStyle_EventSelectionChanged;
			CountingTabControlVm = new CountingTabControlViewModel();
            CountingTabControlVm.SelectionChanged += EnablePrint_EventSelectionChanged;
			ExportDataVm = new ExportDataViewModel();
			NewQueryVm = new NewQueryViewModel(this.installationID);
			PrintChartVm = new PrintChartViewModel();
			QuerysVm = new QuerysViewModel();
            // Replaces the command on QuerysVm so that executing it runs
            // SaveQueryAsTemplateHandler, which passes the chosen query to DelegateSaveTemplate.
            QuerysVm.SaveQueryAsTemplate = new RelayCommand((param) => SaveQueryAsTemplateHandler());

			// 4.5.0 - relate all ViewModels
			CountingTabControlVm.SetNewQueryVm(NewQueryVm);
			CountingTabControlVm.SetQuerysVm(QuerysVm);
			// These cross references are set only after all six view models exist. Moving any of
			// these calls above a constructor would pass a null property.
			ExportDataVm.SetViewModels(QuerysVm, CountingTabControlVm, NewQueryVm, ChartStyleVm);
			NewQueryVm.SetViewModels(QuerysVm, CountingTabControlVm);
			PrintChartVm.SetViewModels(QuerysVm, NewQueryVm, CountingTabControlVm);
			QuerysVm.SetViewModels(NewQueryVm, CountingTabControlVm);
		}

        /// <summary>
        /// SaveQueryAsTemplate (Command Handler)
        /// </summary>
		private void SaveQueryAsTemplateHandler()
		{
			// Checks the queries in list order and passes only the first checked one. If nothing
			// is checked, the delegate is not called.
			foreach (CheckableViewModel<NewQueryViewModel> checkableVM in QuerysVm.Querys)
			{
				if (checkableVM.IsChecked)
				{
					DelegateSaveTemplate(checkableVM.Value);
					return;
				}
			}
		}

		private void ChartStyle_EventSelectionChanged(ChartStyleViewModel.ChartType chartStyle)
		{
            // Switches to tab index 1 before forwarding the chart type. It then flags the export
            // view model so it knows the chart changed.
            CountingTabControlVm.SelectedTab = 1;
			CountingTabControlVm.SelectedChartChanged(chartStyle);
			ExportDataVm.ChartModified = true;
		}

		private void EnablePrint_EventSelectionChanged(bool enablePrint)
		{
			PrintChartVm.EnablePrintChanged(enablePrint);
		}

		/// <summary>
		/// For each channel, deletes the counting data of every rule and then writes 180 one-minute
		/// events starting at dateTime. The method relies on each channel having at least two
		/// rules, since Rules[0] and Rules[1] are indexed directly. Any non-OK result stops the
		/// whole method, and exceptions are caught and dropped.
		/// </summary>
		public void AddTestDataForJoinCheck(DateTime dateTime)
		{
			try
			{
				CountingEventData countingEventData = new CountingEventData {};

				DateTime dt = new DateTime {};
				dt = new DateTime(dateTime.Ticks);

				// 4 Mostly equally counting events per Channel each Neighbour
				int count = 0;
				foreach (LightweightEntity entity in NewQueryVm.Channels)
				{
					MethodResult<VideoAnalysis> valueAnalysis = NewQueryVm.EntAgent.GetHeavyweightEntityByID<VideoAnalysis>(entity.ID, VmsTimeout.Default);
					if (valueAnalysis.Result == Error.OK)
					{
						foreach (VideoAnalysisRuleOV6 rule in valueAnalysis.ReturnValue.Rules)
						{
							if (NewQueryVm.RecAgent.DeleteCountingData(rule.UniqueID) != Error.OK)
							{
								return;
							}
						}

						dt = new DateTime(dateTime.Ticks);

						// dt starts at dateTime and moves in one-minute steps, so it reaches
						// dateTime plus three hours exactly after 180 passes. Example: with
						// dateTime at 10:00, minutes 10:00 to 10:59 get rule 0, 11:00 to 11:59 get
						// rules 0 and 1, and 12:00 to 12:59 get rule 1.
						while (dt.CompareTo(dateTime.AddHours(3)) != 0)
						{
							if (dt.CompareTo(dateTime.AddHours(1)) < 0)
							{
								VideoAnalysisRuleOV6 myVideoAnalysisRuleOV5 = valueAnalysis.ReturnValue.Rules[0];

								countingEventData.ChannelId = entity.ID;
								countingEventData.Delta = 1;
								countingEventData.EndTime = TimeConversion.DateTimeToLong(dt.AddMinutes(1));
								countingEventData.RuleId = myVideoAnalysisRuleOV5.UniqueID;
								countingEventData.StartTime = TimeConversion.DateTimeToLong(dt);
								if (NewQueryVm.RecAgent.AddCountEventData(countingEventData) != Error.OK)
								{
									return;
								}
							}
							else if (dt.CompareTo(dateTime.AddHours(2)) < 0)
							{
								VideoAnalysisRuleOV6 myVideoAnalysisRuleOV5 = valueAnalysis.ReturnValue.Rules[0];

								countingEventData.ChannelId = entity.ID;
								countingEventData.Delta = 1;
								countingEventData.EndTime = TimeConversion.DateTimeToLong(dt.AddMinutes(1));
								countingEventData.RuleId = myVideoAnalysisRuleOV5.UniqueID;
								countingEventData.StartTime = TimeConversion.DateTimeToLong(dt);
								if (NewQueryVm.RecAgent.AddCountEventData(countingEventData) != Error.OK)
								{
									return;
								}

								myVideoAnalysisRuleOV5 = valueAnalysis.ReturnValue.Rules[1];
								countingEventData.Delta = 1;
								countingEventData.RuleId = myVideoAnalysisRuleOV5.UniqueID;
								if (NewQueryVm.RecAgent.AddCountEventData(countingEventData) != Error.OK)
								{
									return;
								}
							}
							else if (dt.CompareTo(dateTime.AddHours(3)) < 0)
							{
								VideoAnalysisRuleOV6 myVideoAnalysisRuleOV5 = valueAnalysis.ReturnValue.Rules[1];

								countingEventData.ChannelId = entity.ID;
								countingEventData.Delta = 1;
								countingEventData.EndTime = TimeConversion.DateTimeToLong(dt.AddMinutes(1));
								countingEventData.RuleId = myVideoAnalysisRuleOV5.UniqueID;
								countingEventData.StartTime = TimeConversion.DateTimeToLong(dt);
								if (NewQueryVm.RecAgent.AddCountEventData(countingEventData) != Error.OK)
								{
									return;
								}
							}

							// Increment datetime
							dt = dt.AddMinutes(1);

							count++;
						}
					}
					else
					{
						return;
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Walks backwards from now one minute per outer pass and writes, for each channel, one
		/// record per rule with a random Delta from 0 to 19.
		/// </summary>
		public void AddTestData()
		{
			long counter = 0;

			DateTime dateTimeTo = DateTime.Now;
			DateTime dateTimeFrom = DateTime.Now;
			// Keeps dateTimeTo one minute earlier than dateTimeFrom, so each record covers
			// StartTime = dateTimeTo to EndTime = dateTimeFrom.
			dateTimeTo = dateTimeTo.AddMinutes(-1);

			// Creating Random generator
			Random randomSeed = new Random();

			// Define local variable
			CountingEventData countingEventData = new CountingEventData {};
			string outString = String.Empty;

			// 2880:1Day, 20160:2weeks, 43200:30days, 912480:2years
			int maximum = 43200;

			// Timer for console output
			int timer = 0;

			// 43200 times 3 gives 129600 passes, which is 90 days of minutes going back from now.
			for (; counter < maximum * 3; counter++)
			{
				// Loop over available channels
				foreach (LightweightEntity entity in NewQueryVm.Channels)
				{
					countingEventData.ChannelId = entity.ID;

					// Get detailed video analysis from entity
					VideoAnalysis videoAnalysis = NewQueryVm.EntAgent.GetHeavyweightEntityByID<VideoAnalysis>(countingEventData.ChannelId, VmsTimeout.Default).ReturnValue;

					countingEventData.StartTime = TimeConversion.DateTimeToLong(dateTimeTo);
					countingEventData.EndTime = TimeConversion.DateTimeToLong(dateTimeFrom);

					// Loop over available rules
					if (videoAnalysis.Rules.Count != 0)
					{
						foreach (VideoAnalysisRuleOV6 rule in videoAnalysis.Rules)
						{
							outString = string.Empty;
							countingEventData.RuleId = (videoAnalysis.Rules[0]).UniqueID;
							countingEventData.Delta = randomSeed.Next(0, 20);
							NewQueryVm.RecAgent.AddCountEventData(countingEventData);

							// Console Output
							if (timer == 1000)
							{
								// timer reaches 1000 after 1000 writes, so the first line prints
								// on the 1001st write. After each print, timer is reset to 1, so
								// later lines print every 1000 writes.
								outString += "Line: " + counter + ";Channel: " + videoAnalysis.Name + ",Rule: " + rule.RuleName + ",start: " + dateTimeTo.ToShortDateString() + ",Delta: " + countingEventData.Delta;
								Console.WriteLine(outString);
								timer = 1;
							}
							else
							{
								timer++;
							}
						}
					}
				}

				// Increment both datetime's one minute back into the past
				dateTimeTo = dateTimeTo.AddMinutes(-1);
				dateTimeFrom = dateTimeFrom.AddMinutes(-1);
			}
			Console.WriteLine("Insert Data completed!!!");
		}

		/// <summary>
		/// For each channel and rule, reads the existing records from the year 2000 up to now. If
		/// there are none, it writes one month of minute records ending at the current minute.
		/// Otherwise it fills the gap back down to the latest stored EndTime. Each Delta is from 0
		/// to 4.
		/// </summary>
		public void NewAddTestData()
		{
			Random randomSeed = new Random();

			CountingEventData countingEventData = new CountingEventData {};

			DateTime end = DateTime.Now;

			// Rounds the current time value down to a multiple of 60000 before converting it back.
			// Example: 125432 becomes 120000.
			DateTime start = TimeConversion.LongToDateTime((long)Math.Floor(TimeConversion.NowAsLong / 60000.0) * 60000);

			foreach (LightweightEntity entity in NewQueryVm.Channels)
			{
				VideoAnalysis videoAnalysis = NewQueryVm.EntAgent.GetHeavyweightEntityByID<VideoAnalysis>(entity.ID, VmsTimeout.Default).ReturnValue;

				foreach (VideoAnalysisRuleOV6 rule in videoAnalysis.Rules)
				{
					DateTime dtFrom = start;
					DateTime dtTo = start;

					// The first record written spans start minus one minute to start, and each
					// later record moves both ends back one minute.
					dtFrom = dtFrom.AddMinutes(-1);

					MethodResult<IEnumerable<CountingEventData>> result = NewQueryVm.RecAgent.GetCountingQueryData("Select DELTA, START_TIME, END_TIME, RULE_ID, CHANNEL_ID From COUNTING_EVENT_DATA where CHANNEL_ID = " + entity.ID + " AND RULE_ID = " + rule.UniqueID + " AND START_TIME between " + TimeConversion.DateTimeToLong(new DateTime(2000, 1, 1)) + " AND " + TimeConversion.DateTimeToLong(DateTime.Now));
					if (result.Result == Error.OK)
					{
						List<CountingEventData> firstQuery = new List<CountingEventData>(result.ReturnValue);

						countingEventData.ChannelId = entity.ID;
						countingEventData.RuleId = rule.UniqueID;
						string outString = string.Empty;

						if (firstQuery.Count == 0)
						{
							int timer = 0;
							long line = 0;

							// Stops as soon as dtFrom equals start minus one month, so that minute
							// itself is not written. This depends on dtFrom staying on
							// whole-minute steps from start.
							while (dtFrom != start.AddMonths(-1))
							{
								countingEventData.Delta = randomSeed.Next(0, 5);
								countingEventData.StartTime = TimeConversion.DateTimeToLong(dtFrom);
								countingEventData.EndTime = TimeConversion.DateTimeToLong(dtTo);
								NewQueryVm.RecAgent.AddCountEventData(countingEventData);

								if (timer == 1000)
								{
									outString += "Line: " + line + ";Channel: " + entity.Name + ",Rule: " + rule.RuleName + ",start: " + dtFrom.ToShortDateString() + ",Delta: " + countingEventData.Delta;
									timer = 1;
								}
								else
								{
									timer++;
								}

								dtFrom = dtFrom.AddMinutes(-1);
								dtTo = dtTo.AddMinutes(-1);
								line++;
							}
						}
						else
						{
							int timer = 0;
							long line = 0;

							// Takes the greatest EndTime among the returned records, starting from
							// the first one.
							end = TimeConversion.LongToDateTime(firstQuery[0].EndTime);
							foreach (CountingEventData data in firstQuery)
							{
								if (DateTime.Compare(end, TimeConversion.LongToDateTime(data.EndTime)) < 0)
								{
									end = TimeConversion.LongToDateTime(data.EndTime);
								}
							}

							// Writes while dtFrom is later than end. Example: with end at 09:30
							// and start at 10:00, records are written for dtFrom 09:59 down to
							// 09:31, which is 29 records.
							while (DateTime.Compare(dtFrom, end) > 0)
							{
								countingEventData.Delta = randomSeed.Next(0, 5);
								countingEventData.StartTime = TimeConversion.DateTimeToLong(dtFrom);
								countingEventData.EndTime = TimeConversion.DateTimeToLong(dtTo);
								NewQueryVm.RecAgent.AddCountEventData(countingEventData);

								if (timer == 1000)
								{
									outString += "Line: " + line + ";Channel: " + entity.Name + ",Rule: " + rule.RuleName + ",start: " + dtFrom.ToShortDateString() + ",Delta: " + countingEventData.Delta;
									timer = 1;
								}
								else
								{
									timer++;
								}

								dtFrom = dtFrom.AddMinutes(-1);
								dtTo = dtTo.AddMinutes(-1);
								line++;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// For each channel, clears the data of its rules and then writes one-minute records from
		/// `from` until st equals `to`. `to` must therefore be a whole number of minutes after
		/// `from`. deltaArray holds running totals per rule position, so only four rules fit. It is
		/// created once and not reset between channels.
		/// </summary>
		public void AddTestDataForSalesMeeting(DateTime from, DateTime to)
		{
			Random randomSeed = new Random();

			CountingEventData countingEventData = new CountingEventData {};

			long[] deltaArray = new long[4];

			foreach (LightweightEntity entity in NewQueryVm.Channels)
			{
				MethodResult<VideoAnalysis> valueAnalysis = NewQueryVm.EntAgent.GetHeavyweightEntityByID<VideoAnalysis>(entity.ID, VmsTimeout.Default);

				foreach (VideoAnalysisRuleOV6 rule in valueAnalysis.ReturnValue.Rules)
				{
					// Try to delete counting data at last ten times
					int idx = 10;
					var result = Error.Unknown;
					result = NewQueryVm.RecAgent.DeleteCountingData(rule.UniqueID);
					// One first attempt plus up to ten retries. If deletion still fails, the
					// method returns, and later channels are left untouched.
					while (result != Error.OK && idx != 0)
					{
						result = NewQueryVm.RecAgent.DeleteCountingData(rule.UniqueID);
						idx--;
					}
					if (result != Error.OK)
					{
						return;
					}
				}

				DateTime ft = from;
				DateTime st = from.AddMinutes(1);
				countingEventData.ChannelId = entity.ID;

				while (!st.Equals(to))
				{
					int rulecounter = 0;
					foreach (VideoAnalysisRuleOV6 rule in valueAnalysis.ReturnValue.Rules)
					{
						countingEventData.RuleId = rule.UniqueID;

						if (ft.Hour >= 8 && ft.Hour < 20)
						{
							// First and second rule get random counting events
							if (rulecounter == 0 || rulecounter == 1)
							{
								long random = randomSeed.Next(0, 5);
								countingEventData.Delta = random;
							}
							// Count events of third and fourth rule are not greater than difference of first and second
							else
							{
								// csum is the total counted by rules 0 and 1 minus what rules 2
								// and 3 have counted so far. Example: csum 12 gives Next(7, 12),
								// which is a value from 7 to 11. Rule 2's delta is added to
								// deltaArray before rule 3 computes its own csum.
								long csum = deltaArray[0] + deltaArray[1] - (deltaArray[2] + deltaArray[3]);
								long useForRndVal;
								if (csum > 5)
								{
									useForRndVal = randomSeed.Next((int)csum - 5, (int)csum);
								}
								else
								{
									useForRndVal = randomSeed.Next(0, (int)csum);
								}

								countingEventData.Delta = useForRndVal;
							}
							deltaArray[rulecounter] += countingEventData.Delta;
							countingEventData.StartTime = TimeConversion.DateTimeToLong(ft);
							countingEventData.EndTime = TimeConversion.DateTimeToLong(st);
							NewQueryVm.RecAgent.AddCountEventData(countingEventData);
						}
						else
						{
							// Let people out on last counting event (at dtFrom==8pm)
							if (ft.Hour == 20 && ft.Minute == 0)
							{
								if (rulecounter == 2 || rulecounter == 3)
								{
									long cm = deltaArray[0] + deltaArray[1] - (deltaArray[2] + deltaArray[3]);
									if (cm > 0)
									{
										if (rulecounter == 3)
										{
											countingEventData.Delta = cm;
										}
										else
										{
											countingEventData.Delta = randomSeed.Next(0, (int)cm);
										}
									}
									else
									{
										countingEventData.Delta = 0;
									}
								}
								else
								{
									countingEventData.Delta = 0;
								}
							}
							else
							{
								countingEventData.Delta = 0;
							}
							deltaArray[rulecounter] += countingEventData.Delta;
							countingEventData.StartTime = TimeConversion.DateTimeToLong(ft);
							countingEventData.EndTime = TimeConversion.DateTimeToLong(st);
							NewQueryVm.RecAgent.AddCountEventData(countingEventData);
						}
						rulecounter++;
					}
					// Increment both datetime's one minute
					ft = ft.AddMinutes(1);
					st = st.AddMinutes(1);
				}
			}
		}

		/// <summary>
		/// Installation Id
		/// </summary>
		private Guid installationID;
	}
}
