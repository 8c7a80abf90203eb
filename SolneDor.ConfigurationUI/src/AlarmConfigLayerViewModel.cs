/*
 * Builds the alarm configuration layer out of seven page view models and checks the combined
 * settings for contradictions before they are accepted. CreateConfigPages creates the pages, adds
 * them to the layer, and then wires two callbacks so that changes on one page reach another.
 * CheckForDataReasonable reads the start, end, visualization, persons and general pages together
 * and returns one DataValidResult per problem it finds. The visualization page is left out when
 * the OEM resources report the SSI version, so every use of it must allow for null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.Base;
using SolneDor.BusinessLogic.LightweightEntities;
using SolneDor.ImageResources;
using TR = SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
    public class AlarmConfigLayerViewModel : ConfigLayerViewModel
    {
        #region config pages

        /// <summary>
        /// Each page field is set once in CreateConfigPages; _visualizationConfigPage stays null
        /// when TR.OemResources.IsOnSSIVersion is true.
        /// </summary>
        private AlarmGeneralConfigPageViewModel _generalConfigPage;
        private AlarmStartConfigPageViewModel _startConfigPage;
        private AlarmEndConfigPageViewModel _endConfigPage;
        private AlarmVisualizationConfigPageViewModel _visualizationConfigPage;
        private AlarmPersonsConfigPageViewModel _personsConfigPage;
        private AlarmServerConfigPageViewModel _serverConfigPage;
        private AlarmEMailFTPConfigPageViewModel _eMailFTPConfigPage;

        #endregion // config pages


        #region Constructors

        public AlarmConfigLayerViewModel() : base(null)
        {
            
        }

        #endregion // Constructors

        #region Methods

        /// <summary>
        /// Pages are added in the order they are created here, and the visualization page is
        /// skipped on the SSI version.
        /// </summary>
        protected override void CreateConfigPages()
        {
            ConfigModeType = TR.Resource1.ConfigLayersView_ConfigModeNameAlarme;

            _generalConfigPage = new AlarmGeneralConfigPageViewModel();
            AddConfigPage(_generalConfigPage);

            _startConfigPage = new AlarmStartConfigPageViewModel();
            AddConfigPage(_startConfigPage);

            _endConfigPage = new AlarmEndConfigPageViewModel();
		    AddConfigPage(_endConfigPage);

            if (!TR.OemResources.IsOnSSIVersion)
            {
                _visualizationConfigPage = new AlarmVisualizationConfigPageViewModel();
                AddConfigPage(_visualizationConfigPage);
            }

            _personsConfigPage = new AlarmPersonsConfigPageViewModel();
            AddConfigPage(_personsConfigPage);

            _serverConfigPage = new AlarmServerConfigPageViewModel();
            AddConfigPage(_serverConfigPage);

            _eMailFTPConfigPage = new AlarmEMailFTPConfigPageViewModel();
            AddConfigPage(_eMailFTPConfigPage);

            // These links run only after every page exists: priority changes on the general page
            // are copied into the persons page, and video source changes on the server page are
            // copied into the e-mail/FTP page.
            _generalConfigPage.OnPriorityChange = priority => { _personsConfigPage.Priority = priority; };
            _serverConfigPage.OnAvailableVideoSourcesChange = videosources => { _eMailFTPConfigPage.AvailableVideoSources = videosources; };
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only the start, end and server pages are disposed here, and base.Dispose runs
                // afterwards in either case.
                _startConfigPage.Dispose();
                _endConfigPage.Dispose();
                _serverConfigPage.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Each finding is a DataValidResult built with false and a localized message, and an empty
        /// array means nothing was found.
        /// </summary>
        protected override DataValidResult[] CheckForDataReasonable()
        {
            var reasonableResults = new List<DataValidResult>();
          
            var useComplexMode          = _startConfigPage.UseComplexMode;
            var complexModeInitTrigges  = _startConfigPage.ComplexModeInitTriggers.ToList();
            var simpleStartTriggers     = _startConfigPage.Triggers.ToList();
            var endTriggers             = _endConfigPage.Triggers.ToList();
            // The three complex-mode group lists are always merged into the start list, whether or
            // not complex mode is on, so an end trigger can clash with a group trigger too.
            simpleStartTriggers.AddRange(_startConfigPage.ComplexModeGroupTriggers1);
            simpleStartTriggers.AddRange(_startConfigPage.ComplexModeGroupTriggers2);
            simpleStartTriggers.AddRange(_startConfigPage.ComplexModeGroupTriggers3);

            // A clash is matched by the Item1 ID, and each end trigger that matches adds its own
            // message, so two clashing triggers give two messages.
            foreach (var endTrigger in endTriggers)
            {
                var startTrigger = simpleStartTriggers.Find(t => t.Item1.ID == endTrigger.Item1.ID);
                if (startTrigger != null)
                {
                    reasonableResults.Add(new DataValidResult(false, string.Format(TR.Resource1.AlarmNotReasonableSameTriggerForStartAndStop, startTrigger.Item1.LocalizedName)));
                }
            }

            if (useComplexMode)
            {
                // For example, a delta of 1500 adds a message showing 1500, while exactly 1000
                // passes.
                if (_startConfigPage.ComplexModeDelta > 1000)
                {
                    reasonableResults.Add(new DataValidResult(false, string.Format(TR.Resource1.AlarmNotReasonableLongDelta, _startConfigPage.ComplexModeDelta)));
                }

                // The loop stops at the first init trigger whose EntityHelper counterpart is also
                // an init trigger, so at most one opposite-conditions message is added.
                foreach (var t in complexModeInitTrigges)
                {
                    var correspondingInitTriggerResult = EntityHelper.GetCorrespondingEntity(t.Item1);
                    if (correspondingInitTriggerResult.Result == Error.OK && complexModeInitTrigges.FindAll(s => s.Item1.ID == correspondingInitTriggerResult.ReturnValue.ID).Count > 0)
                    {
                        reasonableResults.Add(new DataValidResult(false, TR.Resource1.AlarmNotReasonableOppositeConditions));
                        break;
                    }
                }

                // This count includes the merged group triggers, so it is zero only when the
                // simple list and all three groups are empty.
                if (simpleStartTriggers.Count == 0)
                {
                    reasonableResults.Add(new DataValidResult(false, TR.Resource1.AlarmNotReasonableNoStartTriggers));
                }
            }

            var avm = _visualizationConfigPage;
            var markedAlarmVisSources = new List<VisualizationViewModel>();
            var windowVisModels = new List<VisualizationViewModel>();
            // With no visualization page, both lists stay empty and the window and visualization
            // parts of the profile check below add nothing.
            if (avm?.Visualizations != null && avm.Visualizations.Elements != null)
            {
                markedAlarmVisSources =
                    _visualizationConfigPage.Visualizations.Elements.FindAll(
                        model => model.IsVideoSource && !model.IsLayer && model.Mark).ToList();
                windowVisModels =
                    _visualizationConfigPage.Visualizations.Elements.FindAll(model => model.WindowMode > 0).ToList();
            }

            // Models are keyed by Window, and the first model seen in each window is kept. If
            // three models share a window, two messages are added, each naming the first model and
            // the later one.
            var windows = new Hashtable();
            foreach (var model in windowVisModels)
            {
                if (!windows.ContainsKey(model.Window))
                {
                    windows[model.Window] = model;
                }
                else
                {
                    var firstModel = (VisualizationViewModel)windows[model.Window];
                    reasonableResults.Add(new DataValidResult(false, string.Format(TR.Resource1.AlarmNotReasonableLayersInSameView, firstModel.Entity.LocalizedName, model.Entity.LocalizedName)));
                }
            }

            // A selected profile is needed once any output is configured: a marked video source, a
            // windowed view, sound, a program, or a popup message on a priority that
            // Alarm.IsLowPriority does not treat as low.
            if ((markedAlarmVisSources.Count > 0 || windowVisModels.Count > 0 || 
                _personsConfigPage.UseSound || _personsConfigPage.UseProgram || 
                (!Alarm.IsLowPriority(_generalConfigPage.Priority) && !string.IsNullOrEmpty(_personsConfigPage.PopupMessage))) 
                && _personsConfigPage.Profiles.Elements.FindAll(p => p.IsSelected).Count == 0)
            {
                reasonableResults.Add(new DataValidResult(false, TR.Resource1.AlarmNotReasonableNoProfile));
            }

            if (_personsConfigPage.UseProgram)
            {
                // A name made only of spaces passes this test; only null or empty counts as
                // missing.
                if (_personsConfigPage.ProgramName == null || _personsConfigPage.ProgramName.Equals(string.Empty))
                {
                    reasonableResults.Add(new DataValidResult(false, TR.Resource1.AlarmNotReasonableNoProgram));
                }
            }

            return reasonableResults.ToArray();
        }

        protected override Tuple<RightType, RightType, RightType> GetRightTypes()
        {
            // The tuple is ordered as view, modify, delete.
            return new Tuple<RightType, RightType, RightType>(RightType.AlarmView, RightType.AlarmModify, RightType.AlarmDelete);
        }

        #endregion // Methods
    }
}
