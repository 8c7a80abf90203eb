using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.EventInterface;

namespace SolneDor.VersatileApplicationBase.EventInterface
{
    /// <summary>
    /// An event-interface device: the SEI plug-in's virtual device, opened with the parameters of its device entity.
    /// Its items are kept as item entities below the device (with their state triggers, event triggers and actions),
    /// state changes set the state triggers' status, events announce the event trigger, and an action entity that the
    /// core triggers is executed on its item.
    /// </summary>
    public class EventInterfaceDevice : Device
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(EventInterfaceDevice));

        private readonly IEntityAgent _entityAgent;
        private readonly IEventAgent _eventAgent;
        private readonly SeiPlugin _plugin;
        private readonly EntityFinder _finder = new EntityFinder();
        private readonly Dictionary<int, EventInterfaceItem> _items = new Dictionary<int, EventInterfaceItem>();
        private SeiDevice _seiDevice;
        private EventInterfaceDeviceEntity _deviceEntity;
        private TriggerAndActionEntitiesUpdater _updater;

        public EventInterfaceDevice(IEntityAgent entityAgent, IEventAgent eventAgent, SeiPlugin plugin, long id) : base(id)
        {
            _entityAgent = entityAgent;
            _eventAgent = eventAgent;
            _plugin = plugin;
        }

        public override Error Init()
        {
            var result = _entityAgent.GetHeavyweightEntitiesAsTree(Id);
            _deviceEntity = result.ReturnValue as EventInterfaceDeviceEntity;
            if (_deviceEntity == null)
            {
                return result.Result != Error.OK ? result.Result : new Error(ErrorCode.OBJECTNOTINSERVICE);
            }

            Entity = _deviceEntity;
            DescribePlugin();
            _seiDevice = _plugin.CreateDevice();
            var error = Error.OK;
            try
            {
                _seiDevice.Init(ToSeiParameters(_deviceEntity.RequiredParameters), ToSeiParameters(_deviceEntity.OptionalParameters));
                _seiDevice.StateChangedCallback = OnStateChanged;
                _seiDevice.EventOccuredCallback = OnEventOccured;
                _updater = new TriggerAndActionEntitiesUpdater(_deviceEntity, _entityAgent, _finder);
                lock (_items)
                {
                    SynchronizeItems(_deviceEntity, _seiDevice.GetItems());
                    UpdateUnavailableItems();
                }
            }
            catch (ArgumentException e)
            {
                Log.Error(nameof(Init), e.Message);
                error = new Error(ErrorCode.EventInterfaceDeviceRequiredParameterMissing);
            }
            catch (Exception e)
            {
                Log.Error(nameof(Init), e.ToString());
                error = new Error(ErrorCode.EventInterfaceDeviceInitializationFailed);
            }

            var stored = _entityAgent.SetEntity(_deviceEntity, VmsTimeout.Default);
            return error != Error.OK ? error : stored;
        }

        /// <summary>Writes the plug-in's types and parameters into the device entity (parameter values kept).</summary>
        private void DescribePlugin()
        {
            EventInterfaceType ToType(SeiTypeInfo info) => new EventInterfaceType { Id = info.Id, Name = info.Name };
            _deviceEntity.SupportedStateTypes.Clear();
            _deviceEntity.SupportedStateTypes.AddRange(_plugin.GetStateTypeInfos().Select(ToType));
            _deviceEntity.SupportedEventTypes.Clear();
            _deviceEntity.SupportedEventTypes.AddRange(_plugin.GetEventTypeInfos().Select(ToType));
            _deviceEntity.SupportedActionTypes.Clear();
            _deviceEntity.SupportedActionTypes.AddRange(_plugin.GetActionTypeInfos().Select(ToType));
            _deviceEntity.SupportedStateGroups.Clear();
            _deviceEntity.SupportedStateGroups.AddRange(_plugin.GetStateGroupInfos().Select(g => new EventInterfaceStateGroup { StateTypeIds = g.States.ToList(), IsDefaultGroup = g.IsDefaultGroup }));
            _deviceEntity.SupportedItemTypes.Clear();
            _deviceEntity.SupportedItemTypes.AddRange(_plugin.GetItemTypeInfos().Select(t => new EventInterfaceItemType
            {
                Id = t.Id,
                Name = t.Name,
                SupportedStateTypeIds = t.StateTypeIds.ToList(),
                SupportedEventTypeIds = t.EventTypeIds.ToList(),
                SupportedActionTypeIds = t.ActionTypeIds.ToList()
            }));
            _deviceEntity.RequiredParameters = MergeParameters(_plugin.GetRequiredParameters(), _deviceEntity.RequiredParameters);
            _deviceEntity.OptionalParameters = MergeParameters(_plugin.GetOptionalParameters(), _deviceEntity.OptionalParameters);
        }

        private static List<EventInterfaceParameter> MergeParameters(IEnumerable<SeiParameter> parameters, List<EventInterfaceParameter> configured) =>
            parameters.Select(p => new EventInterfaceParameter
            {
                Name = p.Name,
                Value = configured?.FirstOrDefault(c => c.Name == p.Name)?.Value ?? p.Value,
                IsPassword = p.IsPassword
            }).ToList();

        private static List<SeiParameter> ToSeiParameters(IEnumerable<EventInterfaceParameter> parameters) =>
            parameters.Select(p => new SeiParameter(p.Name, p.Value, p.IsPassword)).ToList();

        /// <summary>Adds or renames the item entities of the plug-in's items below their parent and updates their triggers.</summary>
        private void SynchronizeItems(HeavyweightEntity parent, IEnumerable<SeiItem> items)
        {
            foreach (var item in items)
            {
                var entity = parent.Children.OfType<EventInterfaceItem>().FirstOrDefault(e => e.ItemId == item.Id);
                if (entity == null)
                {
                    entity = new EventInterfaceItem { InstallationID = _deviceEntity.InstallationID, ID = _entityAgent.NextId, Name = item.Name, ItemId = item.Id, TypeId = item.TypeId };
                    parent.Children.Add(entity);
                    _entityAgent.AddEntity(entity, parent.ID, -1, parent.ID, -1);
                }
                else if (entity.Name != item.Name)
                {
                    entity.Name = item.Name;
                    _entityAgent.SetEntity(entity, VmsTimeout.Default);
                }

                _items[item.Id] = entity;
                var states = _seiDevice.GetItemStates(item.Id).ToList();
                if (states.Count == 0)
                {
                    states.Add(_seiDevice.GetItemState(item.Id));
                }
                _updater.Update(entity, states);
                SynchronizeItems(entity, item.ChildItems);
            }
        }

        /// <summary>Item entities that the plug-in no longer reports are listed as unavailable (since when).</summary>
        private void UpdateUnavailableItems()
        {
            var available = new HashSet<long>(_items.Values.Select(i => i.ID));
            _deviceEntity.UnavailableItems.RemoveAll(u => available.Contains(u.EntityId));
            foreach (var entity in AllItems(_deviceEntity).Where(e => !available.Contains(e.ID) && _deviceEntity.UnavailableItems.All(u => u.EntityId != e.ID)))
            {
                _deviceEntity.UnavailableItems.Add(new EventInterfaceUnavailableItem { EntityId = entity.ID, UnavaibleSinceTimeStamp = TimeConversion.NowAsLong });
            }
        }

        private static IEnumerable<EventInterfaceItem> AllItems(HeavyweightEntity parent) =>
            parent.Children.OfType<EventInterfaceItem>().SelectMany(i => new[] { i }.Concat(AllItems(i)));

        private void OnStateChanged(object sender, StateChangedEventArgs args)
        {
            lock (_items)
            {
                if (_items.TryGetValue(args.ItemId, out var item))
                {
                    _updater.Update(item, new[] { args.NewStateId });
                }
            }
        }

        private void OnEventOccured(object sender, EventOccuredEventArgs args)
        {
            HeavyweightEntity trigger;
            lock (_items)
            {
                trigger = _items.TryGetValue(args.ItemId, out var item) ? _finder.GetEventTrigger(item, new EventInterfaceType { Id = args.EventId }) : null;
            }

            if (trigger != null)
            {
                _eventAgent.Announce(new Trigger
                {
                    InstallationID = _deviceEntity.InstallationID,
                    EventID = _entityAgent.NextId,
                    CauseID = -1,
                    SourceID = trigger.ID,
                    TimeAsLong = TimeConversion.DateTimeToLong(args.Time),
                    TriggerText = args.Description
                }, VmsTimeout.Default);
            }
        }

        /// <summary>Executes the action of an action entity of this device on its item; other IDs are not this device's.</summary>
        public void ExecuteAction(long actionEntityId)
        {
            lock (_items)
            {
                foreach (var item in _items.Values)
                {
                    var action = item.Children.OfType<EventInterfaceAction>().FirstOrDefault(a => a.ID == actionEntityId);
                    if (action != null)
                    {
                        _seiDevice.ExecuteAction(item.ItemId, action.ActionId);
                        return;
                    }
                }
            }
        }

        public override void Dispose()
        {
            _seiDevice?.Dispose();
            base.Dispose();
        }
    }
}
