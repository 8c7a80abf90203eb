/*
 * Lets the user choose which events an access control device registers by default, with six
 * Register flags mirroring whether the device's EventIDs hold each of six event types.
 * UpdateViewModel clears and reloads the flags from the entity after the base update, with
 * IgnoreModified raised. UpdateEntity writes them back by adding or removing each type in
 * EventIDs. Unlike the access point events page, this page keeps no availability flags.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI.ViewModels.AccessControl
{
    public class AccessControlDeviceEventsConfigPageViewModel : ConfigPageViewModelNew
    {
        /// <summary>
        /// True while the matching event type is in the device's EventIDs; UpdateEntity turns these
        /// back into EventIDs entries.
        /// </summary>
        private bool _registerStateChanged;
        private bool _registerAccessGranted;
        private bool _registerAccessTaken;
        private bool _registerAccessNotTaken;
        private bool _registerAccessDenied;
        private bool _registerDoorSabotaged;


        /// <summary>
        /// Null when the layer entity is not a GenericAccessControl; both update methods
        /// dereference it without a check.
        /// </summary>
        private GenericAccessControl Device
        {
            get { return LayerHeavyweightEntity as GenericAccessControl; }
        }

        /// <summary>
        /// Setters change the field and notify only when the value differs, so reassigning a flag's
        /// current value is silent.
        /// </summary>
        public bool RegisterStateChanged
        {
            get { return _registerStateChanged; }
            set
            {
                if (value != _registerStateChanged)
                {
                    _registerStateChanged = value;
                    OnPropertyChanged(false, "RegisterStateChanged");
                }
            }
        }

        public bool RegisterAccessGranted
        {
            get { return _registerAccessGranted; }
            set
            {
                if (value != _registerAccessGranted)
                {
                    _registerAccessGranted = value;
                    OnPropertyChanged(false, "RegisterAccessGranted");
                }
            }
        }

        public bool RegisterAccessTaken
        {
            get { return _registerAccessTaken; }
            set
            {
                if (value != _registerAccessTaken)
                {
                    _registerAccessTaken = value;
                    OnPropertyChanged(false, "RegisterAccessTaken");
                }
            }
        }

        public bool RegisterAccessNotTaken
        {
            get { return _registerAccessNotTaken; }
            set
            {
                if (value != _registerAccessNotTaken)
                {
                    _registerAccessNotTaken = value;
                    OnPropertyChanged(false, "RegisterAccessNotTaken");
                }
            }
        }

        public bool RegisterAccessDenied
        {
            get { return _registerAccessDenied; }
            set
            {
                if (value != _registerAccessDenied)
                {
                    _registerAccessDenied = value;
                    OnPropertyChanged(false, "RegisterAccessDenied");
                }
            }
        }

        public bool RegisterDoorSabotaged
        {
            get { return _registerDoorSabotaged; }
            set
            {
                if (value != _registerDoorSabotaged)
                {
                    _registerDoorSabotaged = value;
                    OnPropertyChanged(false, "RegisterDoorSabotaged");
                }
            }
        }        

        /// <summary>
        /// The caption is set between raising and lowering IgnoreModified, as UpdateViewModel does
        /// around its loading writes.
        /// </summary>
        public AccessControlDeviceEventsConfigPageViewModel()
        {
            IgnoreModified = true;

            PageCaption = Resource1.AccessControl_ConfigPage_DefaultEvents;

            IgnoreModified = false;
        }

        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            base.UpdateViewModel(entityAgent, ignoreModified);

            // Raised after the base update, which receives the caller's ignoreModified, and
            // lowered once all six flags are loaded.
            IgnoreModified = true;
            
            // Clearing first means a flag ends true only when the current EventIDs contain its
            // type; a flag that is true before and after sends two notifications.
            RegisterStateChanged = false;
            RegisterAccessGranted = false;
            RegisterAccessTaken = false;
            RegisterAccessNotTaken = false;
            RegisterAccessDenied = false;
            RegisterDoorSabotaged = false;

            // Example: EventIDs holding just the types paired with RegisterAccessGranted and
            // RegisterDoorSabotaged leave those two flags true and the other four false.
            if (Device.EventIDs.Contains((EntityType) 9892))
            {
                RegisterStateChanged = true;
            }
            if (Device.EventIDs.Contains((EntityType) 9893))
            {
                RegisterAccessGranted = true;
            }
            if (Device.EventIDs.Contains((EntityType) 9894))
            {
                RegisterAccessTaken = true;
            }
            if (Device.EventIDs.Contains((EntityType) 9895))
            {
                RegisterAccessNotTaken = true;
            }
            if (Device.EventIDs.Contains((EntityType) 9896))
            {
                RegisterAccessDenied = true;
            }
            if (Device.EventIDs.Contains((EntityType) 9897))
            {
                RegisterDoorSabotaged = true;
            }
            
            IgnoreModified = false;

        }

        /// <summary>
        /// A set flag adds its type to EventIDs and a cleared one removes it. Each flag uses the
        /// same type as in UpdateViewModel, so loading and then saving with no changes leaves the
        /// same types present.
        /// </summary>
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            if (RegisterStateChanged)
            {
                Device.EventIDs.Add((EntityType) 9892);
            }
            else
            {
                Device.EventIDs.Remove((EntityType) 9892);
            }

            if (RegisterAccessGranted)
            {
                Device.EventIDs.Add((EntityType) 9893);
            }
            else
            {
                Device.EventIDs.Remove((EntityType) 9893);
            }

            if (RegisterAccessTaken)
            {
                Device.EventIDs.Add((EntityType) 9894);
            }
            else
            {
                Device.EventIDs.Remove((EntityType) 9894);
            }

            if (RegisterAccessNotTaken)
            {
                Device.EventIDs.Add((EntityType) 9895);
            }
            else
            {
                Device.EventIDs.Remove((EntityType) 9895);
            }

            if (RegisterAccessDenied)
            {
                Device.EventIDs.Add((EntityType) 9896);
            }
            else
            {
                Device.EventIDs.Remove((EntityType) 9896);
            }

            if (RegisterDoorSabotaged)
            {
                Device.EventIDs.Add((EntityType)9897);
            }
            else
            {
                Device.EventIDs.Remove((EntityType)9897);
            }
        }
    }
}
