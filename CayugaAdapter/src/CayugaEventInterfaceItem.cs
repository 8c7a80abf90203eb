/*
 * Exposes a device entity and its enabled logical children to Ocularis as a tree of event
 * interface items. Load must run first: it recursively builds child items for cameras and hardware
 * inputs, wraps action entities, and collects input-state entities, taking an enabled one as
 * current. StartListeningState subscribes to property changes on the states and on the device. A
 * state becoming enabled raises OnEventInterfaceItemStateChanged with that state's name.
 * InheritedStatus changes go through UpdateConnectionState, which drops the states when the device
 * goes offline and reloads them from the entity agent when it comes back online.
 */
using System;
using Ocularis;
using System.Collections.Generic;
using SolneDor.BusinessLogic;
using System.ComponentModel;
using SolneDor.Base;
using System.Runtime.InteropServices;
using DortaVo;

using ILogger = DortaVo.Logging.ILogger;

using ErrorCode = SolneDor.Base.ErrorCode;
namespace CayugaAdapter
{
    [ComVisibleAttribute(true)]
    public class CayugaEventInterfaceItem : IEventInterfaceItem, IDevice, IDisposable
    {
        /// <summary>
        /// Status value that marks a state entity as the active one. It is compared with Equals
        /// against each entity's Status.
        /// </summary>
        const int EnabledState = 1;

        private LightweightEntity _device;
        private string _id;
        private List<CayugaEventInterfaceAction> _actions;
        private List<LightweightEntity> _states;
        private LightweightEntity _currentState = null;
        bool _isListening = false;
        /// <summary>
        /// Stays null until StartListeningState or UpdateConnectionState sets it, so
        /// GetCurrentStatus reports Offline only after the device is known to be offline.
        /// </summary>
        bool? _isOnline = null;
        private CayugaAdapter _parentAdapter;
        private ILogger _log;
        private CayugaEventInterfaceItem _parentDevice;
        private List<CayugaEventInterfaceItem> _childDevices;

        public event EventInterfaceItemStateChange OnEventInterfaceItemStateChanged;

        #region IeventInterfaceItem methods

        /// <summary>
        /// Returns the display name.
        /// </summary>
        /// <returns></returns>
        public string GetDisplayName() { return this._device.Name; }

        /// <summary>
        /// Returns the Unique ID.
        /// </summary>
        /// <returns></returns>
        public string GetID() { return this._id; ; }

        /// <summary>
        /// Triggers the given event-action.
        /// </summary>
        /// <param name="action"></param>
        /// <returns>True if successful</returns>
        public bool TriggerAction(IEventInterfaceAction action)
        {
            // Actions of any other IEventInterfaceAction type are not passed to the agent, and the
            // method returns false.
            var ocularisAction = action as CayugaEventInterfaceAction;
            if (ocularisAction != null)
            {
                // Sends the action entity's ID and the adapter's current token to the entity
                // agent. Only an error code of Success counts as triggered.
                SolneDor.Base.Error err = _parentAdapter.Install.EntityAgent.TriggerAction(ocularisAction.GetCayugaID(), _parentAdapter.Install.TokenAgent.Token);
                return err.Code == ErrorCode.Success;
            }
            return false;
        }

        /// <summary>
        /// Returns all descendants, but not this item. Each child's own descendants come before the
        /// direct children. For example, with child A that has child B, the result is [B, A]. The
        /// null check covers an item on which Load never ran.
        /// </summary>
        internal List<CayugaEventInterfaceItem> GetAllChildDevices()
        {
            if (this._childDevices == null)
                return new List<CayugaEventInterfaceItem>();
            List<CayugaEventInterfaceItem> retval = new List<CayugaEventInterfaceItem>();
            foreach (var childDevice in this._childDevices)
            {
                retval.AddRange(childDevice.GetAllChildDevices());
            }
            retval.AddRange(this._childDevices);
            return retval;
        }


