using System;
using GalaSoft.MvvmLight;

namespace SolneDor.ConfigurationUI.ViewModels.Analytics
{
    /// <summary>
    /// Row data for a rule the analytics channel no longer offers, shown on the unavailable rules page and deleted by
    /// ThirdPartyId.
    /// </summary>
    public class UnavailableRuleViewModel : ObservableObject
    {
        public string ThirdPartyId { get; set; }

        public string Name { get; set; }

        public DateTime UnavailableSince { get; set; }
    }
}
