/*
 * Bindable set of analytics display switches and the MaxEventsInLpr count. Each setter goes
 * through MvvmLight's ObservableObject.Set, which stores the value and raises PropertyChanged
 * under the calling property's name only when the value changes.
 */
using GalaSoft.MvvmLight;

namespace SolneDor.Controls.ViewModels
{
    public class ClientConfigAnalyticsViewModel : ObservableObject
    {
        private bool _showObjectsProperty;
        public bool ShowObjects
        {
            get => _showObjectsProperty;
            set
            {
                // No property name is passed, so the caller member name is used, and renaming the
                // property also renames the notification.
                Set(ref _showObjectsProperty, value);
            }
        }

        private bool _showClassificationProperty;
        public bool ShowClassification
        {
            get => _showClassificationProperty;
            set
            {
                Set(ref _showClassificationProperty, value);
            }
        }

        private bool _showObjectPathProperty;
        public bool ShowObjectPath
        {
            get => _showObjectPathProperty;
            set
            {
                Set(ref _showObjectPathProperty, value);
            }
        }

        private bool _showRulesProperty;
        public bool ShowRules
        {
            get => _showRulesProperty;
            set
            {
                Set(ref _showRulesProperty, value);
            }
        }

        private bool _showDataInAllTilesProperty;
        public bool ShowDataInAllTiles
        {
            get => _showDataInAllTilesProperty;
            set
            {
                Set(ref _showDataInAllTilesProperty, value);
            }
        }

        private int _maxEventsInLpr;
        public int MaxEventsInLpr
        {
            get => _maxEventsInLpr;
            set
            {
                // Any int is accepted; no range check is done here.
                Set(ref _maxEventsInLpr, value);
            }
        }
    }
}
