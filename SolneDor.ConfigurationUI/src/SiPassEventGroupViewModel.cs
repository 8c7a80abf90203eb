/*
 * Presents a SiPass event group as a name, an ID and a checklist with one entry per eObjState
 * value. It converts between that checklist and the group model's list of long event-type codes.
 * One class builds the checklist, loads it from a model and forwards each entry's property changes
 * as a change of EventTypes. The other class builds a model from whichever entries are checked.
 */
namespace SolneDor.ConfigurationUI
{
    using System.Collections.Generic;
    using COMClientAPILib;
    using SolneDor.Base;
    using SolneDor.BusinessLogic;
    using SolneDor.BusinessLogic.HeavyweightEntities;
    using System;
    using SolneDor.ImageResources;
    using SolneDor.Controls.ViewModels.Configuration;
    using Controls;
    
    public class SiPassSingleEventGroupViewModel : SiPassVirtualEventGroupViewModel
    {
        
        /// <summary>
        /// Only checked entries are kept, each stored as the long value of its enum, in checklist
        /// order.
        /// </summary>
        public override SiPassEventGroup CreateModel()
        {
            SiPassEventGroup model = new SiPassEventGroup();
            model.Name = this.Name;
            model.ID = this.ID;
            model.EventTypes = new List<long>();

            foreach (CheckableEntryViewModel<eObjState> eventType in this.EventTypes.Elements)
            {
                if (eventType.IsChecked)
                    model.EventTypes.Add((long)eventType.Value);
            }

            return model;
        }
    }

    public class SiPassEventGroupViewModel : SiPassVirtualEventGroupViewModel
    {
        internal SiPassEventGroupViewModel()
        {
            this.EventTypes = new GenericListViewModel<CheckableEntryViewModel<eObjState>>();
            // Every entry starts unchecked; Init sets the real state afterwards.
            foreach (eObjState eventType in Enum.GetValues(typeof(eObjState)))
            {
                CheckableEntryViewModel<eObjState> item = new CheckableEntryViewModel<eObjState>() { IsChecked = false, Value = eventType };
                item.PropertyChanged += OnIsCheckedChanged;
                EventTypes.Elements.Add(item);
            }
        }

        public override void Init(SiPassEventGroup model)
        {
            this.Name = model.Name;
            this.ID = model.ID;
            // A code in the model with no matching entry is ignored, and entries whose code is
            // absent become unchecked, so Init fully replaces any earlier state.
            foreach (CheckableEntryViewModel<eObjState> eventType in this.EventTypes.Elements)
            {
                eventType.IsChecked = model.EventTypes.Contains((long)eventType.Value);
            }
        }

        /// <summary>
        /// This fires for any property change of an entry, not only IsChecked.
        /// </summary>
        public void OnIsCheckedChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            this.RaisePropertyChanged("EventTypes");
        }
    }
}
