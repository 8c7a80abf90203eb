using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows;
using Lanratra.Analytics.Contract.DataClasses;
using Lanratra.Analytics.Contract.Enums;
using Lanratra.Analytics.Contract.Interfaces;
using SolneDor.Base;
using SolneDor.VcaApi;
using ChannelState = Lanratra.Analytics.Contract.Enums.ChannelState;
using Rule = Lanratra.Analytics.Contract.DataClasses.Rule;
using RulePrimitive = Lanratra.Analytics.Contract.DataClasses.RulePrimitive;
using RuleType = Lanratra.Analytics.Contract.Enums.RuleType;

namespace Lanratra.Analytics.Adapter
{
    /// <summary>
    /// A VcaApi plug-in (ApiDevice) as an analytics device of the contract: its channels become contract channels,
    /// active ones for the plug-ins that analyse the frames they are given, passive ones for those that watch a camera
    /// themselves.
    /// </summary>
    public class PluginAdapter : Device
    {
        private readonly ApiDevice _device;

        public PluginAdapter(ApiDevice device)
        {
            _device = device;
            PluginManufacturer = device.PluginManufacture;
            PluginName = device.PluginName;
            PluginVersion = device.PluginVersion;
            IsObjectTrackingAvailable = device.PluginType != DeviceType.LPR;
            IsLprAvailable = device.PluginType == DeviceType.LPR;
            _device.DeviceChanged += (sender, e) => DeviceChanged?.Invoke(this, e);
            // The plug-in's device errors carry no number.
            _device.ErrorOccurred += (sender, e) => ErrorOccurred?.Invoke(this, -1);
        }

        public override int Init()
        {
            int result = _device.Init();
            Channels = (_device.Channels ?? new List<ApiChannel>()).Select(ApiChannelAdapter.Create).ToList<Channel>();
            return result;
        }

        public override Channel CreateNewChannel(string name, long id, string hostOrIp, int port)
        {
            ApiChannel apiChannel = _device.CreateNewChannel(name, id, hostOrIp, port);
            if (apiChannel == null)
            {
                return null;
            }
            Channel channel = ApiChannelAdapter.Create(apiChannel);
            Channels.Add(channel);
            return channel;
        }

        /// <summary>The plug-in describes its errors per channel; the first channel that knows the number does.</summary>
        public override string GetErrorDescription(int errorNumber)
        {
            var descriptions = (_device.Channels ?? new List<ApiChannel>()).Select(c => c.GetErrorDescription(errorNumber));
            return descriptions.FirstOrDefault(d => !string.IsNullOrEmpty(d)) ?? $"{PluginName} error {errorNumber}";
        }

        public override void SetCredentials(string username, string password) => _device.SetCredentials(username, password);

        public override void SetExternalServiceParameters(string hostOrIp, int port) => _device.SetExternalServiceParameters(hostOrIp, port);
    }

    /// <summary>
    /// The contract side of a VcaApi channel: the plug-in's alerts, errors, states and tracking data, which it hands out
    /// on request after raising its events, are passed on as the contract's events.
    /// </summary>
    internal static class ApiChannelAdapter
    {
        internal static Channel Create(ApiChannel apiChannel)
        {
            return apiChannel.ThirdPartyChannelType == DeviceType.PassiveTrackerProvider || apiChannel.ThirdPartyChannelType == DeviceType.PASSIVE
                ? (Channel)new PassiveApiChannel(apiChannel)
                : new ActiveApiChannel(apiChannel);
        }

