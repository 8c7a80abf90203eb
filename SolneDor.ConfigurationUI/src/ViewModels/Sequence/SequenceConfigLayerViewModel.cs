using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels.Configuration;
using DataValidResult = SolneDor.Controls.DataValidResult;
using Resource1 = SolneDor.TextResources.Resource1;
using OemResources = SolneDor.TextResources.OemResources;
using ResourceMaster = SolneDor.Base.RightType;

namespace SolneDor.ConfigurationUI.ViewModels.Sequence
{
    /// <summary>
    /// Konfigurationsebene einer Sequenz.
    /// </summary>
    public class SequenceConfigLayerViewModel : ConfigLayerViewModel
    {
        private SequenceGeneralConfigPageViewModel _generalConfigPage;
        private SequenceActionConfigPageViewModel _actionConfigPage;

        /// <summary>
        /// Passes null to the base class. The pages are created later in CreateConfigPages.
        /// </summary>
        public SequenceConfigLayerViewModel() : base(null)
        {
        }

        protected override void CreateConfigPages()
        {
            // Only the mode caption differs between the two variants. The pages are the same
            // either way.
            if (OemResources.IsOnSSIVersion)
            {
                ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameGuardTours;
            }
            else
            {
                ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameSequence;
            }

            // Both page fields are assigned here. IsSequenceEnabled and DataReasonable depend on
            // them and would fail before this has run.
            _generalConfigPage = new SequenceGeneralConfigPageViewModel();
            AddConfigPage(_generalConfigPage);

            _actionConfigPage = new SequenceActionConfigPageViewModel();
            AddConfigPage(_actionConfigPage);

            IsVerticalScrollableDisabledForLayer = true;
        }

        protected override Tuple<RightType, RightType, RightType> GetRightTypes()
        {
            // The order is apply, settings and view right, as the base class reads them: write or
            // create enables editing, read enables viewing.
            return new Tuple<RightType, RightType, RightType>(
                ResourceMaster.SequenceWrite,
                ResourceMaster.SequenceCreate,
                ResourceMaster.SequenceRead);
        }

        /// <summary>
        /// Gibt an, ob die Sequenz aktiviert ist.
        /// </summary>
        /// <returns>true, wenn die Sequenz aktiviert ist.</returns>
        public bool IsSequenceEnabled()
        {
            return _generalConfigPage.IsActivated;
        }

        /// <summary>
        /// Prüft, ob die Daten sinnvoll sind.
        /// </summary>
        /// <returns>Die Ergebnisse der Prüfung.</returns>
        protected override DataValidResult[] CheckForDataReasonable()
        {
            // The checks of this layer come before those of the base class in the result.
            var result = DataReasonable();
            result.AddRange(base.CheckForDataReasonable());
            return result.ToArray();
        }

        private List<DataValidResult> DataReasonable()
        {
            var result = new List<DataValidResult>();

            // Warns only when the sequence is enabled, at least one entry repeats, and the action
            // page has no pause. An inactive sequence never gets this warning.
            if (IsSequenceEnabled() && _generalConfigPage.HasLoop() && !_actionConfigPage.HasPause())
            {
                result.Add(new DataValidResult(false, Resource1.Warning_LoopWithoutDelay));
            }
            return result;
        }
    }
}
