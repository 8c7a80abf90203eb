/*
 * Loads the installation's stored counting templates and groups them into scenario view models. It
 * exposes them as a checkable list plus preview properties that a WPF view binds to. The
 * constructor subscribes to heavyweight events and starts a background task that builds the list.
 * The result is copied into Scenarios on the dispatcher thread, and each collection change pushes
 * the non-multiple-query scenarios to UpdateExistingScenario. A TemplateDataChanged event rebuilds
 * the list in place and re-checks the scenario remembered by the edit handler. Delete and export
 * write to the template table through the recognition agent and announce TemplateDataChanged,
 * which that handler reacts to; ChangePreview and UndoPreview fill the preview properties from a
 * clicked or checked scenario.
 */
using System;
using SolneDor.Controls.ViewModels.Counting;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.TextResources;
using VideoAnalysisLibraryEvents = SolneDor.Base.EventType;

using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Shapes;
using MigraDocCore.Rendering;
using PdfSharpCore.Drawing;

namespace SolneDor.Controls
{
	/// <summary>
	/// View model for choosing a counting scenario
	/// </summary>
	public class ChooseScenarioViewModel : DependencyObject
	{
		private Guid InstallationID;
		/// <summary>
		/// Source of all template rows and target of every update and delete issued here.
		/// </summary>
		public IRecognitionAgent RecAgent;
		private IEventAgent EventAgent;
		/// <summary>
		/// NewScenario window most recently opened by edit or create; a new window is made each
		/// time.
		/// </summary>
		public NewScenario Scenario;
		/// <summary>
		/// Shared view model for the edit and create dialogs. Previews also use it to look up
		/// channels, rules, time templates, periods and math signs by ID or index.
		/// </summary>
		private NewScenarioViewModel NewScenarioViewModel;
		/// <summary>
		/// Raw template rows from the last load; grouping turns them into entries of Scenarios.
		/// </summary>
		public List<CountingTemplates> SavedTemplates;
		/// <summary>
		/// Callback that receives scenario lists; Scenarios_CollectionChanged and the edit and
		/// delete handlers invoke it directly, so it must be assigned before the first collection
		/// change.
		/// </summary>
		public Action<Collection<NewScenarioViewModel>> UpdateExistingScenario;
		/// <summary>
		/// Callback that receives the UI elements built for a multiple-query scenario in
		/// ChangePreview.
		/// </summary>
		public Action<Collection<UIElement>> UpdateComplexCanvas;
		public static readonly DependencyProperty ShowDetailsScenarioProperty = DependencyProperty.Register("ShowDetailsScenario", typeof(Visibility), typeof(ChooseScenarioViewModel), new UIPropertyMetadata(Visibility.Hidden));
		/// <summary>
		/// Registered under the name "Scenarios", which is the CLR property that wraps it.
		/// </summary>
		public static readonly DependencyProperty TemplatesProperty = DependencyProperty.Register("Scenarios", typeof(ObservableCollection<CheckableViewModel<NewScenarioViewModel>>), typeof(ChooseScenarioViewModel), new UIPropertyMetadata(null));
		public static readonly DependencyProperty ChannelNameProperty = DependencyProperty.Register("ChannelName", typeof(string), typeof(ChooseScenarioViewModel), new UIPropertyMetadata(string.Empty));
		public static readonly DependencyProperty RuleNameProperty = DependencyProperty.Register("RuleName", typeof(string), typeof(ChooseScenarioViewModel), new UIPropertyMetadata(string.Empty));
		public static readonly DependencyProperty TimeRangeProperty = DependencyProperty.Register("TimeRange", typeof(string), typeof(ChooseScenarioViewModel), new UIPropertyMetadata(string.Empty));
		public static readonly DependencyProperty IntervalProperty = DependencyProperty.Register("Interval", typeof(string), typeof(ChooseScenarioViewModel), new UIPropertyMetadata(string.Empty));
		public static readonly DependencyProperty AdditionalOptionsProperty = DependencyProperty.Register("AdditionalOptions", typeof(string), typeof(ChooseScenarioViewModel), new UIPropertyMetadata(string.Empty));
		public static readonly DependencyProperty IsAverageCheckedProperty = DependencyProperty.Register("IsAverageChecked", typeof(bool), typeof(ChooseScenarioViewModel), new UIPropertyMetadata(false));
		public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(ChooseScenarioViewModel), new UIPropertyMetadata(false));
		/// <summary>
		/// Visibility of the complex-scenario canvas; Visible only while a multiple-query scenario
		/// is previewed.
		/// </summary>
		public static readonly DependencyProperty IsComplexProperty = DependencyProperty.Register("IsComplex", typeof(Visibility), typeof(ChooseScenarioViewModel), new UIPropertyMetadata(Visibility.Hidden));
        /// <summary>
        /// Set by ChangePreview from the clicked scenario. True selects the two-way delete dialog
        /// and blocks a second export.
        /// </summary>
        private bool IsVaToo = false;


		/// <summary>
		/// Creates new instance
		/// </summary>
		public ChooseScenarioViewModel(Guid installationID)
		{
			this.InstallationID = installationID;
            // Each agent is fetched through a separate GetInstallation lookup on the same
            // installation ID.
            this.RecAgent = InstallationManager.GetInstance().GetInstallation(this.InstallationID).RecognitionAgent;
			this.EventAgent = InstallationManager.GetInstance().GetInstallation(InstallationID).EventAgent;
			// The event subscription lets the list reload whenever template data changes,
			// including changes this class announces itself.
			this.EventAgent.HeavyweightEventReceived += this.EventAgent_HeavyweightEventReceived;
			// The collection and its handler must exist before the load task adds items, because
			// AddScenariosToView fills this instance.
			Scenarios = new ObservableCollection<CheckableViewModel<NewScenarioViewModel>>();
			Scenarios.CollectionChanged += Scenarios_CollectionChanged;

			// The task only reads and groups data and returns a separate collection; nothing is
			// bound until the continuation runs.
			Task<ObservableCollection<CheckableViewModel<NewScenarioViewModel>>> getDataTask = new Task<ObservableCollection<CheckableViewModel<NewScenarioViewModel>>>(() =>
			{
				return this.GetScenarios();
			});

			getDataTask.ContinueWith(x =>
			{
				// The continuation runs on a pool thread, so AddScenariosToView marshals the copy
				// onto the dispatcher.
				this.AddScenariosToView(getDataTask.Result);
			});

			getDataTask.Start();

			// Each command ignores its parameter and acts on the current checked state of
			// Scenarios.
			EditScenarioCommand = new RelayCommand(param => this.EditScenarioHandler());
			DeleteCommand = new RelayCommand(param => this.DeleteHandler());
			ExportButton = new RelayCommand(param => this.ExportToVA());
			CreateScenarioCommand = new RelayCommand(param => this.CreateScenario());


			// The shared dialog view model is created after the load task starts; GetScenarios
			// builds its own view models and does not touch this field.
			this.NewScenarioViewModel = new NewScenarioViewModel(this.InstallationID);

			// The back-reference lets the dialog view model reach this list view model.
			this.NewScenarioViewModel.SetChooseScenarioViewModel(this);
		}

