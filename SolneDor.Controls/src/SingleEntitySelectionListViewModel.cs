/*
 * Wraps EntitySelectionListViewModel for one entity: passes a one-item list holding it, false for
 * the base's second argument and two predicates that accept everything, forwarding
 * loadAdditionalInformations and onChange.
 */
using System;
using System.Collections.Generic;
using SolneDor.BusinessLogic;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels;
using SolneDor.Controls.ViewModels.ListViewModels;

namespace SolneDor.Controls
{
    public class SingleEntitySelectionListViewModel : EntitySelectionListViewModel
    {
        public SingleEntitySelectionListViewModel(LightweightEntity entity,
                                            bool loadAdditionalInformations = false,
                                            Action onChange = null)
            : base(new List<LightweightEntity>() { entity }, false, _ => true, _ => true, loadAdditionalInformations, onChange)
        { }
    }
}
