/*
 * Data record for one unavailable item on the unavailable items page; its EntityId is the value
 * the delete commands pass on. All its members are plain auto-properties, so changing them raises
 * no change notification even though the class derives from ObservableObject.
 */
using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight;

namespace SolneDor.ConfigurationUI.ViewModels.EventInterface
{
    public class UnavailableItemViewModel : ObservableObject
    {
        public long EntityId { get; set; }

        public string Name { get; set; }

        public string Parent { get; set; }

        public DateTime UnavailableSince { get; set; }

        public string SubItemsDisplayText { get; set; }
        
        public int SubItemCount { get; set; }
        
        public IEnumerable<int> SubItemTypes { get; set; }
    }
}
