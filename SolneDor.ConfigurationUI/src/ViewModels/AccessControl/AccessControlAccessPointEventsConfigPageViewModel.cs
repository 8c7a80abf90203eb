/*
 * Lets the user choose which access point events are registered. Six Register flags mirror whether
 * the access point's EventIDs hold each of six event types. Six Is...Available flags record which
 * of those types appear among the access point's children. UpdateViewModel loads both sets of
 * flags from the entity after the base update, with IgnoreModified raised. UpdateEntity writes the
 * Register flags back by adding or removing each type in EventIDs.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI.ViewModels.AccessControl
{
    public class AccessControlAccessPointEventsConfigPageViewModel : ConfigPageViewModelNew
    {
        /// <summary>
        /// Register flags are true while the matching event type is in the access point's EventIDs;
        /// UpdateEntity turns them back into EventIDs entries.
        /// </summary>
        private bool _registerStateChanged;
        private bool _registerAccessGranted;
        private bool _registerAccessTaken;
        private bool _registerAccessNotTaken;
        private bool _registerAccessDenied;
        private bool _registerDoorSabotaged;

        /// <summary>
        /// Availability flags are set in UpdateViewModel when a child of the access point has the
        /// matching type; UpdateEntity does not read them.
        /// </summary>
        private bool _isStateChangedAvailable;
        private bool _isAccessGrantedAvailable;
        private bool _isAccessTakenAvailable;
        private bool _isAccessNotTakenAvailable;
        private bool _isAccessDeniedAvailable;
        private bool _isDoorSabotagedAvailable;


        /// <summary>
        /// Null when the layer entity is not a GenericAccessPoint, and both update methods
        /// dereference it without a check, so this page needs an access point layer.
        /// </summary>
        private GenericAccessPoint AccessPoint
        {
            get { return LayerHeavyweightEntity as GenericAccessPoint; }
        }

        /// <summary>
        /// Every flag property follows the same pattern: the field changes and a notification for
        /// the property name goes out only when the new value differs, so setting a flag to its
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
        /// The setters are public, but within this class the availability flags are only ever set
        /// to true.
        /// </summary>
        public bool IsStateChangedAvailable
        {
            get { return _isStateChangedAvailable; }
            set
            {
                if (value != _isStateChangedAvailable)
                {
                    _isStateChangedAvailable = value;
                    OnPropertyChanged(false, "IsStateChangedAvailable");
                }
            }
        }


        public bool IsAccessGrantedAvailable
        {
            get { return _isAccessGrantedAvailable; }
            set
            {
                if (value != _isAccessGrantedAvailable)
                {
                    _isAccessGrantedAvailable = value;
                    OnPropertyChanged(false, "IsAccessGrantedAvailable");
                }
            }
        }

        public bool IsAccessTakenAvailable
        {
            get { return _isAccessTakenAvailable; }
            set
            {
                if (value != _isAccessTakenAvailable)
                {
                    _isAccessTakenAvailable = value;
                    OnPropertyChanged(false, "IsAccessTakenAvailable");
                }
            }
        }

        public bool IsAccessNotTakenAvailable
        {
            get { return _isAccessNotTakenAvailable; }
            set
            {
                if (value != _isAccessNotTakenAvailable)
                {
                    _isAccessNotTakenAvailable = value;
                    OnPropertyChanged(false, "IsAccessNotTakenAvailable");
                }
            }
        }

        public bool IsAccessDeniedAvailable
        {
            get { return _isAccessDeniedAvailable; }
            set
            {
                if (value != _isAccessDeniedAvailable)
                {
                    _isAccessDeniedAvailable = value;
                    OnPropertyChanged(false, "IsAccessDeniedAvailable");
                }
            }
        }

        public bool IsDoorSabotagedAvailable
        {
            get { return _isDoorSabotagedAvailable; }
            set
            {
                if (value != _isDoorSabotagedAvailable)
                {
                    _isDoorSabotagedAvailable = value;
                    OnPropertyChanged(false, "IsDoorSabotagedAvailable");
                }
            }
        }


        /// <summary>
        /// The caption is assigned between raising and lowering IgnoreModified, the same bracket
        /// UpdateViewModel puts around its own loading writes.
        /// </summary>
        public AccessControlAccessPointEventsConfigPageViewModel()
        {
            IgnoreModified = true;

            PageCaption = Resource1.AccessControl_ConfigPage_Events;

            IgnoreModified = false;
        }

        /// <summary>
        /// Loads the flags from the access point; the base update runs first with the caller's
        /// ignoreModified, before this method raises IgnoreModified for its own writes.
        /// </summary>
        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            base.UpdateViewModel(entityAgent, ignoreModified);

            IgnoreModified = true;

            // Each child whose Type equals one of the six event types raises the matching
            // availability flag; children of any other type are skipped, and flags are only raised
            // here.
            foreach (var item in AccessPoint.Children)
            {
                if (item.Type == (EntityType) 9892)
                {
                    IsStateChangedAvailable = true;
                }
                else if (item.Type == (EntityType) 9896)
                {
                    IsAccessDeniedAvailable = true;
                }
                else if (item.Type == (EntityType) 9893)
                {
                    IsAccessGrantedAvailable = true;
                }
                else if (item.Type == (EntityType) 9895)
                {
                    IsAccessNotTakenAvailable = true;
                }
                else if (item.Type == (EntityType) 9894)
                {
                    IsAccessTakenAvailable = true;
                }
                else if (item.Type == (EntityType) 9897)
                {
                    IsDoorSabotagedAvailable = true;
                }
            }

            // All Register flags are cleared first, so a flag ends true only if the current
            // EventIDs contain its type; a flag that is true before and after sends two
            // notifications, one for false and one for true.
            RegisterStateChanged = false;
            RegisterAccessGranted = false;
            RegisterAccessTaken = false;
            RegisterAccessNotTaken = false;
            RegisterAccessDenied = false;
            RegisterDoorSabotaged = false;

            // Example: EventIDs holding only the type paired with RegisterAccessDenied leave that
            // flag true and the other five false.
            if (AccessPoint.EventIDs.Contains((EntityType) 9892))
            {
                RegisterStateChanged = true;
            }
            if (AccessPoint.EventIDs.Contains((EntityType) 9893))
            {
                RegisterAccessGranted = true;
            }
            if (AccessPoint.EventIDs.Contains((EntityType) 9894))
            {
                RegisterAccessTaken = true;
            }
            if (AccessPoint.EventIDs.Contains((EntityType) 9895))
            {
                RegisterAccessNotTaken = true;
            }
            if (AccessPoint.EventIDs.Contains((EntityType) 9896))
            {
                RegisterAccessDenied = true;
            }
            if (AccessPoint.EventIDs.Contains((EntityType) 9897))
            {
                RegisterDoorSabotaged = true;
            }
            
            // Lowered again only once all twelve flags hold the entity's values.
            IgnoreModified = false;

        }

        /// <summary>
        /// Writes the six Register flags into EventIDs: a set flag adds its type and a cleared flag
        /// removes it. Each flag uses the same type as in UpdateViewModel, so loading and then
        /// saving with no changes leaves the same types present.
        /// </summary>
        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            if (RegisterStateChanged)
            {
                AccessPoint.EventIDs.Add((EntityType) 9892);
            }
            else
            {
                AccessPoint.EventIDs.Remove((EntityType) 9892);
            }

            if (RegisterAccessGranted)
            {
                AccessPoint.EventIDs.Add((EntityType) 9893);
            }
            else
            {
                AccessPoint.EventIDs.Remove((EntityType) 9893);
            }

            if (RegisterAccessTaken)
            {
                AccessPoint.EventIDs.Add((EntityType) 9894);
            }
            else
            {
                AccessPoint.EventIDs.Remove((EntityType) 9894);
            }

            if (RegisterAccessNotTaken)
            {
                AccessPoint.EventIDs.Add((EntityType) 9895);
            }
            else
            {
                AccessPoint.EventIDs.Remove((EntityType) 9895);
            }

            if (RegisterAccessDenied)
            {
                AccessPoint.EventIDs.Add((EntityType) 9896);
            }
            else
            {
                AccessPoint.EventIDs.Remove((EntityType) 9896);
            }

            if (RegisterDoorSabotaged)
            {
                AccessPoint.EventIDs.Add((EntityType)9897);
            }
            else
            {
                AccessPoint.EventIDs.Remove((EntityType)9897);
            }
        }
    }
}