        /// <summary>
        /// Returns the number of actions defined.
        /// </summary>
        /// <returns></returns>
        public int GetEventInterfaceActionsTotalCount()
        {
            return _actions.Count;
        }

        /// <summary>
        /// Returns a specific action (based on id).
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public IEventInterfaceAction GetAction(int id)
        {
            // The id is a position in _actions, not an action's string ID. Any id equal to or
            // above the count yields null.
            if (id < _actions.Count)
                return _actions[id];
            return null;
        }

        public IEnumerable<IEventInterfaceItem> GetChildEventInterfaceItems()
        {
            // Returns the list that Load built, not a copy.
            return _childDevices;
        }

        public IEventInterfaceItem GetParentEventInterfaceItem()
        {
            // Null for an item loaded without a parent.
            return _parentDevice;
        }

        public string StartListeningState()
        {
            // Once listening has started, later calls only return the current status.
            if (!_isListening)
            {
                // An InheritedStatus of 0 counts as online; any other value counts as offline.
                _isOnline = _device.InheritedStatus == 0;

                if (_isOnline.Value)
                {
                    // Re-scans the states for the enabled one. If several states are enabled, the
                    // last one in the list becomes current.
                    foreach (var state in _states)
                    {
                        if (state.Status.Equals(EnabledState))
                            _currentState = state;
                        state.PropertyChanged += State_PropertyChanged;
                    }
                    _isListening = true;
                    _log.Debug("EventInterfaceItem is being listened. (Item = " + GetDisplayName() + ")");
                }
                else
                    _log.Debug("EventInterfaceItem is offline so postponing to listen. (Item = " + GetDisplayName() + ")");
                // Attached whether or not the device is online, so a later InheritedStatus change
                // can start listening through UpdateConnectionState.
                _device.PropertyChanged += _device_PropertyChanged;
            }
            return GetCurrentStatus();
        }

        private void _device_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var device = sender as SolneDor.BusinessLogic.LightweightEntity;
            if(device != null)
            {
                // Only InheritedStatus changes are handled, and the value is read from _device
                // rather than from the sender.
                if (e.PropertyName.Equals("InheritedStatus"))
                {
                    UpdateConnectionState(_device.InheritedStatus == 0);
                }
            }
        }

        public string GetCurrentStatus()
        {
            // Offline takes precedence over the current state. With no known offline status and no
            // enabled state, the result is Unknown.
            if (_isOnline.HasValue && !_isOnline.Value)
                return "Offline";
            if (_currentState != null)
            {
                return _currentState.Name;
            }
            return "Unknown";
        }

        public IEnumerable<IEventInterfaceAction> GetEventInterfaceActions()
        {
            return _actions;
        }
        #endregion

        #region Load methods
        internal void Load(LightweightEntity device, CayugaAdapter cayugaAdapter, ILogger log, CayugaEventInterfaceItem parent)
        {
            _device = device;
            _parentDevice = parent;
            _parentAdapter = cayugaAdapter;
            // The adapter derives this ID from the entity ID. Actions get their IDs the same way
            // through CreateSEIActionID.
            _id = _parentAdapter.CreateSEIItemID(device.ID);
            _childDevices = new List<CayugaEventInterfaceItem>();
            _actions = new List<CayugaEventInterfaceAction>();
            _states = new List<LightweightEntity>();
            _log = log;
            _isListening = false;

            // Disabled children are skipped, so neither they nor their subtrees become items,
            // actions or states.
            foreach (var item in device.GetLogicalChildren())
            {
                if (!item.Enabled)
                    continue;

                switch (item.Type)
                {
                    // Add all Child objects to the list of childs
                    case EntityType.Camera:
                    case EntityType.HardwareInput:
                        var tempChildDevice = new CayugaEventInterfaceItem();
                        // The recursive Load builds the whole subtree, with this item as the
                        // parent of each child.
                        tempChildDevice.Load(item, _parentAdapter, log, this);
                        _childDevices.Add(tempChildDevice);
                        break;

                    // Add actions (Actions are only possinble from devices and definately not cameras)
                    case EntityType.Action:
                        var tempAction = new CayugaEventInterfaceAction();
                        tempAction.Load(_parentAdapter.CreateSEIActionID(item.ID), item);
                        _actions.Add(tempAction);
                        break;

                    // The Cayuga ENtityAgent is providing means to subscribe to state changes of a device. 
                    // This translate into calling events each time a state in a logical collection is switched
                    case EntityType.DeviceInputState:
                        _states.Add(item);
                        // When more than one state is enabled, the last enabled state in child
                        // order becomes current.
                        if (item.Status.Equals(EnabledState))
                            _currentState = item;
                        break;
                    default:
                        break;
                }
            }
            // The log may be null, so this null check guards the debug message.
            if (_log != null)
                _log.Debug(string.Format("EventInterfaceItem is loaded. (Item = {0}; # of states = {1})", GetDisplayName(), _states.Count));
        }

