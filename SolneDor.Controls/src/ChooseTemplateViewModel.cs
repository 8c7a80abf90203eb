/*
 * Backs a chooser for counting templates. It loads stored template rows from the installation's
 * recognition agent and groups neighbouring rows that share a name into one NewScenarioViewModel
 * each. These appear in the checkable Templates list. The first load fetches rows inside a task
 * and then fills the list on the dispatcher thread, and an event with type 620 rebuilds the list
 * there. The edit, delete and create commands act on the checked entries and share one editor view
 * model shown in a NewTemplate dialog. ChangePreview and UndoPreview turn a template's first
 * stored row into the preview strings and flags the view binds to.
 */
using System;
using SolneDor.Controls.ViewModels.Counting;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.TextResources;
using System.Threading.Tasks;
using System.Windows.Input;

namespace SolneDor.Controls
{
    /// <summary>
    /// As a DependencyObject the instance has thread affinity: its dependency properties may only
    /// be read or set on the thread that created it. That is why every change to Templates and the
    /// preview properties from other code paths goes through Dispatcher.Invoke.
    /// </summary>
    public class ChooseTemplateViewModel : DependencyObject
    {
        #region FIELDS

        #region PRIVATE

        /// <summary>
        /// Index into Templates of the entry opened for editing, or -1 for none.
        /// EditTemplateHandler sets it, the reload handler checks that entry again and resets it to
        /// -1, and DeleteHandler clears it.
        /// </summary>
        private int SelectedTemplate = -1;

        #endregion PRIVATE

        #region INTERNAL

        /// <summary>
        /// Identifies the installation whose agents are looked up through InstallationManager.
        /// EntAgent repeats that lookup on each read.
        /// </summary>
        private Guid InstallationID;
        public IRecognitionAgent RecAgent;
        private IEventAgent EventAgent;
        /// <summary>
        /// The dialog window most recently opened by the edit or create command.
        /// </summary>
        public NewTemplate Template;
        /// <summary>
        /// Shared editor view model. Editing fills it from the checked template, creating replaces
        /// it with a fresh one, and both preview methods read its TimeTemplates, Period and
        /// MathSigns lists.
        /// </summary>
        private NewScenarioViewModel NewTemplateViewModel;

        #endregion INTERNAL

        #region PUBLIC

        /// <summary>
        /// Raw rows from the latest fetch, before grouping. GetTemplates writes it inside the
        /// loading task, and the reload handler writes it on the dispatcher thread.
        /// </summary>
        public List<CountingTemplates> SavedTemplates;

        #endregion PUBLIC

        #endregion FIELDS

        #region CONSTRUCTOR

        public ChooseTemplateViewModel(Guid id)
        {
            InstallationID = id;
            // Both agents come from the same installation. RecAgent supplies and deletes template
            // rows, and EventAgent raises the events that trigger a rebuild.
            RecAgent = InstallationManager.GetInstance().GetInstallation(InstallationID).RecognitionAgent;
            EventAgent = InstallationManager.GetInstance().GetInstallation(InstallationID).EventAgent;
            EventAgent.HeavyweightEventReceived += EventAgent_HeavyweightEventReceived;
            // An empty collection is set first so the view has a non-null list until the loaded
            // one replaces it.
            Templates = new ObservableCollection<CheckableViewModel<NewScenarioViewModel>>();
            EditTemplateCommand = new RelayCommand(param => this.EditTemplateHandler());
            DeleteCommand = new RelayCommand(param => this.DeleteHandler());
            CreateTemplateCommand = new RelayCommand(param => this.CreateTemplateHandler());
            // Created here with a back reference to this chooser. CreateTemplateHandler and
            // SetTemplateViewModel can later swap it out.
            NewTemplateViewModel = new NewScenarioViewModel(InstallationID);
            NewTemplateViewModel.SetChooseTemplateViewModel(this);
            // GetTemplates runs inside this task. Its grouped result reaches the view only through
            // the continuation, which passes task.Result to AddTemplatesToView.
            var task = new Task<ObservableCollection<CheckableViewModel<NewScenarioViewModel>>>(() => { return GetTemplates(); });
            task.ContinueWith(x => AddTemplatesToView(task.Result));
            task.Start();
        }

