using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SolneDor.EventInterface;
using SolneDor.LenelOnGuard.Connector;
using SolneDor.LenelOnGuard.Connector.EventProperties;
using SolneDor.LenelOnGuard.Connector.Response;
using SolneDor.LenelOnGuard.Parameters;
using SolneDor.SEIFramework.Configuration;
using SolneDor.SEIFramework.Logging;
using SolneDor.SEIFramework.SEIPlugin.Items;

namespace SolneDor.LenelOnGuard.SEIPlugin
{
    /// <summary>
    /// The OnGuard system as a SEI device. Init logs in to the OpenAccess web service, lists the
    /// instances of every active item type as items (a panel's hardware as its children) and
    /// subscribes to the event bridge, whose events become item events and state changes. The
    /// connection status is the state of the predefined OnGuard system item.
    /// An item's third party id is "{panel}_{device}_{io}", as an event names its source
    /// (controller_id, device_id, subdevice_id).
    /// </summary>
    public class OnGuardSeiDevice : SeiDevice
    {
        private readonly IConfigurationManager _configManager;
        private readonly PredefinedItemsConfigurationManager _predefinedItemsConfigurationManager;
        private readonly OnGuardSystemSeiDevice _systemItem;
        private readonly OnGuardItems _items;
        private readonly List<SeiItem> _rootItems = new List<SeiItem>();
        private int _systemStateId = SeiConfigurationManager.UNKNOWN_STATE_TYPE_ID;
        private OpenAccessClient _client;
        private WebEventSubscriber _subscriber;

        /// <summary>
        /// States reach the device over the event bridge only, so there is nothing to poll.
        /// </summary>
        private class OnGuardItems : ItemManager<OnGuardSeiItem>
        {
            public OnGuardItems(IConfigurationManager configManager, Action<StateChangedEventArgs> stateChangedCallback)
                : base(configManager, stateChangedCallback) { }

            protected override void RefreshItemStates(bool raiseEvent) { }
        }

        public OnGuardSeiDevice(IConfigurationManager configManager, PredefinedItemsConfigurationManager predefinedItemsConfigurationManager)
        {
            _configManager = configManager;
            _predefinedItemsConfigurationManager = predefinedItemsConfigurationManager;
            _systemItem = predefinedItemsConfigurationManager.GetOnGuardSystemSeiItem();
            _items = new OnGuardItems(configManager, RaiseStateChanged);
            _rootItems.Add(_systemItem);
        }

        public override void Init(IEnumerable<SeiParameter> requiredParameters, IEnumerable<SeiParameter> optionalParameters)
        {
            base.Init(requiredParameters, optionalParameters);
            var parameters = new OnGuardParameterManager(requiredParameters.ToList(), optionalParameters?.ToList() ?? new List<SeiParameter>());
            Logger.SetLogLevel(parameters.LogLevel);

            _client = new OpenAccessClient(parameters.Host, parameters.Port, parameters.ApplicationId, parameters.Username,
                parameters.Password, parameters.Directory, parameters.SessionTimeoutSecs, OnConnectionStatusUpdated);
            _client.VerifyConnection();
            _client.Connect();
            _client.PrintDirectories();
            LoadItems();

            var subscription = _client.AddSubscription(new EventSubscription { description = "SolneDor event interface" });
            if (subscription == null)
            {
                throw new SeiException("Subscribing to the OnGuard events failed.");
            }
            _subscriber = _client.StartSubscriber(subscription, _configManager, OnEventOccured, OnStateChanged, OnConnectionStatusUpdated);
            _subscriber.StartReceiving();
        }

        public override IEnumerable<SeiItem> GetItems()
        {
            return _rootItems;
        }

        public override int GetItemState(int itemId)
        {
            return itemId == _systemItem.Id
                ? _systemStateId
                : _items.FindByCayugaId(itemId)?.CurrentState ?? SeiConfigurationManager.UNKNOWN_STATE_TYPE_ID;
        }

        public override void Dispose()
        {
            _subscriber?.Dispose();
            _client?.Dispose();
            _items.Dispose();
        }