        /// <summary>Copies the channel's data and turns its events into the contract's.</summary>
        internal static void Connect(Channel channel, ApiChannel apiChannel, List<Rule> rules, Action<ChannelState> setState)
        {
            channel.Name = apiChannel.Name;
            channel.Id = apiChannel.ID;
            channel.ThirdPartyId = apiChannel.ThirdpartyID;
            ReadRules(apiChannel, rules);
            setState(ToChannelState(apiChannel.GetChannelState));

            apiChannel.AlertOccurred += (sender, e) =>
            {
                foreach (var alert in apiChannel.GetAlerts() ?? new List<SolneDor.VcaApi.Alert>())
                {
                    // Alerts name their rule by its position in the channel's rules.
                    if (alert.AlertingRuleIndex < 0 || apiChannel.Rules == null || alert.AlertingRuleIndex >= apiChannel.Rules.Count)
                    {
                        continue;
                    }
                    DateTime time = alert.TimeOfEvent > 0 ? TimeConversion.LongToDateTime(alert.TimeOfEvent) : DateTime.Now;
                    channel.AlertOccurred?.Invoke(channel, new Lanratra.Analytics.Contract.DataClasses.Alert(apiChannel.Rules[alert.AlertingRuleIndex].ThirdPartyID, time));
                    if (alert.TObject != null)
                    {
                        channel.MetaDataAvailable?.Invoke(channel, ToMetaData(new MetaData(alert.TimeOfEvent) { Targets = { alert.TObject } }));
                    }
                }
            };
            apiChannel.ChannelStateChanged += (sender, e) =>
            {
                ChannelState state = ToChannelState(apiChannel.GetChannelState);
                setState(state);
                channel.ChannelStateChanged?.Invoke(channel, state);
            };
            apiChannel.ErrorOccured += (sender, e) =>
            {
                foreach (int error in apiChannel.GetErrorList() ?? new List<int>())
                {
                    channel.ErrorOccured?.Invoke(channel, error);
                }
            };
            apiChannel.MetaDataAvailable += (sender, e) => PassOn(channel, apiChannel.GetMetaDataList());
            apiChannel.ChannelChanged += (sender, e) =>
            {
                channel.Name = apiChannel.Name;
                ReadRules(apiChannel, rules);
                channel.ChannelChanged?.Invoke(channel, e);
            };
        }

        internal static void PassOn(Channel channel, IEnumerable<MetaData> metaData)
        {
            foreach (var data in metaData ?? Enumerable.Empty<MetaData>())
            {
                channel.MetaDataAvailable?.Invoke(channel, ToMetaData(data));
            }
        }

        /// <summary>The contract's rules keep the IDs given to them for the rules the plug-in still has.</summary>
        private static void ReadRules(ApiChannel apiChannel, List<Rule> rules)
        {
            var ids = rules.ToDictionary(r => r.ThirdPartyId, r => r.Id);
            rules.Clear();
            foreach (var apiRule in apiChannel.Rules ?? new List<SolneDor.VcaApi.Rule>())
            {
                var rule = new Rule(apiRule.Name)
                {
                    Type = (int)apiRule.Type <= (int)RuleType.AREA_OF_INTEREST ? (RuleType)(int)apiRule.Type : RuleType.OTHER,
                    ThirdPartyId = apiRule.ThirdPartyID,
                    Enabled = apiRule.Enabled,
                    Id = ids.TryGetValue(apiRule.ThirdPartyID ?? string.Empty, out long id) ? id : apiRule.ID
                };
                rule.Primitives.AddRange(apiRule.Primitives.Select(p => new RulePrimitive { PolyPoints = new List<Point>(p.PolyPoints) }));
                rules.Add(rule);
            }
        }

        /// <summary>The states both sides know by the same number; the plug-in's working states are a good view.</summary>
        internal static ChannelState ToChannelState(SolneDor.VcaApi.ChannelState state)
        {
            return (int)state <= (int)ChannelState.STOPPING_CHANNEL ? (ChannelState)(int)state : ChannelState.GOOD_VIEW;
        }

        private static MetaData<ObjectTrackingData> ToMetaData(MetaData data)
        {
            DateTime time = data.Time > 0 ? TimeConversion.LongToDateTime(data.Time) : DateTime.Now;
            return new MetaData<ObjectTrackingData>(time, data.Targets.Select(ToTrackingData).ToList());
        }

        private static ObjectTrackingData ToTrackingData(TrackingObject target)
        {
            var data = new ObjectTrackingData(target.ID)
            {
                IdInLastFrame = target.IdInLastFrame,
                Classification = (ObjectTrackingClassification)(int)target.Classification,
                SubtypeHuman = (ObjectTrackingClassificationSubtypeHuman)(int)target.SubtypeHuman,
                SubtypeVehicle = (ObjectTrackingClassificationSubtypeVehicle)(int)target.SubtypeVehicle,
                Age = target.Age,
                BreakingRule = target.BreakingRule,
                BoundingBox = target.Boundingbox,
                CenterOfMass = target.CenterOfMass,
                CenterOfFeet = target.CenterOfFeet
            };
            data.ParentIds.AddRange(target.ParentIds);
            data.HistoryPath.AddRange(target.HistoryPath);
            return data;
        }