        /// <summary>
        /// Assigns a new collection on the dispatcher thread, because the Templates property
        /// belongs to that thread. Replacing the instance, rather than adding items, raises the
        /// single property change the binding reacts to.
        /// </summary>
        private void AddTemplatesToView(ObservableCollection<CheckableViewModel<NewScenarioViewModel>> templates)
        {
            this.Dispatcher.Invoke(() =>
            {
                Templates = new ObservableCollection<CheckableViewModel<NewScenarioViewModel>>(templates);
            });
        }

        /// <summary>
        /// Only the fetch runs on the calling thread. Grouping is sent to the dispatcher with
        /// Invoke, which blocks until it finishes, so the returned collection is complete. A null
        /// fetch result yields an empty collection.
        /// </summary>
        private ObservableCollection<CheckableViewModel<NewScenarioViewModel>> GetTemplates()
        {
            var tempTemplates = new ObservableCollection<CheckableViewModel<NewScenarioViewModel>>();
            SavedTemplates = RecAgent.GetAllTemplateData();
            if (SavedTemplates != null)
            {
                this.Dispatcher.Invoke(() =>
                {
                    // newMQV survives between iterations so that a row sharing the previous
                    // group's name can append to that group.
                    NewScenarioViewModel newMQV = new NewScenarioViewModel(InstallationID);
                    foreach (CountingTemplates template in SavedTemplates)
                    {
                        // Only rows with ChannelID -1, RuleID -1 and an empty CombSign count as
                        // template rows; every other row is skipped.
                        if (template.ChannelID == -1
                            && template.RuleID == -1
                            && template.CombSign == string.Empty)
                        {
                            // A new group starts when there is none yet or the name differs from
                            // the last group's. Only neighbours join: names A, A, B, A give three
                            // entries, and the first has two rows with IsMultipleQueryTemplate
                            // set.
                            if (tempTemplates.Count == 0 || tempTemplates.Last().Value.ScenarioName != template.Name)
                            {
                                newMQV = new NewScenarioViewModel(InstallationID);
                                tempTemplates.Add(new CheckableViewModel<NewScenarioViewModel>(newMQV));
                            }
                            else
                            {
                                newMQV.IsMultipleQueryTemplate = true;
                            }
                            newMQV.ScenarioName = template.Name;
                            newMQV.IsTemplate = true;

                            // Each row appends one value to every Multiple list, so index h across
                            // these lists describes the group's h-th row. SelectedIntervall is
                            // overwritten per row and ends with the last row's value.
                            newMQV.MultipleAverage.Add(template.Average);
                            newMQV.SelectedIntervall = (NewQueryViewModel.Period)template.Intervall;
                            newMQV.MultipleCombSigns.Add(template.CombSign);
                            newMQV.MultiplePeriod.Add(template.Intervall);
                            newMQV.MultipleSelMathNumber.Add(template.RestrictionNumber);
                            newMQV.MultipleSelMathNumberBetween.Add(template.RestrictionNumberBetween);
                            // Convert.ToInt32 throws on text that is not a number, and the catch
                            // then stores 0. A 0 leaves EnableMathSignCount off when the template
                            // is edited.
                            try
                            {
                                newMQV.MultipleSelMathSign.Add(Convert.ToInt32(template.RestrictionSign));
                            }
                            catch (Exception)
                            {
                                newMQV.MultipleSelMathSign.Add(0);
                            }

                            newMQV.MultipleSelNumber.Add(template.Number);
                            // A Period containing a slash is a fixed range of two long values,
                            // start then end, each converted with TimeConversion.LongToDateTime.
                            // Nothing is appended to MultipleSelPeriod in this branch, so for
                            // fixed ranges that list can be shorter than the others.
                            if (template.Period.Contains("/"))
                            {
                                string[] tdt = template.Period.Split('/');
                                // Parsing stops at the first failing part. A bad end value leaves
                                // StartTime set and EndTime unchanged, and the range is still
                                // marked fixed.
                                try
                                {
                                    newMQV.StartTime = TimeConversion.LongToDateTime(Convert.ToInt64(tdt[0]));
                                    newMQV.EndTime = TimeConversion.LongToDateTime(Convert.ToInt64(tdt[1]));
                                }
                                catch (Exception)
                                {
                                }
                                // FixIsSelected is overwritten for every row, so a group's kind
                                // follows its last row.
                                newMQV.FixIsSelected = true;
                            }
                            else
                            {
                                // A relative period is stored as a single index into
                                // NewTemplateViewModel.Period. Non-numeric text, including an
                                // empty string, becomes 0, as in the reload path.
                                try
                                {
                                    newMQV.MultipleSelPeriod.Add(Convert.ToInt32(template.Period));
                                }
                                catch (Exception)
                                {
                                    newMQV.MultipleSelPeriod.Add(0);
                                }
                                newMQV.FixIsSelected = false;
                            }
                            // Same fallback as the restriction sign: a time interval that cannot
                            // be converted is stored as 0.
                            try
                            {
                                newMQV.MultipleSelTime.Add(Convert.ToInt32(template.TimeIntervall));
                            }
                            catch (Exception)
                            {
                                newMQV.MultipleSelTime.Add(0);
                            }
                        }
                    }
                });
            }
            return tempTemplates;
        }

