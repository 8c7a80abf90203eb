using System;
using System.Collections.Generic;

namespace SolneDor.Controls.ViewModels
{
    /// <summary>
    /// What the daily licence check dialog shows: the title, the message about the licences that expire or can be
    /// activated, and the installations whose licence can be activated.
    /// </summary>
    public class LicenseCheckTimerViewModel : LicenseChangeNotificationViewModel
    {
        private List<Guid> _availableLicenseActivations = new List<Guid>();

        public List<Guid> AvailableLicenseActivations
        {
            get { return _availableLicenseActivations; }
            set { Set(ref _availableLicenseActivations, value); }
        }
    }
}