        internal static void SetRuleId(ApiChannel apiChannel, string ruleThirdPartyId, long lanratraId)
        {
            var apiRule = apiChannel.Rules?.FirstOrDefault(r => r.ThirdPartyID == ruleThirdPartyId);
            if (apiRule != null)
            {
                apiRule.ID = lanratraId;
            }
        }
    }

    /// <summary>A VcaApi channel that analyses the frames it is given.</summary>
    internal class ActiveApiChannel : ActiveChannel
    {
        private readonly ApiChannel _channel;

        internal ActiveApiChannel(ApiChannel channel)
        {
            _channel = channel;
            MinMaxFrameWidth = channel.MinMaxFrameWidth;
            MinMaxFrameHeight = channel.MinMaxFrameHeight;
            MinMaxMilliFramesPerSecond = channel.MinMaxMilliFramesPerSecond;
            ApiChannelAdapter.Connect(this, channel, Rules, state => ChannelState = state);
        }

        public override bool Enabled
        {
            get => _channel.Enabled;
            set => _channel.Enabled = value;
        }

        public override int Init(int width, int height, int numberOfColors) => _channel.InitActiveChannel(width, height, numberOfColors);

        /// <summary>The tracking data the plug-in returns for the frame is passed on like that of its own event.</summary>
        public override void ProcessFrame(byte[] frame, long timeStamp)
        {
            MetaData metaData = _channel.ProcessFrame(frame, timeStamp);
            if (metaData != null)
            {
                ApiChannelAdapter.PassOn(this, new[] { metaData });
            }
        }

        public override LprLane CreateLprLane(string id, string name, Rect area, bool enabled) => null;

        public override string GetErrorDescription(int errorNumber) => _channel.GetErrorDescription(errorNumber);

        public override void SetCredentials(string username, string password) => _channel.SetCredentials(username, password);

        public override void SetExternalServiceParameters(string hostOrIp, int port) => _channel.SetExternalServiceParameters(hostOrIp, port);

        public override void SetLanratraRuleId(string ruleThirdPartyId, long lanratraId)
        {
            base.SetLanratraRuleId(ruleThirdPartyId, lanratraId);
            ApiChannelAdapter.SetRuleId(_channel, ruleThirdPartyId, lanratraId);
        }

        public override void SetGenericParameters(IEnumerable<Tuple<string, string>> parameters)
        {
            base.SetGenericParameters(parameters);
            _channel.GenericParameters = GenericParameters;
        }

        public override void Dispose() => _channel.Dispose();
    }

    /// <summary>A VcaApi channel that watches its camera itself.</summary>
    internal class PassiveApiChannel : PassiveChannel
    {
        private readonly ApiChannel _channel;

        internal PassiveApiChannel(ApiChannel channel)
        {
            _channel = channel;
            MinMaxFrameWidth = channel.MinMaxFrameWidth;
            MinMaxFrameHeight = channel.MinMaxFrameHeight;
            MinMaxMilliFramesPerSecond = channel.MinMaxMilliFramesPerSecond;
            ApiChannelAdapter.Connect(this, channel, Rules, state => ChannelState = state);
        }

        public override bool Enabled
        {
            get => _channel.Enabled;
            set => _channel.Enabled = value;
        }

        public override IPEndPoint CameraEndpoint
        {
            get => _channel.CameraEndpoint;
            set => _channel.CameraEndpoint = value;
        }

        public override int Init() => _channel.InitPassiveChannel();

        public override LprLane CreateLprLane(string id, string name, Rect area, bool enabled) => null;

        public override string GetErrorDescription(int errorNumber) => _channel.GetErrorDescription(errorNumber);

        public override void SetCredentials(string username, string password) => _channel.SetCredentials(username, password);

        public override void SetExternalServiceParameters(string hostOrIp, int port) => _channel.SetExternalServiceParameters(hostOrIp, port);

        public override void SetLanratraRuleId(string ruleThirdPartyId, long lanratraId)
        {
            base.SetLanratraRuleId(ruleThirdPartyId, lanratraId);
            ApiChannelAdapter.SetRuleId(_channel, ruleThirdPartyId, lanratraId);
        }

        public override void SetGenericParameters(IEnumerable<Tuple<string, string>> parameters)
        {
            base.SetGenericParameters(parameters);
            _channel.GenericParameters = GenericParameters;
        }

        public override void Dispose() => _channel.Dispose();
    }
}
