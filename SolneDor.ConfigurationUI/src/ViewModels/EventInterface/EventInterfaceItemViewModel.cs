/*
 * Extends the base item with the EventInterfaceItem it shows and keeps ErrorMessage in step with
 * the status of the matching lightweight entity. The constructor subscribes to that entity's
 * PropertyChanged and computes the message once, and Dispose unsubscribes after the base has
 * detached from the parent.
 */
using System.ComponentModel;

using SolneDor.Base;

using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.ConfigurationUI.ViewModels.EventInterface
{
    /// <summary>
    /// This is the view model for an EventInterfaceItem.
    /// </summary>
    public class EventInterfaceItemViewModel : EventInterfaceItemBaseViewModel
    {
        private readonly LightweightEntity _lightweightEntity;

        #region PROPERTIES

        public EventInterfaceItem Item { get; }

        #endregion PROPERTIES

        #region CONSTRUCTORS

        public EventInterfaceItemViewModel(EventInterfaceItem item, EventInterfaceItemBaseViewModel parentViewModel, LightweightEntity lightweightEntity) : base(parentViewModel)
        {
            Item = item;
            _lightweightEntity = lightweightEntity;
            // lightweightEntity must be non-null, because it is subscribed to here.
            _lightweightEntity.PropertyChanged += OnPropertyChanged;
            UpdateErrorMessage();
        }

        #endregion CONSTRUCTORS

        #region METHODS
        
        private void UpdateErrorMessage()
        {
            // An error shows only when the inherited status is an error and the entity is enabled
            // through its ancestors; a disabled entity in error shows an empty message.
            if (_lightweightEntity.InheritedStatus.IsStatusError() && _lightweightEntity.InheritedEnabled)
            {
                var error = new Error(_lightweightEntity.InheritedStatus);
                ErrorMessage = error.ToString();
            }
            else
            {
                ErrorMessage = string.Empty;
            }
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the two properties that UpdateErrorMessage reads trigger a refresh.
            if (e.PropertyName.Equals("InheritedStatus") || e.PropertyName.Equals("InheritedEnabled"))
            {
                UpdateErrorMessage();
            }
        }

        #endregion METHODS
        
        public override void Dispose()
        {
            base.Dispose();
            _lightweightEntity.PropertyChanged -= OnPropertyChanged;
        }

        public override string ToString()
        {
            return $"{base.ToString()}, Item {Item}";
        }
    }
}