        #endregion

        internal void UpdateConnectionState(bool newState)
        {
            // Returns early when the status is unchanged, so repeated notifications with the same
            // value raise no event.
            if (_isOnline.HasValue && _isOnline.Value.Equals(newState))
                return;

            _isOnline = newState;
            if (!_isOnline.Value)
            {
                // Going offline unsubscribes and clears the states so that they are rebuilt on
                // reconnect. _currentState is kept, but GetCurrentStatus reports Offline.
                _isListening = false;
                foreach (var state in _states)
                {
                    state.PropertyChanged -= State_PropertyChanged;
                }
                _states.Clear();
            }
            else
            {
                // Reloads the device from the entity agent to get fresh state children. Only
                // DeviceInputState children are added again; the child items and actions from Load
                // are kept.
                _device = _parentAdapter.Install.EntityAgent.GetLightweightEntity(_device.ID);
                foreach (LightweightEntity item in _device.GetLogicalChildren())
                {
                    switch (item.Type)
                    {
                        case EntityType.DeviceInputState:
                            _states.Add(item);
                            break;
                        default:
                            break;
                    }
                }
                // Because _isListening is false at this point, StartListeningState re-reads
                // InheritedStatus, subscribes to the new states and the reloaded device, and
                // selects the enabled state.
                StartListeningState();
            }

            // Raised on both transitions, with "Offline" or with the current state's name.
            if (OnEventInterfaceItemStateChanged != null)
                OnEventInterfaceItemStateChanged(this, GetCurrentStatus());
        }

        #region EntityAgent
        // This event should occur each time the value of a state changes
        void State_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var item = sender as LightweightEntity;
            if (item != null)
            {
                if (item.Type == EntityType.DeviceInputState)
                {
                    // A change on the already current state is ignored, and only a different state
                    // becoming enabled updates _currentState.
                    if ((this._currentState == null || !this._currentState.Equals(item)) && item.Status.Equals(EnabledState))
                    {
                        this._currentState = item;
                        // Only a state becoming enabled is reported; a state turning off
                        // raises no event.
                        if (this._currentState.Status.Equals(EnabledState))
                        {
                            if (OnEventInterfaceItemStateChanged != null)
                            {
                                if (_log != null)
                                    _log.Debug("EventInterfaceItem StateChanged (Item = " + GetDisplayName() + "; NewState = " + GetCurrentStatus() + ")");
                                // Passes the state's name directly; while the device is online
                                // this matches what GetCurrentStatus returns.
                                OnEventInterfaceItemStateChanged(this, this._currentState.Name);
                            }
                        }
                    }
                }
            }
        }

        #endregion

        public void Dispose()
        {
            // Detaches the handlers from the current states and from the device. The child items
            // in _childDevices are not disposed here.
            foreach (var state in _states)
            {
                state.PropertyChanged -= State_PropertyChanged;
            }
            _device.PropertyChanged -= _device_PropertyChanged;
            _isListening = false;
        }
    }
}
