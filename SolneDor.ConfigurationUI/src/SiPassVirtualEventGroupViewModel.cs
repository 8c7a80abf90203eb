/*
 * Holds an editable event group for the UI, with an ID, a name that raises change notification and
 * a list of checkable event types. CreateModel turns this state back into a SiPassEventGroup. Init
 * and CreateModel are virtual, so derived classes can change how the model is loaded and built.
 */
using System.ComponentModel;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// ViewModel class for handling event groups
    /// </summary>
    public class SiPassVirtualEventGroupViewModel : INotifyPropertyChanged
    {
        #region Interface

        /// <summary>
        /// Identifier of event group
        /// </summary>
        public long ID;

        /// <summary>
        /// Name property
        /// </summary>
        public string Name
        {
            get
            {
                return _nameProperty;
            }
            set
            {
                _nameProperty = value;
                // Notifies bound views after every assignment, even when the new value equals the
                // old one.
                RaisePropertyChanged("Name");
            }
        }

        /// <summary>
        /// Collection of event types
        /// </summary>
        public GenericListViewModel<CheckableEntryViewModel<COMClientAPILib.eObjState>> EventTypes { get; set; }


        #endregion
        #region Construction

        /// <summary>
        /// Default constructor
        /// </summary>
        public SiPassVirtualEventGroupViewModel()
        {
        }

        #endregion


        #region Virtual interface

        /// <summary>
        /// Initialization with model
        /// </summary>
        public virtual void Init(SiPassEventGroup model)
        {

        }

        /// <summary>
        /// Put data back into model
        /// </summary>
        public virtual SiPassEventGroup CreateModel()
        {
            var eventGroup = new SiPassEventGroup();
            eventGroup.Name = Name;
            eventGroup.ID = ID;
            // A new list is made on each call, so the returned model does not share its event type
            // list with an earlier result.
            eventGroup.EventTypes = new System.Collections.Generic.List<long>();
            
            // EventTypes must be set before this is called, since its Elements are read without a
            // null check.
            foreach (CheckableEntryViewModel<COMClientAPILib.eObjState> eventType in EventTypes.Elements)
            {
                // Only entries whose IsChecked equals true are kept, and every other entry is left
                // out of the model.
                if (eventType.IsChecked == true)
                {
                    // Each checked entry's eObjState value is stored as its numeric long value.
                    eventGroup.EventTypes.Add((long) eventType.Value);
                }
            }

            return eventGroup;
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Helper method to raise PropertyChanged-event
        /// </summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            // Skips raising the event when no handler is subscribed.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        /// <summary>
        /// Starts as an empty string, so Name is non-null until something assigns null.
        /// </summary>
        private string _nameProperty = string.Empty;
    }
}