        private void LoadItems()
        {
            var panels = new Dictionary<int, OnGuardSeiItem>();
            var hardware = new List<OnGuardSeiItem>();
            var itemId = _systemItem.Id;
            foreach (var itemType in _configManager.GetActiveItemTypes().Where(t => OnGuardItemTypeNames.SupportedItemTypes.Contains(t.ThirdPartyId)))
            {
                var typeId = _configManager.GetItemTypeId(itemType.ThirdPartyId);
                foreach (var properties in GetAllInstanceProperties(itemType.ThirdPartyId))
                {
                    // The property classes differ: a panel has no PanelID, a reader is its own device.
                    var id = (int?)Read(properties, "ID");
                    var panelId = (int?)Read(properties, "PanelID");
                    var deviceId = (int?)Read(properties, "DeviceID") ?? (panelId.HasValue ? id : null) ?? 0;
                    var ioId = (int?)Read(properties, "IoID") ?? 0;
                    panelId = panelId ?? id ?? 0;

                    var item = new OnGuardSeiItem(++itemId, (string)Read(properties, "Name"), typeId, $"{panelId}_{deviceId}_{ioId}",
                        id ?? deviceId, deviceId, panelId.Value, (int?)Read(properties, "IPAddress") ?? 0, ioId);
                    _items.AddItem(item);
                    if (itemType.ThirdPartyId == OnGuardItemTypeNames.ITEM_TYPE_TID_LNL_PANEL)
                    {
                        panels[item.InternalId] = item;
                        _rootItems.Add(item);
                    }
                    else
                    {
                        hardware.Add(item);
                    }
                }
            }

            foreach (var item in hardware)
            {
                if (panels.TryGetValue(item.PanelId, out var panel))
                    panel.SetChild(item);
                else
                    _rootItems.Add(item);
            }
            Logger.Info($"Loaded {_items.SeiItems.Count()} OnGuard items.");
        }

        /// <summary>
        /// The property maps of all instances of an OnGuard type, read with the response class
        /// that carries its name.
        /// </summary>
        private IEnumerable<object> GetAllInstanceProperties(string itemTypeTid)
        {
            var responseType = typeof(OpenAccessClient).Assembly.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<LnlName>()?.Name == itemTypeTid);
            if (responseType == null)
            {
                Logger.Warn($"OnGuard type {itemTypeTid} cannot be listed.");
                return Enumerable.Empty<object>();
            }

            var instanceType = responseType.BaseType.GetGenericArguments()[0];
            var instances = (IEnumerable)typeof(OpenAccessClient).GetMethod(nameof(OpenAccessClient.GetAllInstances))
                .MakeGenericMethod(responseType, instanceType).Invoke(_client, null);
            return instances.Cast<object>().Select(i => instanceType.GetProperty("Properties").GetValue(i));
        }

        private static object Read(object properties, string name)
        {
            var member = properties.GetType().GetMember(name).FirstOrDefault();
            return (member as FieldInfo)?.GetValue(properties) ?? (member as PropertyInfo)?.GetValue(properties);
        }

        private OnGuardSeiItem FindItem(HardwareEvent hardwareEvent)
        {
            return _items.FindByThirdPartyId($"{hardwareEvent.controller_id}_{hardwareEvent.device_id}_{hardwareEvent.subdevice_id}");
        }

        private void OnEventOccured(HardwareEvent hardwareEvent)
        {
            var item = FindItem(hardwareEvent);
            var eventType = _configManager.FindEventTypeByTID(BusinessEventSubscriberHandler.GetEventTypeThirdPartyId(hardwareEvent));
            if (item == null || eventType == null)
            {
                return;
            }

            RaiseEventOccured(new EventOccuredEventArgs { ItemId = item.Id, EventId = int.Parse(eventType.Id), Time = DateTime.Now, Description = eventType.Name });
        }

        private void OnStateChanged(HardwareEvent hardwareEvent, List<string> stateTids)
        {
            var item = FindItem(hardwareEvent);
            if (item == null)
            {
                return;
            }

            var stateId = _items.GetHighestPriorityStateId(stateTids, _configManager.GetItemTypeThirdPartyId(item.TypeId));
            // An event that enters none of the item's states leaves its state as it is.
            if (stateId == SeiConfigurationManager.UNKNOWN_STATE_TYPE_ID || stateId == item.CurrentState)
            {
                return;
            }

            item.CurrentState = stateId;
            RaiseStateChanged(new StateChangedEventArgs { ItemId = item.Id, NewStateId = stateId, Time = DateTime.Now, Description = hardwareEvent.event_source_name });
        }

        /// <summary>
        /// The system item's states are named as the connection statuses (Connected, Disconnected ...).
        /// </summary>
        private void OnConnectionStatusUpdated(ConnectionStatus status)
        {
            var state = _predefinedItemsConfigurationManager.GetStateTypeInfos().First(s => s.Name == status.ToString());
            _systemStateId = state.Id;
            RaiseStateChanged(new StateChangedEventArgs { ItemId = _systemItem.Id, NewStateId = state.Id, Time = DateTime.Now, Description = state.Name });
        }
    }
}
