/*
 * Sets up the sequence configuration layer: it adds a general page and an action page, chooses a
 * mode label from an OEM flag, and supplies three right types. Validation puts a warning about a
 * loop without a delay ahead of the base class's results. The page fields are set in
 * CreateConfigPages, and IsSequenceEnabled and the check read them, so the pages must exist first.
 */
using SolneDor.Controls;
using SolneDor.TextResources;
using System;
using System.Collections.Generic;
using SolneDor.Base;

namespace SolneDor.ConfigurationUI
{
    public class SequenceConfigLayerViewModel : ConfigLayerViewModel
    {
        private SequenceGeneralConfigPageViewModel GeneralConfigPage;
        private SequenceActionConfigPageViewModel ActionConfigPage;

        protected override void CreateConfigPages()
        {
            // On the SSI variant the mode label uses the guard tours text; otherwise it uses the
            // sequence text.
            if (OemResources.IsOnSSIVersion)
            {
                ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameGuardTours;
            }
            else
            {
                ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameSequence;
            }

            GeneralConfigPage = new SequenceGeneralConfigPageViewModel();
            AddConfigPage(GeneralConfigPage);

            ActionConfigPage = new SequenceActionConfigPageViewModel();
            AddConfigPage(ActionConfigPage);

            IsVerticalScrollableDisabledForLayer = true;
        }


        protected override Tuple<RightType, RightType, RightType> GetRightTypes()
        {
            return new Tuple<RightType,RightType,RightType>(
                RightType.SEQUENCE,
                RightType.SEQUENCE_LIVE,
                RightType.SEQUENCE_LIVE_VISUALIZATION);
        }



        public bool IsSequenceEnabled()
        {
            // Reads the general page's activation flag, so it needs CreateConfigPages to have run
            // first.
            return this.GeneralConfigPage.IsActivated;
        }

        protected override DataValidResult[] CheckForDataReasonable()
        {
            // Results from this layer come first in the array, followed by the base class's
            // results.
            List<DataValidResult> reasonableResults = DataReasonable();
            reasonableResults.AddRange(base.CheckForDataReasonable());
            return reasonableResults.ToArray();
        }

        private List<DataValidResult> DataReasonable()
        {
            List<DataValidResult> reasonableResults = new List<DataValidResult>();

            // All three conditions must hold: for example, an active sequence that has a loop but
            // no pause adds one result, while an inactive sequence adds none.
            if (IsSequenceEnabled() && GeneralConfigPage.HasLoop()
                && !ActionConfigPage.HasPause())
            {
                reasonableResults.Add(new DataValidResult(false, Resource1.Warning_LoopWithoutDelay));
            }

            return reasonableResults;
        }
    }
}
