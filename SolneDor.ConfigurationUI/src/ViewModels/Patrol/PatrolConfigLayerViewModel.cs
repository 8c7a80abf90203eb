/*
 * Assembles the patrol (guard tour) configuration layer from four pages (general, start, end and
 * persons) and adds a patrol check on top of the base plausibility checks. CreateConfigPages must
 * run before CheckForDataReasonable or Dispose, because both read the page fields it fills. The
 * added check combines the trigger lists of the start and end pages with the action entries in the
 * general page's patrol groups.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.Controls.ViewModels.Patrol;
using SolneDor.Controls.ViewModels.TreeViews;
using SolneDor.TextResources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace SolneDor.ConfigurationUI.ViewModels.Patrol
{
    public class PatrolConfigLayerViewModel : ConfigLayerViewModel
    {
        #region Fields
        /// <summary>
        /// Kept as fields so the plausibility check and Dispose can reach the pages after they have
        /// been handed to AddConfigPage.
        /// </summary>
        private PatrolGeneralConfigPageViewModel _generalConfigPage;
        private PatrolStartConfigPageViewModel _startConfigPage;
        private PatrolEndConfigPageViewModel _endConfigPage;
        private PatrolPersonsConfigPageViewModel _personsConfigPage;
        #endregion Fields

        public PatrolConfigLayerViewModel() : base((IDispatcherWrapper)null)
        {
        }

        #region Methods

        /// <summary>
        /// Create the configuration pages for this layer.
        /// </summary>
        protected override void CreateConfigPages()
        {
            ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameGuardTours;

            // Pages are registered in the order general, start, end, persons, and each field is
            // assigned before its page is added.
            _generalConfigPage = new PatrolGeneralConfigPageViewModel();
            AddConfigPage(_generalConfigPage);

            _startConfigPage = new PatrolStartConfigPageViewModel();
            AddConfigPage(_startConfigPage);

            _endConfigPage = new PatrolEndConfigPageViewModel();
            AddConfigPage(_endConfigPage);

            _personsConfigPage = new PatrolPersonsConfigPageViewModel();
            AddConfigPage(_personsConfigPage);

            IsVerticalScrollableDisabledForLayer = true;
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The start and end pages each dispose their trigger tree here, if it was ever
                // built.
                _startConfigPage.Dispose();
                _endConfigPage.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Returns the required right types for this entity.
        /// </summary>
        /// <returns></returns>
        protected override Tuple<RightType, RightType, RightType> GetRightTypes()
        {
            // Items are, in order, the status, visibility and management rights for patrol roots.
            return new Tuple<RightType, RightType, RightType>(RightType.PatrolRootStatus, RightType.PatrolRootVisibility, RightType.PatrolRootManagement);
        }

        /// <summary>
        /// Performs some test to find logical mistakes an displayes this mistakes in a warning
        /// </summary>
        /// <returns></returns>
        protected override DataValidResult[] CheckForDataReasonable()
        {
            var dataValidResultList = new List<DataValidResultExtended>();
            foreach (var result in base.CheckForDataReasonable())
            {
                // Every base result must be a DataValidResultExtended, or this cast throws
                // InvalidCastException.
                dataValidResultList.Add((DataValidResultExtended)result);
            }

            // True when either page holds at least one trigger, for example one start trigger and
            // no end trigger.
            var TriggersIsSet = _startConfigPage.Triggers.Count > 0 || _endConfigPage.Triggers.Count > 0;

            // if trigger are set, check for ptz action enties and warn
            var ptzSet = false;
            foreach (var group in _generalConfigPage.PatrolViewModel.Groups)
            {
                foreach (var entry in group.Entries)
                {
                    // This is an exact type match, so subclasses of PatrolActionEntry do not
                    // count. The break leaves only the inner loop; the outer loop keeps running,
                    // but ptzSet stays true.
                    if (entry.Model.GetType() == typeof(PatrolActionEntry))
                    {
                        ptzSet = true;
                        break;
                    }
                }
            }
            // Example: one end trigger plus a group holding a PatrolActionEntry appends one
            // warning after the base results. With no triggers, the base results come back
            // unchanged.
            if (ptzSet && TriggersIsSet)
            {
                dataValidResultList.Add(new DataValidResultExtended(
                    true,
                    Resource1.PatrolTriggeredAndPTZSetWarning,
                    Resource1.PatrolSettingsWarningTitle));
            }

            return dataValidResultList.ToArray();
            }
    #endregion
}
}