		/// <summary>
		/// Rebuilds the full list on every add, remove or clear, keeping only scenarios that are
		/// not multiple-query. A Clear followed by three Adds calls UpdateExistingScenario four
		/// times.
		/// </summary>
		private void Scenarios_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			// The sender is read from the event, so replacement collections that DeleteHandler
			// attaches this handler to are handled the same way.
			ObservableCollection<CheckableViewModel<NewScenarioViewModel>> source = sender as ObservableCollection<CheckableViewModel<NewScenarioViewModel>>;
			Collection<NewScenarioViewModel> scenarios = new Collection<NewScenarioViewModel>();
			foreach (CheckableViewModel<NewScenarioViewModel> item in source)
			{
				if (item.Value.IsMultipleQueryTemplate == false)
				{
					scenarios.Add(item.Value);
				}
			}
			UpdateExistingScenario(scenarios);
		}


        /// <summary>
        /// Gets scenario in the countingDatenbak
        /// </summary>
        /// <returns>Scenaes in the countingdatenbak</returns>
        private ObservableCollection<CheckableViewModel<NewScenarioViewModel>> GetScenarios()
        {
            ObservableCollection<CheckableViewModel<NewScenarioViewModel>> tempScenarios = new ObservableCollection<CheckableViewModel<NewScenarioViewModel>>();
            // The database read happens on the task's thread; only the grouping below is
            // marshalled to the dispatcher.
            this.SavedTemplates = this.RecAgent.GetAllTemplateData();
			if (this.SavedTemplates != null)
            {
                // Invoke blocks until the grouping finishes, so tempScenarios is complete when the
                // method returns.
                this.Dispatcher.Invoke(() =>
                { 
				    // Rows handled before any query row creates a scenario attach to this initial
				    // view model, which never enters the list.
				    NewScenarioViewModel tempViewModel = new NewScenarioViewModel(this.InstallationID);
				    foreach (CountingTemplates template in this.SavedTemplates)
				    {
					    //Multiple querys
					    if ((template.ChannelID != -1) && (template.RuleID != -1))
					    {
						    if (template.IsReportingOrCounting == 0 || template.IsReportingOrCounting == 2 || template.IsReportingOrCounting == -1)
						    {
							    // Only consecutive rows with the same Name merge. Names A, A, B
							    // give two scenarios: A with two entries in every Multiple list
							    // and IsMultipleQueryTemplate true, and B with one entry. A name
							    // that reappears later starts a new scenario.
							    if ((tempScenarios.Count == 0) || (tempScenarios.Last().Value.ScenarioName != template.Name))
							    {
								    tempViewModel = new NewScenarioViewModel(this.InstallationID);
								    tempScenarios.Add(new CheckableViewModel<NewScenarioViewModel>(tempViewModel));
							    }
								else
								{
									tempViewModel.IsMultipleQueryTemplate = true;
								}
                                if(template.IsReportingOrCounting == 2)
                                {
                                    // A flag of 2 on any row of the group marks the whole scenario
                                    // as exported to VA.
                                    tempViewModel.IsVaToo = true;
                                }
							    tempViewModel.ScenarioName = template.Name;
							    tempViewModel.MultipleAverage.Add(template.Average);
							    // SelectedIntervall is set only in this loader; the event-driven
							    // reload leaves it unset.
							    tempViewModel.SelectedIntervall = (NewQueryViewModel.Period)template.Intervall;
							    tempViewModel.MultipleChannelID.Add(template.ChannelID);
							    tempViewModel.MultipleCombSigns.Add(template.CombSign);
								tempViewModel.MultiplePeriod.Add(template.Intervall);
							    tempViewModel.MultipleRuleID.Add(template.RuleID);
							    tempViewModel.MultipleSelMathNumber.Add(template.RestrictionNumber);
							    tempViewModel.MultipleSelMathNumberBetween.Add(template.RestrictionNumberBetween);
								try
								{
									// An unparsable sign stores 0, so MultipleSelMathSign still
									// gains one entry per row, in step with the other Multiple
									// lists.
									tempViewModel.MultipleSelMathSign.Add(Convert.ToInt32(template.RestrictionSign));
								}
								catch (Exception ex)
								{
									tempViewModel.MultipleSelMathSign.Add(0);
								}
								tempViewModel.MultipleSelNumber.Add(template.Number);
							    // A Period containing "/" holds a start and end value for
							    // TimeConversion. If the split values fail to convert, StartTime
							    // and EndTime keep their previous values, but FixIsSelected still
							    // becomes true.
							    if (template.Period.Contains("/"))
							    {
								    string[] starttimeendtime = template.Period.Split('/');
								    try
								    {
									    tempViewModel.StartTime = TimeConversion.LongToDateTime(Convert.ToInt64(starttimeendtime[0]));
									    tempViewModel.EndTime = TimeConversion.LongToDateTime(Convert.ToInt64(starttimeendtime[1]));
								    }
								    catch (Exception ex)
								    {

								    }
								    // StartTime, EndTime and FixIsSelected are single values, so
								    // the last row of a group decides them.
								    tempViewModel.FixIsSelected = true;
							    }
							    else
							    {
									try
									{
										// MultipleSelPeriod gains an entry only for relative
										// periods, so it can be shorter than the other Multiple
										// lists, or empty for a fixed-period scenario.
										tempViewModel.MultipleSelPeriod.Add(Convert.ToInt32(template.Period));
									}
									catch (Exception ex)
									{
										tempViewModel.MultipleSelPeriod.Add(0);
									}
								    tempViewModel.FixIsSelected = false;
							    }
							    try
							    {
								    tempViewModel.MultipleSelTime.Add(Convert.ToInt32(template.TimeIntervall));
							    }
							    catch (Exception ex)
							    {
								    tempViewModel.MultipleSelTime.Add(0);
							    }
							    // Query rows are finished here and never reach the complex check
							    // below.
							    continue;
						    }
					    }
					    //Complex querys
					    if (template.CombSign.Contains("+") || template.CombSign.Contains("-") || template.CombSign.Contains("*") || template.CombSign.Contains("&"))
					    {
						    if (template.IsReportingOrCounting != 1)
						    {
							    tempViewModel.ScenarioName = template.Name;
							    tempViewModel.MultipleAverage.Add(template.Average);
							    tempViewModel.MultipleChannelID.Add(template.ChannelID);
							    tempViewModel.MultipleCombSigns.Add(template.CombSign);
							    tempViewModel.MultiplePeriod.Add(template.Intervall);
							    tempViewModel.MultipleRuleID.Add(template.RuleID);
							    tempViewModel.MultipleSelMathNumber.Add(template.RestrictionNumber);
							    tempViewModel.MultipleSelMathNumberBetween.Add(template.RestrictionNumberBetween);
							    try
							    {
								    tempViewModel.MultipleSelMathSign.Add(Convert.ToInt32(template.RestrictionSign));
							    }
							    catch (Exception ex)
							    {
								    tempViewModel.MultipleSelMathSign.Add(0);
							    }
							    tempViewModel.MultipleSelNumber.Add(template.Number);
							    if (template.Period.Contains("/"))
							    {
								    string[] starttimeendtime = template.Period.Split('/');
								    try
								    {
									    tempViewModel.StartTime = TimeConversion.LongToDateTime(Convert.ToInt64(starttimeendtime[0]));
									    tempViewModel.EndTime = TimeConversion.LongToDateTime(Convert.ToInt64(starttimeendtime[1]));
								    }
								    catch (Exception ex)
								    {

								    }
								    tempViewModel.FixIsSelected = true;
							    }
							    else
							    {
								    try
								    {
									    tempViewModel.MultipleSelPeriod.Add(Convert.ToInt32(template.Period));
								    }
								    catch (Exception ex)
								    {
									    tempViewModel.MultipleSelPeriod.Add(0);
								    }
								    tempViewModel.FixIsSelected = false;
							    }
							    try
							    {
								    tempViewModel.MultipleSelTime.Add(Convert.ToInt32(template.TimeIntervall));
							    }
							    catch (Exception ex)
							    {
								    tempViewModel.MultipleSelTime.Add(0);
							    }
						    }
					    }
				    }
				});
			}
            // Empty when GetAllTemplateData returns null.
            return tempScenarios;
        }

        /// <summary>
        /// Enables all scenarios that were returned by the getScenarios Task.
        /// </summary>
        /// <param name="scenarios">The result of the getScenarios Task</param>
        private void AddScenariosToView(ObservableCollection<CheckableViewModel<NewScenarioViewModel>> scenarios)
        {
            this.Dispatcher.Invoke( () =>
            { 
                // Clear and each Add raise CollectionChanged, and each one re-sends the filtered
                // list through UpdateExistingScenario.
                this.Scenarios.Clear();

                foreach (CheckableViewModel<NewScenarioViewModel> scenario in scenarios)
                {
                    this.Scenarios.Add(scenario);
                }
            });
        }

		/// <summary>
		/// Index saved by EditScenarioHandler. After the next reload it re-checks and re-previews
		/// the scenario at that position in the rebuilt list, then resets to -1.
		/// </summary>
		private int SelectedScenario = -1;
		void EventAgent_HeavyweightEventReceived(HeavyweightEvent obj)
		{
			// The event type is cast to the base event enumeration; other event types are ignored.
			if ((VideoAnalysisLibraryEvents)obj.Type == VideoAnalysisLibraryEvents.TemplateDataChanged)
			{
				Task updateTemplates = new Task(() =>
				{
					// The task body is a single Dispatcher.Invoke, so the database read and the
					// grouping both run on the dispatcher thread.
					this.Dispatcher.Invoke(() => 
					{ 
						if (this.SavedTemplates != null)
						{
							this.SavedTemplates.Clear();
						}
						// Clearing raises CollectionChanged, so UpdateExistingScenario briefly
						// receives an empty list.
						this.Scenarios.Clear();

						this.SavedTemplates = this.RecAgent.GetAllTemplateData();
						if (this.SavedTemplates != null)
						{
							NewScenarioViewModel tempViewModel = new NewScenarioViewModel(this.InstallationID);
							foreach (CountingTemplates template in this.SavedTemplates)
							{
								//Multiple querys
								if ((template.ChannelID != -1) && (template.RuleID != -1))
								{
									if (template.IsReportingOrCounting == 0 || template.IsReportingOrCounting == 2 || template.IsReportingOrCounting == -1)
									{
										// Grouping compares against Scenarios itself, so every new
										// scenario is bound immediately and raises
										// CollectionChanged. The merge rule by consecutive names
										// is the same as in GetScenarios.
										if (this.Scenarios.Count == 0 || this.Scenarios.Last().Value.ScenarioName != template.Name)
										{
											tempViewModel = new NewScenarioViewModel(this.InstallationID);
											this.Scenarios.Add(new CheckableViewModel<NewScenarioViewModel>(tempViewModel));
										}
										else
										{
											tempViewModel.IsMultipleQueryTemplate = true;
										}

										// Flag 2 marks the group as exported to VA, as in
										// GetScenarios.
										if (template.IsReportingOrCounting == 2)
										{
											tempViewModel.IsVaToo = true;
										}
										tempViewModel.ScenarioName = template.Name;
										tempViewModel.MultipleAverage.Add(template.Average);
										tempViewModel.MultipleChannelID.Add(template.ChannelID);
										tempViewModel.MultipleCombSigns.Add(template.CombSign);
										tempViewModel.MultiplePeriod.Add(template.Intervall);
										tempViewModel.MultipleRuleID.Add(template.RuleID);
										tempViewModel.MultipleSelMathNumber.Add(template.RestrictionNumber);
										tempViewModel.MultipleSelMathNumberBetween.Add(template.RestrictionNumberBetween);
										try
										{
											tempViewModel.MultipleSelMathSign.Add(Convert.ToInt32(template.RestrictionSign));
										}
										catch (Exception ex)
										{
											tempViewModel.MultipleSelMathSign.Add(0);
										}
										tempViewModel.MultipleSelNumber.Add(template.Number);
										// Fixed and relative periods are parsed exactly as in
										// GetScenarios, including the zero fallbacks that keep the
										// lists aligned.
										if (template.Period.Contains("/"))
										{
											string[] starttimeendtime = template.Period.Split('/');
											try
											{
												tempViewModel.StartTime = TimeConversion.LongToDateTime(Convert.ToInt64(starttimeendtime[0]));
												tempViewModel.EndTime = TimeConversion.LongToDateTime(Convert.ToInt64(starttimeendtime[1]));
											}
											catch (Exception ex)
											{

											}
											tempViewModel.FixIsSelected = true;
										}
										else
										{
											try
											{
												tempViewModel.MultipleSelPeriod.Add(Convert.ToInt32(template.Period));
											}
											catch (Exception ex)
											{
												tempViewModel.MultipleSelPeriod.Add(0);
											}
											tempViewModel.FixIsSelected = false;
										}
										try
										{
											tempViewModel.MultipleSelTime.Add(Convert.ToInt32(template.TimeIntervall));
										}
										catch (Exception ex)
										{
											tempViewModel.MultipleSelTime.Add(0);
										}
										continue;
									}
								}
								//Complex querys
								if ((template.CombSign.Contains("+") || template.CombSign.Contains("-") || template.CombSign.Contains("*") || template.CombSign.Contains("&")) && template.IsReportingOrCounting != 1)
								{
									tempViewModel.ScenarioName = template.Name;
									tempViewModel.MultipleAverage.Add(template.Average);
									tempViewModel.MultipleChannelID.Add(template.ChannelID);
									tempViewModel.MultipleCombSigns.Add(template.CombSign);
									tempViewModel.MultiplePeriod.Add(template.Intervall);
									tempViewModel.MultipleRuleID.Add(template.RuleID);
									tempViewModel.MultipleSelMathNumber.Add(template.RestrictionNumber);
									tempViewModel.MultipleSelMathNumberBetween.Add(template.RestrictionNumberBetween);
									try
									{
										tempViewModel.MultipleSelMathSign.Add(Convert.ToInt32(template.RestrictionSign));
									}
									catch (Exception ex)
									{
										tempViewModel.MultipleSelMathSign.Add(0);
									}
									tempViewModel.MultipleSelNumber.Add(template.Number);
									if (template.Period.Contains("/"))
									{
										string[] starttimeendtime = template.Period.Split('/');
										try
										{
											tempViewModel.StartTime = TimeConversion.LongToDateTime(Convert.ToInt64(starttimeendtime[0]));
											tempViewModel.EndTime = TimeConversion.LongToDateTime(Convert.ToInt64(starttimeendtime[1]));
										}
										catch (Exception ex)
										{

										}
										tempViewModel.FixIsSelected = true;
									}
									else
									{
										try
										{
											tempViewModel.MultipleSelPeriod.Add(Convert.ToInt32(template.Period));
										}
										catch (Exception ex)
										{
											tempViewModel.MultipleSelPeriod.Add(0);
										}
										tempViewModel.FixIsSelected = false;
									}
									try
									{
										tempViewModel.MultipleSelTime.Add(Convert.ToInt32(template.TimeIntervall));
									}
									catch (Exception ex)
									{
										tempViewModel.MultipleSelTime.Add(0);
									}
								}
							}

                            // Re-selection relies on the rebuilt list having the same order,
                            // because SelectedScenario is an index and not a name.
                            if (SelectedScenario > -1)
                            {
                                Scenarios[SelectedScenario].IsChecked = true;
                                // ChangePreview reads only the Content of a CheckBox sender, so a
                                // throwaway CheckBox carrying the scenario name drives it; the
                                // null event args are never read.
                                CheckBox tempCheckBox = new CheckBox();
                                tempCheckBox.Content = Scenarios[SelectedScenario].Value.ScenarioName;
                                ChangePreview(tempCheckBox, null);
                                SelectedScenario = -1;
                            }

						}
					});
				});
				updateTemplates.Start();
			}
		}

		/// <summary>
		/// Retrieves the entity agent
		/// </summary>
		public IEntityAgent EntAgent
		{
			get
			{
				// Resolved through the installation manager on every access instead of being
				// cached.
				return InstallationManager.GetInstance().GetInstallation(this.InstallationID).EntityAgent;
			}
		}


		#region ICommand Members
		/// <summary>
		/// Gets the EditScenarioCommand
		/// </summary>
		public ICommand EditScenarioCommand { get; protected set; }

		/// <summary>
		/// Gets or sets the OkCommand
		/// </summary>
		public ICommand OkCommand { get; set; }

		/// <summary>
		/// Gets the DeleteCommand
		/// </summary>
		public ICommand DeleteCommand { get; protected set; }

        /// <summary>
        /// Gets the CreateScenarioCommand
        /// </summary>
		public ICommand CreateScenarioCommand { get; protected set; }

		/// <summary>
		/// Gets the ExportButton command
		/// </summary>
		public ICommand ExportButton { get; protected set; }

		/// <summary>
		/// Gets or sets the Scenarios
		/// </summary>
		public ObservableCollection<CheckableViewModel<NewScenarioViewModel>> Scenarios
		{
			// Replacing the collection through this setter does not move the CollectionChanged
			// handler; callers must attach it to the new instance, as DeleteHandler does.
			get { return (ObservableCollection<CheckableViewModel<NewScenarioViewModel>>)GetValue(ChooseScenarioViewModel.TemplatesProperty); }
			set { SetValue(ChooseScenarioViewModel.TemplatesProperty, value); }
		}

		/// <summary>
		/// Gets or sets the ShowDetailsScenario-Member
		/// </summary>
		public Visibility ShowDetailsScenario
		{
			get { return (Visibility)GetValue(ChooseScenarioViewModel.ShowDetailsScenarioProperty); }
			set { SetValue(ChooseScenarioViewModel.ShowDetailsScenarioProperty, value); }
		}

		/// <summary>
		/// Gets or sets the ChannelName-Member
		/// </summary>
		public String ChannelName
		{
			get { return (String)GetValue(ChooseScenarioViewModel.ChannelNameProperty); }
			set { SetValue(ChooseScenarioViewModel.ChannelNameProperty, value); }
		}

		/// <summary>
		/// Gets or sets the Rule-Member
		/// </summary>
		public String RuleName
		{
			get { return (String)GetValue(ChooseScenarioViewModel.RuleNameProperty); }
			set { SetValue(ChooseScenarioViewModel.RuleNameProperty, value); }
		}

		/// <summary>
		/// Gets or sets the TimeRange-Member
		/// </summary>
		public String TimeRange
		{
			get { return (String)GetValue(ChooseScenarioViewModel.TimeRangeProperty); }
			set { SetValue(ChooseScenarioViewModel.TimeRangeProperty, value); }
		}

		/// <summary>
		/// Gets or sets the Interval-Member
		/// </summary>
		public String Interval
		{
			get { return (String)GetValue(ChooseScenarioViewModel.IntervalProperty); }
			set { SetValue(ChooseScenarioViewModel.IntervalProperty, value); }
		}

		/// <summary>
		/// Gets or sets the AdditionalOption-Member
		/// </summary>
		public String AdditionalOptions
		{
			get { return (String)GetValue(ChooseScenarioViewModel.AdditionalOptionsProperty); }
			set { SetValue(ChooseScenarioViewModel.AdditionalOptionsProperty, value); }
		}

		/// <summary>
		/// Gets or sets the IsAverageChecked-Member
		/// </summary>
		public Boolean IsAverageChecked
		{
			get { return (Boolean)GetValue(ChooseScenarioViewModel.IsAverageCheckedProperty); }
			set { SetValue(ChooseScenarioViewModel.IsAverageCheckedProperty, value); }
		}

		/// <summary>
		/// Gets or sets the IsSelected-Member
		/// </summary>
		public Boolean IsSelected
		{
			get { return (Boolean)GetValue(ChooseScenarioViewModel.IsSelectedProperty); }
			set { SetValue(ChooseScenarioViewModel.IsSelectedProperty, value); }
		}

		/// <summary>
		/// Is Complex
		/// </summary>
		public Visibility IsComplex
		{
			get { return (System.Windows.Visibility)GetValue(ChooseScenarioViewModel.IsComplexProperty); }
			set { SetValue(ChooseScenarioViewModel.IsComplexProperty, value); }
		}

		/// <summary>
		/// Sets the NewScenarioViewModel
		/// </summary>
		/// <param name="vm">Parameter vm</param>
		public void SetNewTemplateViewModel(NewScenarioViewModel vm)
		{
			// Later edits and previews use the supplied view model for their lookups.
			this.NewScenarioViewModel = vm;
		}

		private void EditScenarioHandler()
		{
			// A single pass counts the checked items and records the index of the last one. With
			// four items and only index 2 checked, counter is 1 and lastChecked is 2, so editing
			// proceeds; two checked items give counter 2 and the "too many" message.
			int lastChecked = -1;
			int index = -1;
			int counter = 0;
			Collection<NewScenarioViewModel> templates = new Collection<NewScenarioViewModel>();
			foreach (CheckableViewModel<NewScenarioViewModel> item in Scenarios)
			{
				templates.Add(item.Value);
				index++;
				if (item.IsChecked)
				{
					counter++;
					lastChecked = index;
				}
			}
			if (lastChecked != -1 && counter < 2)
			{
                // Remembered so the reload after saving can re-check and re-preview this scenario.
                this.SelectedScenario = lastChecked;
                this.NewScenarioViewModel.EditTemplate = true;
                this.NewScenarioViewModel.EditIndex = lastChecked;

				// A multiple-query scenario hands all its per-row lists to the dialog view model
				// as whole lists.
				if (Scenarios[lastChecked].Value.IsMultipleQueryTemplate == true)
				{
					NewScenarioViewModel.ScenarioName = Scenarios[lastChecked].Value.ScenarioName;
					NewScenarioViewModel.MultipleAverage = Scenarios[lastChecked].Value.MultipleAverage;
					NewScenarioViewModel.MultipleChannelID = Scenarios[lastChecked].Value.MultipleChannelID;
					NewScenarioViewModel.MultipleCombSigns = Scenarios[lastChecked].Value.MultipleCombSigns;
					NewScenarioViewModel.MultipleRuleID = Scenarios[lastChecked].Value.MultipleRuleID;
					NewScenarioViewModel.MultipleSelMathNumber = Scenarios[lastChecked].Value.MultipleSelMathNumber;
					NewScenarioViewModel.MultipleSelMathNumberBetween = Scenarios[lastChecked].Value.MultipleSelMathNumberBetween;
					NewScenarioViewModel.MultipleSelMathSign = Scenarios[lastChecked].Value.MultipleSelMathSign;
					NewScenarioViewModel.MultipleSelNumber = Scenarios[lastChecked].Value.MultipleSelNumber;
					NewScenarioViewModel.MultipleSelPeriod = Scenarios[lastChecked].Value.MultipleSelPeriod;
					NewScenarioViewModel.MultipleSelTime = Scenarios[lastChecked].Value.MultipleSelTime;
					NewScenarioViewModel.MultiplePeriod = Scenarios[lastChecked].Value.MultiplePeriod;
				}
				else
				{
					// A single scenario uses the last entry of each list, which for a one-row
					// scenario is its only entry.
					this.NewScenarioViewModel.AverageIsChecked = Scenarios[lastChecked].Value.MultipleAverage.Last();
					this.NewScenarioViewModel.EnableBetween = Scenarios[lastChecked].Value.EnableBetween;
					this.NewScenarioViewModel.EnableHours = Scenarios[lastChecked].Value.EnableHours;
					this.NewScenarioViewModel.EnableMathSignCount = Scenarios[lastChecked].Value.EnableMathSignCount;
					this.NewScenarioViewModel.EnableMinutes = Scenarios[lastChecked].Value.EnableMinutes;
					this.NewScenarioViewModel.MathNumber = Scenarios[lastChecked].Value.MultipleSelMathNumber.Last();
					this.NewScenarioViewModel.MathSignCountBetween = Scenarios[lastChecked].Value.MultipleSelMathNumberBetween.Last();
					this.NewScenarioViewModel.SelectedIntervall = (NewQueryViewModel.Period)Scenarios[lastChecked].Value.MultiplePeriod.Last();
					this.NewScenarioViewModel.SelectedMathSign = Scenarios[lastChecked].Value.MultipleSelMathSign.Last();
					this.NewScenarioViewModel.SelectedNumberIndex = Scenarios[lastChecked].Value.MultipleSelNumber.Last();
					this.NewScenarioViewModel.SelectedTimeTemplate = Scenarios[lastChecked].Value.MultipleSelTime.Last();
					// A fixed-period scenario has no MultipleSelPeriod entry, so SelectedPeriod is
					// only set when one exists.
					if (Scenarios[lastChecked].Value.MultipleSelPeriod.Count > 0)
					{
						this.NewScenarioViewModel.SelectedPeriod = Scenarios[lastChecked].Value.MultipleSelPeriod.Last();
					}
					this.NewScenarioViewModel.ScenarioName = Scenarios[lastChecked].Value.ScenarioName;
					// Channel and rule objects are looked up by the stored IDs in the dialog view
					// model's own lists.
					this.NewScenarioViewModel.SelectedChannel = this.NewScenarioViewModel.Channels.Find(r => r.ID == Scenarios[lastChecked].Value.MultipleChannelID.Last());
					this.NewScenarioViewModel.SelectedRule = this.NewScenarioViewModel.Rules.Find(r => r.UniqueID == Scenarios[lastChecked].Value.MultipleRuleID.Last());
				}

				// A nonzero sign turns on the count field. The last entry of MathSigns is the
				// range option: with four signs, index 3 also enables the upper bound.
				if (this.NewScenarioViewModel.SelectedMathSign != 0)
				{
					this.NewScenarioViewModel.EnableMathSignCount = true;
					if (this.NewScenarioViewModel.SelectedMathSign == this.NewScenarioViewModel.MathSigns.Count - 1)
					{
						this.NewScenarioViewModel.EnableBetween = true;
					}
				}

				// A stored average or restriction marks the dialog as having expert settings.
				if (NewScenarioViewModel.AverageIsChecked == true || this.NewScenarioViewModel.SelectedMathSign != 0)
				{
					this.NewScenarioViewModel.ExpertModeModified = true;
				}

                this.Scenario = new NewScenario();
				this.NewScenarioViewModel.Title = SolneDor.TextResources.Resource1.Counting_EditScenario;
                this.Scenario.DataContext = this.NewScenarioViewModel;
                this.Scenario.WindowStartupLocation = WindowStartupLocation.CenterOwner;
				// The full list, multiple-query scenarios included, goes to the callback, unlike
				// the filtered list sent by Scenarios_CollectionChanged.
				UpdateExistingScenario(templates);
				VmsDialogs.Show(this.Scenario);
			}
			else
			{
				// lastChecked stays -1 only when nothing is checked; otherwise counter was 2 or
				// more.
				if (lastChecked == -1)
				{
					VmsDialogs.ShowInfo(SolneDor.TextResources.Resource1.CountingChooseScenario_NoScenarioSelected, String.Empty);
				}
				else
				{
                    VmsDialogs.ShowInfo(SolneDor.TextResources.Resource1.CountingChooseScenario_ToMuchSelected, String.Empty);
				}
			}
		}

		void DeleteHandler()
		{
            // IsVaToo reflects the last multiple-query scenario previewed by ChangePreview.
            if (IsVaToo == true)
            {
                bool checkbox = false;
                // The checkbox passed by reference returns the user's choice: checked deletes the
                // templates, unchecked only withdraws the VA export.
                var dialogResult = VmsDialogs.ShowQuestion("Text Delete Report or all", "Text delete report or all", false, "text delete all?", ref checkbox);
                if (dialogResult == VmsDialogResult.Yes)
                {
                    if (checkbox == true)
                    {
                        // Removals go to a copy, so the loop can walk the original collection
                        // while checked items are dropped.
                        ObservableCollection<CheckableViewModel<NewScenarioViewModel>> newTemplates = new ObservableCollection<CheckableViewModel<NewScenarioViewModel>>(this.Scenarios);

                        Collection<NewScenarioViewModel> templates = new Collection<NewScenarioViewModel>();

                        foreach (CheckableViewModel<NewScenarioViewModel> temp in this.Scenarios)
                        {
                            if (temp.IsChecked)
                            {
                                newTemplates.Remove(temp);
                                // Each checked scenario's rows are deleted by name through SQL
                                // built by CountingSqlParser.
                                RecAgent.DeleteCountingTemplates(CountingSqlParser.DeleteTemplate(temp.Value.ScenarioName));
                            }
                            else
                            {
                                templates.Add(temp.Value);
                            }
                        }

                        // The replacement collection gets the same CollectionChanged handler.
                        // The remaining scenarios are also pushed to UpdateExistingScenario
                        // explicitly below.
                        this.Scenarios = new ObservableCollection<CheckableViewModel<NewScenarioViewModel>>(newTemplates);
                        this.Scenarios.CollectionChanged += Scenarios_CollectionChanged;

                        TemplateDataChanged heavyWeightEvent = new TemplateDataChanged();
                        // Announcing TemplateDataChanged reaches
                        // EventAgent_HeavyweightEventReceived, which reloads on that event type.
                        InstallationManager.GetInstance().GetInstallation(this.InstallationID).Announce(heavyWeightEvent);

                        CheckBox chooseTemplateBox = new CheckBox();
                        // All checked items were removed, so UndoPreview finds nothing checked and
                        // leaves every preview property cleared.
                        UndoPreview(chooseTemplateBox, new RoutedEventArgs());

                        this.UpdateExistingScenario(templates);
                    }
                    else
                    {
                        // Setting the flag to 1 makes both load loops skip these rows. RuleName
                        // holds the scenario name set by ChangePreview, and doubled quotes keep
                        // the SQL literal intact: it's becomes it''s.
                        String query = "UPDATE COUNTING_TEMPLATES SET ISREPORTINGORVA = 1 WHERE NAME = '" + (RuleName ?? String.Empty).Replace("'", "''") + "'";
                        Error e = RecAgent.UpdateTemplateData(query);
                        if (e == Error.OK)
                        {
                            // This announcement passes the entity agent's NextId to the event,
                            // unlike the parameterless one in the delete path.
                            TemplateDataChanged heavyWeightEvent = new TemplateDataChanged(this.EntAgent.NextId);
                            InstallationManager.GetInstance().GetInstallation(this.InstallationID).Announce(heavyWeightEvent);
                        }
                        else
                        {
						    VmsDialogs.ShowError(VmsDialogs.DefaultWindow, "Text Report to VA failed", "Text Report to VA failed", e);
                        }
                    }
                }
            }
            else
            {
                // Without a VA export, checked scenarios are deleted directly with no dialog,
                // following the same steps as the full-delete branch above.
                ObservableCollection<CheckableViewModel<NewScenarioViewModel>> newTemplates = new ObservableCollection<CheckableViewModel<NewScenarioViewModel>>(this.Scenarios);

                Collection<NewScenarioViewModel> templates = new Collection<NewScenarioViewModel>();

                foreach (CheckableViewModel<NewScenarioViewModel> temp in this.Scenarios)
                {
                    if (temp.IsChecked)
                    {
                        newTemplates.Remove(temp);
                        RecAgent.DeleteCountingTemplates(CountingSqlParser.DeleteTemplate(temp.Value.ScenarioName));
                    }
                    else
                    {
                        templates.Add(temp.Value);
                    }
                }

                this.Scenarios = new ObservableCollection<CheckableViewModel<NewScenarioViewModel>>(newTemplates);
                this.Scenarios.CollectionChanged += Scenarios_CollectionChanged;

                TemplateDataChanged heavyWeightEvent = new TemplateDataChanged();
                InstallationManager.GetInstance().GetInstallation(this.InstallationID).Announce(heavyWeightEvent);

                CheckBox chooseTemplateBox = new CheckBox();
                UndoPreview(chooseTemplateBox, new RoutedEventArgs());

                this.UpdateExistingScenario(templates);
            }
		}

        void ExportToVA()
        {
            // Export is offered only when the previewed scenario is not already flagged for VA.
            if (IsVaToo == false)
            {
                ExportReportToVa exportReportWindow = new ExportReportToVa();
                ExportReportToVaViewModel viewModel = new ExportReportToVaViewModel(this.InstallationID);

                exportReportWindow.DataContext = viewModel;

                // Only a result of true writes anything; cancel or close leaves the table
                // unchanged.
                bool? Result = VmsDialogs.ShowDialog(VmsDialogs.DefaultWindow, exportReportWindow);
                if (Result == true)
                {
                    // Flag 2 together with the alarm settings chosen in the dialog is written to
                    // every row named RuleName. After the reload those rows set IsVaToo on their
                    // scenario.
                    String query = "UPDATE COUNTING_TEMPLATES SET ISREPORTINGORVA = 2, ALARM = ";
                    query = query + viewModel.SelectedAlarm.ID;
                    query = query + ", RESETTIME = ";
                    query = query + viewModel.SelectedTimeValue;
                    query = query + ", RESETINTERVAL = ";
                    query = query + viewModel.SelectedIntervall;
                    query = query + ", ALARMCONDITION = ";
                    query = query + viewModel.SelectedOperation;
                    query = query + ", ALARMVALUE = ";
                    query = query + Convert.ToInt64(viewModel.Value);
                    query = query + " WHERE NAME = '";
                    // Doubled single quotes keep the name inside the SQL string literal.
                    query = query + (RuleName ?? String.Empty).Replace("'", "''");
                    query = query + "'";

                    Error e = RecAgent.UpdateTemplateData(query);
                    if (e == Error.OK)
                    {
                        VmsDialogs.ShowInfo(VmsDialogs.DefaultWindow, TextResources.Resource1.AviExportErrorMsg, TextResources.Resource1.AlarmManagerExtension_ExportDescVA);

                        // The announcement makes the list reload so the new VA flag appears on the
                        // scenario.
                        TemplateDataChanged heavyWeightEvent = new TemplateDataChanged(this.EntAgent.NextId);
                        InstallationManager.GetInstance().GetInstallation(this.InstallationID).Announce(heavyWeightEvent);
                    }
                    else
                    {
                        VmsDialogs.ShowError(VmsDialogs.DefaultWindow, TextResources.Resource1.ConfigSettingExport_NotSuccessful, TextResources.Resource1.AlarmManagerExtension_ExportFailedVA, e);
                    }
                }
            }
            else
            {
                VmsDialogs.ShowInfo(VmsDialogs.DefaultWindow, TextResources.Resource1.AlarmManagerExtenion_RuleVaAndReport, TextResources.Resource1.AlarmManagerExtension_RuleVaAndReportDesc);
            }
        }

        void CreateScenario()
        {
            // Each create starts from a new view model, which replaces the shared one used by
            // later edits and previews.
            this.Scenario = new NewScenario();
            this.NewScenarioViewModel = new NewScenarioViewModel(this.InstallationID);
            this.NewScenarioViewModel.SetChooseScenarioViewModel(this);
            this.Scenario.DataContext = this.NewScenarioViewModel;
            this.Scenario.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            VmsDialogs.Show(this.Scenario);
        }

        public void ChangePreview(object sender, RoutedEventArgs e)
        {
            // Only a CheckBox sender is handled; its Content must be the scenario name to match.
            CheckBox chb = sender as CheckBox;
            if (chb != null)
            {
                foreach (CheckableViewModel<NewScenarioViewModel> item in Scenarios)
                {
                    // Matching is by name, so every scenario sharing the clicked name is applied
                    // in turn and the last one decides the preview.
                    if (item.Value.ScenarioName == chb.Content.ToString())
                    {
                        if (item.Value.IsMultipleQueryTemplate == true)
                        {
                            // A multiple-query scenario is shown on the complex canvas. RuleName
                            // holds the scenario name, which the delete and export queries use as
                            // their WHERE value.
                            this.UpdateComplexCanvas(ComplexScenarioManager.ParseScenarioToComplex(item.Value, EntAgent));
                            IsComplex = Visibility.Visible;
                            RuleName = chb.Content.ToString();
                            this.IsVaToo = item.Value.IsVaToo;
                            IsSelected = false;
                        }
                        else
                        {
                            IsComplex = Visibility.Hidden;
                            // A single scenario clears IsVaToo, so Delete takes the direct path
                            // and Export is offered.
                            this.IsVaToo = false;
							// Only the first entry of each list is read, which is the only one for
							// a single-row scenario. An unknown channel or rule leaves the
							// previous name displayed.
							LightweightEntity channel = this.NewScenarioViewModel.Channels.Find(r => r.ID == item.Value.MultipleChannelID.First());
							if (channel != null)
							{
								ChannelName = channel.Name;
							}
                            this.NewScenarioViewModel.SelectedChannel = channel;
							VideoAnalysisRule rule = this.NewScenarioViewModel.Rules.Find(r => r.UniqueID == item.Value.MultipleRuleID.First());
							if(rule != null)
							{
								RuleName = rule.RuleName;
							}

							if (item.Value.FixIsSelected == true)
							{
								// A fixed range reads as the time template, then From, then the
								// start date and time, then To, then the end date and time.
								TimeRange = this.NewScenarioViewModel.TimeTemplates[item.Value.MultipleSelTime.First()] + " "
								    + Resource1.From
								    + item.Value.StartTime.ToShortDateString() + " " + item.Value.StartTime.ToShortTimeString() + " "
								    + Resource1.To
								    + item.Value.EndTime.ToShortDateString() + " " + item.Value.EndTime.ToShortTimeString();
							}
							else
							{
								// A relative range shows the stored number plus one, so a stored 2
								// displays as 3, followed by the period name at
								// MultipleSelPeriod's first index.
								TimeRange = this.NewScenarioViewModel.TimeTemplates[item.Value.MultipleSelTime.First()] + " "
						    	    + (item.Value.MultipleSelNumber.First() + 1) + " "
						    	    + this.NewScenarioViewModel.Period[item.Value.MultipleSelPeriod.First()];
							}
							
							// Period codes 3, 2, 1 and 4 map to minutes, hours, days and whole
							// period; any other code leaves Interval unchanged.
							if (item.Value.MultiplePeriod.First() == 3)
							{
								Interval = Resource1.CountingNewScenario_Minutes;
							}
							if (item.Value.MultiplePeriod.First() == 2)
							{
								Interval = Resource1.CountingNewScenario_Hours;
							}
							if (item.Value.MultiplePeriod.First() == 1)
							{
								Interval = Resource1.CountingNewScenario_Days;
							}
							if (item.Value.MultiplePeriod.First() == 4)
							{
								Interval = Resource1.NewQuery_WholePeriod;
							}

							// The last entry of MathSigns is the range option, which appends "and"
							// with the upper bound. Sign index last with numbers 5 and 10 reads as
							// sign, 5, And, 10.
							AdditionalOptions = this.NewScenarioViewModel.MathSigns[item.Value.MultipleSelMathSign.First()] + " " + item.Value.MultipleSelMathNumber.First();
							if (item.Value.MultipleSelMathSign.First() == this.NewScenarioViewModel.MathSigns.Count - 1)
							{
								AdditionalOptions = AdditionalOptions + " " + Resource1.NewQuery_And + " " + item.Value.MultipleSelMathNumberBetween.First();
							}

                            IsAverageChecked = item.Value.MultipleAverage.First();

                            ShowDetailsScenario = Visibility.Visible;
                            IsSelected = true;
						}
					}
				}
			}
		}

        public void UndoPreview(object sender, RoutedEventArgs e)
        {
            // Every preview property is cleared first, then refilled from each checked scenario,
            // so with several checked the last one wins.
            try
            {
                ChannelName = String.Empty;
                RuleName = String.Empty;
                TimeRange = String.Empty;
                Interval = String.Empty;
                IsSelected = false;
                AdditionalOptions = String.Empty;
                IsAverageChecked = false;
                ShowDetailsScenario = Visibility.Hidden;
                IsComplex = Visibility.Hidden;
                foreach (CheckableViewModel<NewScenarioViewModel> item in Scenarios)
                {
                    if (item.IsChecked == true)
                    {
                        // Channel and rule are looked up by the first stored IDs. A lookup that
                        // finds nothing, or an empty list, throws into the catch below, leaving
                        // the properties filled so far.
                        ChannelName = this.NewScenarioViewModel.Channels.Find(r => r.ID == item.Value.MultipleChannelID.First()).Name;
						this.NewScenarioViewModel.SelectedChannel = this.NewScenarioViewModel.Channels.Find(r => r.ID == item.Value.MultipleChannelID.First());
						RuleName = this.NewScenarioViewModel.Rules.Find(r => r.UniqueID == item.Value.MultipleRuleID.First()).RuleName;
						if (item.Value.FixIsSelected == true)
						{
							TimeRange = this.NewScenarioViewModel.TimeTemplates[item.Value.MultipleSelTime.First()] + " "
								+ Resource1.From
								+ item.Value.StartTime.ToShortDateString() + " " + item.Value.StartTime.ToShortTimeString() + " "
								+ Resource1.To
								+ item.Value.EndTime.ToShortDateString() + " " + item.Value.EndTime.ToShortTimeString();
						}
						else
						{
							TimeRange = this.NewScenarioViewModel.TimeTemplates[item.Value.MultipleSelTime.First()] + " "
								+ (item.Value.MultipleSelNumber.First() + 1) + " "
								+ this.NewScenarioViewModel.Period[item.Value.MultipleSelPeriod.First()];
						}
						if (item.Value.MultiplePeriod.First() == 3)
						{
							Interval = Resource1.CountingNewScenario_Minutes;
						}
						if (item.Value.MultiplePeriod.First() == 2)
						{
							Interval = Resource1.CountingNewScenario_Hours;
						}
						if (item.Value.MultiplePeriod.First() == 1)
						{
							Interval = Resource1.CountingNewScenario_Days;
						}
						// Here period code 4 shows the wrong-time-period text, unlike the
						// whole-period text used by ChangePreview.
						if (item.Value.MultiplePeriod.First() == 4)
						{
							Interval = Resource1.CountingNewScenario_WrongTimePeriod;
						}

						AdditionalOptions = this.NewScenarioViewModel.MathSigns[item.Value.MultipleSelMathSign.First()] + " " + item.Value.MultipleSelMathNumber.First();
						if (item.Value.MultipleSelMathSign.First() == this.NewScenarioViewModel.MathSigns.Count - 1)
						{
							AdditionalOptions = AdditionalOptions + " " + Resource1.NewQuery_And + " " + item.Value.MultipleSelMathNumberBetween.First();
						}

						IsAverageChecked = item.Value.MultipleAverage.First();

                        ShowDetailsScenario = Visibility.Visible;
                        IsSelected = true;
                    }
                }
            }
            catch (Exception Ex)
            {
                Ex.ToString();
            }
        }
		#endregion
	}
}