        /// <summary>
        /// Runs on whatever thread the event agent raises it on and handles only events whose Type
        /// is 620. The task body immediately calls Invoke onto the dispatcher, so the fetch and the
        /// rebuild both run on the dispatcher thread without blocking the raising thread.
        /// </summary>
        private void EventAgent_HeavyweightEventReceived(HeavyweightEvent obj)
        {
            if ((long)obj.Type == 620)
            {
                Task task = new Task(() =>
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        // Templates is cleared and refilled in place rather than replaced, so the
                        // bound view receives the removals and additions as collection changes.
                        SavedTemplates?.Clear();
                        Templates.Clear();
                        SavedTemplates = RecAgent.GetAllTemplateData();
                        if (SavedTemplates != null)
                        {
                            NewScenarioViewModel newMQV = new NewScenarioViewModel(InstallationID);
                            foreach (CountingTemplates template in SavedTemplates)
                            {
                                if (template.ChannelID == -1
                                    && template.RuleID == -1
                                    && template.CombSign == string.Empty)
                                {
                                    // Same grouping rule as GetTemplates, compared against the
                                    // last entry already added to Templates.
                                    if (SavedTemplates.Count == 0 || Templates.Count == 0 || Templates.Last().Value.ScenarioName != template.Name)
                                    {
                                        newMQV = new NewScenarioViewModel(InstallationID);
                                        Templates.Add(new CheckableViewModel<NewScenarioViewModel>(newMQV));
                                    }
                                    else
                                    {
                                        newMQV.IsMultipleQueryTemplate = true;
                                    }
                                    newMQV.ScenarioName = template.Name;
                                    newMQV.MultipleAverage.Add(template.Average);
                                    newMQV.MultipleCombSigns.Add(template.CombSign);
                                    newMQV.MultiplePeriod.Add(template.Intervall);
                                    newMQV.IsTemplate = true;
                                    newMQV.MultipleSelMathNumber.Add(template.RestrictionNumber);
                                    newMQV.MultipleSelMathNumberBetween.Add(template.RestrictionNumberBetween);

                                    try
                                    {
                                        newMQV.MultipleSelMathSign.Add(Convert.ToInt32(template.RestrictionSign));
                                    }
                                    catch (Exception)
                                    {
                                        newMQV.MultipleSelMathSign.Add(0);
                                    }

                                    newMQV.MultipleSelNumber.Add(template.Number);
                                    if (template.Period.Contains("/"))
                                    {
                                        string[] tdt = template.Period.Split('/');
                                        try
                                        {
                                            newMQV.StartTime = TimeConversion.LongToDateTime(Convert.ToInt64(tdt[0]));
                                            newMQV.EndTime = TimeConversion.LongToDateTime(Convert.ToInt64(tdt[1]));
                                        }
                                        catch (Exception)
                                        {
                                        }
                                        newMQV.FixIsSelected = true;
                                    }
                                    else
                                    {
                                        // An empty Period adds 0, as in GetTemplates.
                                        if (template.Period != string.Empty)
                                        {
                                            try
                                            {
                                                newMQV.MultipleSelPeriod.Add(Convert.ToInt32(template.Period));
                                            }
                                            catch (Exception)
                                            {
                                                newMQV.MultipleSelPeriod.Add(0);
                                            }
                                        }
                                        else
                                        {
                                            newMQV.MultipleSelPeriod.Add(0);
                                        }
                                        newMQV.FixIsSelected = false;
                                    }
                                    try
                                    {
                                        newMQV.MultipleSelTime.Add(Convert.ToInt32(template.TimeIntervall));
                                    }
                                    catch (Exception)
                                    {
                                        newMQV.MultipleSelTime.Add(0);
                                    }
                                }
                            }

                            // Restores the entry that was opened for editing. It is checked again
                            // by index, and a throwaway CheckBox carrying the entry's name drives
                            // ChangePreview, which matches templates by name. The index is then
                            // cleared so later reloads leave the selection alone.
                            if (SelectedTemplate > -1)
                            {
                                Templates[SelectedTemplate].IsChecked = true;
                                CheckBox cb = new CheckBox();
                                cb.Content = Templates[SelectedTemplate].Value.ScenarioName;
                                ChangePreview(cb, null);
                                SelectedTemplate = -1;
                            }
                        }
                    });
                });
                task.Start();
            }
        }

        #endregion CONSTRUCTOR

        #region PUBLIC IEntityAgent ENTITY

        /// <summary>
        /// Looked up through InstallationManager on every read rather than cached.
        /// </summary>
        public IEntityAgent EntAgent
        {
            get { return InstallationManager.GetInstance().GetInstallation(InstallationID).EntityAgent; }
        }

        #endregion PUBLIC IEntityAgent ENTITY

        #region PUBLIC ICommand

        public ICommand EditTemplateCommand { get; protected set; }
        public ICommand OkCommand { get; set; }
        public ICommand DeleteCommand { get; protected set; }
        public ICommand CreateTemplateCommand { get; protected set; }

        /// <summary>
        /// Acts only when exactly one entry is checked. The loop counts checked entries in j and
        /// keeps the index of the last one. For example, checks at indices 1 and 3 give j = 2 and
        /// show the too-many message, while no checks leave lastchecked at -1 and show the
        /// no-template message.
        /// </summary>
        private void EditTemplateHandler()
        {
            int lastchecked = -1; int i = -1, j = 0;
            foreach (var template in Templates)
            {
                i++;
                if (template.IsChecked == true)
                {
                    j++;
                    lastchecked = i;
                }
            }

            if (lastchecked != -1 && j < 2)
            {
                // Remembered so that the reload after saving can check the same entry again and
                // refresh its preview.
                SelectedTemplate = lastchecked;
                NewTemplateViewModel.EditTemplate = true;
                NewTemplateViewModel.EditIndex = lastchecked;
                // A grouped template hands over its whole per-row lists. A single-row template is
                // instead unpacked into the editor's single-value fields.
                if (Templates[lastchecked].Value.IsMultipleQueryTemplate)
                {
                    NewTemplateViewModel.ScenarioName = Templates[lastchecked].Value.ScenarioName;
                    NewTemplateViewModel.MultipleAverage = Templates[lastchecked].Value.MultipleAverage;
                    NewTemplateViewModel.MultipleChannelID = Templates[lastchecked].Value.MultipleChannelID;
                    NewTemplateViewModel.MultipleCombSigns = Templates[lastchecked].Value.MultipleCombSigns;
                    NewTemplateViewModel.MultipleRuleID = Templates[lastchecked].Value.MultipleRuleID;
                    NewTemplateViewModel.MultipleSelMathNumber = Templates[lastchecked].Value.MultipleSelMathNumber;
                    NewTemplateViewModel.MultipleSelMathNumberBetween = Templates[lastchecked].Value.MultipleSelMathNumberBetween;
                    NewTemplateViewModel.MultipleSelMathSign = Templates[lastchecked].Value.MultipleSelMathSign;
                    NewTemplateViewModel.MultipleSelNumber = Templates[lastchecked].Value.MultipleSelNumber;
                    NewTemplateViewModel.MultipleSelPeriod = Templates[lastchecked].Value.MultipleSelPeriod;
                    NewTemplateViewModel.MultipleSelTime = Templates[lastchecked].Value.MultipleSelTime;
                    NewTemplateViewModel.MultiplePeriod = Templates[lastchecked].Value.MultiplePeriod;

                    for (int h = 0; h < Templates[lastchecked].Value.MultipleChannelID.Count; h++)
                    {
                        var rule = NewTemplateViewModel.Rules.Find(r => r.UniqueID == Templates[lastchecked].Value.MultipleRuleID[h]);
                        var channel = NewTemplateViewModel.Channels.Find(r => r.ID == Templates[lastchecked].Value.MultipleChannelID[h]);
                        string _tempQuery = Templates[lastchecked].Value.MultipleSelTime[h] + " " +
                            Templates[lastchecked].Value.MultipleSelNumber[h] + " " +
                            Templates[lastchecked].Value.MultipleSelPeriod[h];
                        if (h < Templates[lastchecked].Value.MultipleCombSigns.Count)
                        {
                            var sign = Templates[lastchecked].Value.MultipleCombSigns[h];
                        }
                        string tempAverage = Resource1.No;
                        if (Templates[lastchecked].Value.MultipleSelMathSign[h] != 0
                            || Templates[lastchecked].Value.MultipleAverage[h])
                        {
                            tempAverage = Resource1.Yes;
                        }
                    }
                }
                else
                {
                    // Each value is the last element of its list, which for a single-row template
                    // is its only row. Last throws on an empty list. SelectedPeriod uses
                    // LastOrDefault because fixed ranges append nothing to MultipleSelPeriod, so
                    // they yield 0.
                    NewTemplateViewModel.AverageIsChecked = Templates[lastchecked].Value.MultipleAverage.Last();
                    NewTemplateViewModel.EnableBetween = Templates[lastchecked].Value.EnableBetween;
                    NewTemplateViewModel.EnableHours = Templates[lastchecked].Value.EnableHours;
                    NewTemplateViewModel.EnableMathSignCount = Templates[lastchecked].Value.EnableMathSignCount;
                    NewTemplateViewModel.EnableMinutes = Templates[lastchecked].Value.EnableMinutes;
                    NewTemplateViewModel.MathNumber = Templates[lastchecked].Value.MultipleSelMathNumber.Last();
                    NewTemplateViewModel.MathSignCountBetween = Templates[lastchecked].Value.MultipleSelMathNumberBetween.Last();
                    NewTemplateViewModel.SelectedIntervall = (NewQueryViewModel.Period)Templates[lastchecked].Value.MultiplePeriod.Last();
                    NewTemplateViewModel.SelectedMathSign = Templates[lastchecked].Value.MultipleSelMathSign.Last();
                    NewTemplateViewModel.SelectedNumberIndex = Templates[lastchecked].Value.MultipleSelNumber.Last();
                    NewTemplateViewModel.SelectedTimeTemplate = Templates[lastchecked].Value.MultipleSelTime.Last();
                    NewTemplateViewModel.SelectedPeriod = Templates[lastchecked].Value.MultipleSelPeriod.LastOrDefault();
                    NewTemplateViewModel.ScenarioName = Templates[lastchecked].Value.ScenarioName;
                }
                // A nonzero sign enables the count field, and the last sign in MathSigns also
                // enables the second bound. With five signs, for example, index 4 turns on
                // EnableBetween. For single-row templates this can override the flags copied
                // above.
                if (NewTemplateViewModel.SelectedMathSign != 0)
                {
                    NewTemplateViewModel.EnableMathSignCount = true;
                    if (NewTemplateViewModel.SelectedMathSign == NewTemplateViewModel.MathSigns.Count - 1)
                    {
                        NewTemplateViewModel.EnableBetween = true;
                    }
                }
                // Either an average or any restriction sign sets ExpertModeModified on the editor.
                if (NewTemplateViewModel.AverageIsChecked || NewTemplateViewModel.SelectedMathSign != 0)
                {
                    NewTemplateViewModel.ExpertModeModified = true;
                }
                // A new dialog window is built for every edit, bound to the shared editor and
                // centred on its owner.
                Template = new NewTemplate();
                Template.DataContext = NewTemplateViewModel;
                Template.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                VmsDialogs.Show(Template);
            }
            else
            {
                if (lastchecked == -1)
                {
                    VmsDialogs.ShowInfo(Resource1.CountingChooseTemplae_NoTemplate, string.Empty);
                }
                else
                {
                    VmsDialogs.ShowInfo(Resource1.CountingChooseTemplate_ToMuchSelected, string.Empty);
                }
            }
        }

        /// <summary>
        /// Works on a copy so that checked entries can be removed while Templates is being
        /// enumerated; changing the collection a foreach is walking would throw. Each checked entry
        /// is deleted in storage by a statement built from its scenario name.
        /// </summary>
        private void DeleteHandler()
        {
            var newTemplates = new ObservableCollection<CheckableViewModel<NewScenarioViewModel>>(Templates);
            foreach (var template in Templates)
            {
                if (template.IsChecked == true)
                {
                    newTemplates.Remove(template);
                    RecAgent.DeleteCountingTemplates(CountingSqlParser.DeleteTemplate(template.Value.ScenarioName));
                }
            }
            // A new collection instance replaces Templates so the binding updates in one step.
            Templates = new ObservableCollection<CheckableViewModel<NewScenarioViewModel>>(newTemplates);
            SelectedTemplate = -1;
            // TemplateDataChanged is announced on the installation after every delete, even when
            // no entry was checked.
            TemplateDataChanged websiteSetting = new TemplateDataChanged();
            InstallationManager.GetInstance().GetInstallation(InstallationID).Announce(websiteSetting);
            // UndoPreview gets a throwaway sender. Since every checked entry was just removed, it
            // finds none checked and leaves the preview cleared and hidden.
            CheckBox cb = new CheckBox();
            UndoPreview(cb, new RoutedEventArgs());
        }

        /// <summary>
        /// Replaces the shared editor with a fresh one linked back to this chooser, so a later edit
        /// starts from this instance. It then opens the editor in a new dialog without setting
        /// EditTemplate.
        /// </summary>
        private void CreateTemplateHandler()
        {
            Template = new NewTemplate();
            NewTemplateViewModel = new NewScenarioViewModel(InstallationID);
            NewTemplateViewModel.SetChooseTemplateViewModel(this);
            Template.DataContext = NewTemplateViewModel;
            Template.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            VmsDialogs.Show(Template);
        }

        #endregion PUBLIC ICommand

        #region PUBLIC ObservableCollection MultipleQueryViewModel

        /// <summary>
        /// The default value is null; the constructor sets an empty collection before the first
        /// load.
        /// </summary>
        public ObservableCollection<CheckableViewModel<NewScenarioViewModel>> Templates
        {
            get { return (ObservableCollection<CheckableViewModel<NewScenarioViewModel>>)GetValue(TemplatesProperty); }
            set { SetValue(TemplatesProperty, value); }
        }
        public static readonly DependencyProperty TemplatesProperty =
            DependencyProperty.Register(nameof(Templates), typeof(ObservableCollection<CheckableViewModel<NewScenarioViewModel>>), typeof(ChooseTemplateViewModel), new UIPropertyMetadata(null));

        #endregion PUBLIC ObservableCollection MultipleQueryViewModel

        #region PUBLIC string

        /// <summary>
        /// Preview text for the time range, built by ChangePreview and UndoPreview. An empty value
        /// means no template is previewed.
        /// </summary>
        public string TimeRangeTemplate
        {
            get { return (string)GetValue(TimeRangeTemplateProperty); }
            set { SetValue(TimeRangeTemplateProperty, value); }
        }

        public static readonly DependencyProperty TimeRangeTemplateProperty =
            DependencyProperty.Register(nameof(TimeRangeTemplate), typeof(string), typeof(ChooseTemplateViewModel), new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// Preview text for the aggregation interval. ChangePreview leaves it unchanged when the
        /// stored interval code is not 1 to 4.
        /// </summary>
        public string IntervalTemplate
        {
            get { return (string)GetValue(IntervalTemplateProperty); }
            set { SetValue(IntervalTemplateProperty, value); }
        }

        public static readonly DependencyProperty IntervalTemplateProperty =
            DependencyProperty.Register(nameof(IntervalTemplate), typeof(string), typeof(ChooseTemplateViewModel), new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// Preview of the restriction: the sign text and number, plus the second bound when the
        /// sign is the last one.
        /// </summary>
        public string AdditionalOptionsTemplate
        {
            get { return (string)GetValue(AdditionalOptionsTemplateProperty); }
            set { SetValue(AdditionalOptionsTemplateProperty, value); }
        }

        public static readonly DependencyProperty AdditionalOptionsTemplateProperty =
            DependencyProperty.Register(nameof(AdditionalOptionsTemplate), typeof(string), typeof(ChooseTemplateViewModel), new UIPropertyMetadata(string.Empty));

        #endregion PUBLIC string

        #region PUBLIC bool

        public bool IsAverageCheckedTemplate
        {
            get { return (bool)GetValue(IsAverageCheckedTemplateProperty); }
            set { SetValue(IsAverageCheckedTemplateProperty, value); }
        }

        public static readonly DependencyProperty IsAverageCheckedTemplateProperty =
            DependencyProperty.Register(nameof(IsAverageCheckedTemplate), typeof(bool), typeof(ChooseTemplateViewModel), new UIPropertyMetadata(default(bool)));

        #endregion PUBLIC bool

        #region PUBLIC Visibility

        /// <summary>
        /// Hidden by default. Both preview methods switch it to Visible once a template's details
        /// are filled in.
        /// </summary>
        public Visibility ShowDetailsTemplate
        {
            get { return (Visibility)GetValue(ShowDetailsTemplateProperty); }
            set { SetValue(ShowDetailsTemplateProperty, value); }
        }

        public static readonly DependencyProperty ShowDetailsTemplateProperty =
            DependencyProperty.Register(nameof(ShowDetailsTemplate), typeof(Visibility), typeof(ChooseTemplateViewModel), new UIPropertyMetadata(Visibility.Hidden));

        #endregion PUBLIC Visibility

        #region PUBLIC bool

        /// <summary>
        /// True while a preview is shown; it is set and cleared together with ShowDetailsTemplate.
        /// </summary>
        public bool IsTemplateSelected
        {
            get { return (bool)GetValue(IsTemplateSelectedProperty); }
            set { SetValue(IsTemplateSelectedProperty, value); }
        }

        public static readonly DependencyProperty IsTemplateSelectedProperty =
            DependencyProperty.Register(nameof(IsTemplateSelected), typeof(bool), typeof(ChooseTemplateViewModel), new UIPropertyMetadata(default(bool)));

        #endregion PUBLIC bool

        /// <summary>
        /// Swaps the shared editor that later edits fill and that both preview methods read their
        /// lookup lists from.
        /// </summary>
        public void SetTemplateViewModel(NewScenarioViewModel vm)
        {
            NewTemplateViewModel = vm;
        }

        /// <summary>
        /// Fills the preview from the template whose ScenarioName equals the sender's Content text,
        /// so the sender must be a CheckBox. Nothing is reset first: a name with no match keeps the
        /// previous preview, and if several entries match, the last one wins. Only the first
        /// element of each list is used, so a grouped template shows its first row.
        /// </summary>
        public void ChangePreview(object sender, RoutedEventArgs e)
        {
            CheckBox lastSelected = sender as CheckBox;

            foreach (var template in Templates)
            {
                if (template.Value.ScenarioName == lastSelected.Content.ToString())
                {
                    if (template.Value.FixIsSelected == true)
                    {
                        // Fixed range: the time template text, then From and To, each followed by
                        // a date and a time. No space is inserted after the From and To resources.
                        TimeRangeTemplate = NewTemplateViewModel.TimeTemplates[template.Value.MultipleSelTime.First()] + " " + Resource1.From +
                            template.Value.StartTime.ToShortDateString() + " " + template.Value.StartTime.ToShortTimeString() + " " + Resource1.To +
                            template.Value.EndTime.ToShortDateString() + " " + template.Value.EndTime.ToShortTimeString();
                    }
                    else
                    {
                        // Relative range: the stored number is zero-based and shown one higher, so
                        // index 2 appears as 3. It is followed by the period name at the stored
                        // period index.
                        TimeRangeTemplate = NewTemplateViewModel.TimeTemplates[template.Value.MultipleSelTime.First()] + " " +
                            (template.Value.MultipleSelNumber.First() + 1).ToString() + " " +
                            NewTemplateViewModel.Period[template.Value.MultipleSelPeriod.First()];
                    }

                    // Interval codes map to 1 days, 2 hours, 3 minutes and 4 whole period.
                    if (template.Value.MultiplePeriod.First() == 3)
                    {
                        IntervalTemplate = Resource1.CountingNewScenario_Minutes;
                    }
                    if (template.Value.MultiplePeriod.First() == 2)
                    {
                        IntervalTemplate = Resource1.CountingNewScenario_Hours;
                    }
                    if (template.Value.MultiplePeriod.First() == 1)
                    {
                        IntervalTemplate = Resource1.CountingNewScenario_Days;
                    }
                    if (template.Value.MultiplePeriod.First() == 4)
                    {
                        IntervalTemplate = Resource1.NewQuery_WholePeriod;
                    }
                    // The stored sign indexes MathSigns. For the last sign the text gains And and
                    // the second bound, so bounds 10 and 20 read as the sign text, 10, And, 20,
                    // separated by spaces.
                    AdditionalOptionsTemplate = NewTemplateViewModel.MathSigns[template.Value.MultipleSelMathSign.First()] + " " + template.Value.MultipleSelMathNumber.First();
                    if (template.Value.MultipleSelMathSign.First() == NewTemplateViewModel.MathSigns.Count - 1)
                    {
                        AdditionalOptionsTemplate += " " + Resource1.NewQuery_And + " " + template.Value.MultipleSelMathNumberBetween.First();
                    }

                    IsAverageCheckedTemplate = template.Value.MultipleAverage.First();
                    ShowDetailsTemplate = Visibility.Visible;
                    IsTemplateSelected = true;
                }
            }
        }

        /// <summary>
        /// Rebuilds the preview from the checked entries and ignores the sender. Every field is
        /// reset first, then each checked entry is applied in list order. The last checked entry
        /// therefore wins, and with none checked the preview stays hidden.
        /// </summary>
        public void UndoPreview(object sender, RoutedEventArgs e)
        {
            try
            {
                TimeRangeTemplate = string.Empty;
                IntervalTemplate = string.Empty;
                AdditionalOptionsTemplate = string.Empty;
                IsAverageCheckedTemplate = false;
                ShowDetailsTemplate = Visibility.Hidden;
                IsTemplateSelected = false;

                // Same formatting as ChangePreview, applied to each checked entry in turn.
                foreach (var template in Templates)
                {
                    if (template.IsChecked == true)
                    {
                        if (template.Value.FixIsSelected == true)
                        {
                            TimeRangeTemplate = NewTemplateViewModel.TimeTemplates[template.Value.MultipleSelTime.First()] + " " + Resource1.From +
                            template.Value.StartTime.ToShortDateString() + " " + template.Value.StartTime.ToShortTimeString() + " " + Resource1.To +
                            template.Value.EndTime.ToShortDateString() + " " + template.Value.EndTime.ToShortTimeString();
                        }
                        else
                        {
                            TimeRangeTemplate = NewTemplateViewModel.TimeTemplates[template.Value.MultipleSelTime.First()] + " " +
                                (template.Value.MultipleSelNumber.First() + 1).ToString() + " " +
                                NewTemplateViewModel.Period[template.Value.MultipleSelPeriod.First()];
                        }

                        if (template.Value.MultiplePeriod.First() == 3)
                        {
                            IntervalTemplate = Resource1.CountingNewScenario_Minutes;
                        }
                        if (template.Value.MultiplePeriod.First() == 2)
                        {
                            IntervalTemplate = Resource1.CountingNewScenario_Hours;
                        }
                        if (template.Value.MultiplePeriod.First() == 1)
                        {
                            IntervalTemplate = Resource1.CountingNewScenario_Days;
                        }
                        if (template.Value.MultiplePeriod.First() == 4)
                        {
                            IntervalTemplate = Resource1.CountingNewScenario_WrongTimePeriod;
                        }
                        AdditionalOptionsTemplate = NewTemplateViewModel.MathSigns[template.Value.MultipleSelMathSign.First()] + " " + template.Value.MultipleSelMathNumber.First();
                        if (template.Value.MultipleSelMathSign.First() == NewTemplateViewModel.MathSigns.Count - 1)
                        {
                            AdditionalOptionsTemplate += " " + Resource1.NewQuery_And + " " + template.Value.MultipleSelMathNumberBetween.First();
                        }

                        IsAverageCheckedTemplate = template.Value.MultipleAverage.First();
                        ShowDetailsTemplate = Visibility.Visible;
                        IsTemplateSelected = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is discarded. A failing lookup, such as an index outside
                // TimeTemplates or MathSigns, stops the update and leaves the reset defaults or
                // the fields already set.
                ex.ToString();
            }
        }
    }
}
