using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using SolneDor.VcaApi;

namespace SolneDor.VcaApiPluginTest
{
    /// <summary>
    /// Main window of the tester: loads a plug-in, shows its device, channels and rules in a tree, and feeds the
    /// selected channel with test frames, keeping the last metadata with the targets of the alerts raised meanwhile.
    /// </summary>
    public class MainForm : Form
    {
        public readonly TreeView PluginTree = new TreeView { Dock = DockStyle.Fill };
        private readonly Label _status = new Label { Dock = DockStyle.Bottom };
        private readonly Timer _frameTimer = new Timer { Interval = 100 };
        private readonly List<TrackingObject> _alertTargets = new List<TrackingObject>();
        private ApiChannel _channel;
        private int _width, _height, _frameNumber;

        public MetaDataContainer LastMetaData { get; private set; }

        public MainForm(string pluginPath)
        {
            Text = "VCA plug-in test";
            Controls.Add(PluginTree);
            Controls.Add(_status);
            var selector = new VcaPluginSelector();
            var device = selector.LoadAndTest(pluginPath) == string.Empty ? null : selector.GetDevice();
            if (device == null || device.Init() != 0)
            {
                _status.Text = "No VCA plug-in: " + pluginPath;
                return;
            }

            // A plug-in holds no channels until the host creates them.
            device.CreateNewChannel("Channel 1", 1, "localhost", 0);
            var deviceNode = new DeviceNode(device);
            foreach (var channel in device.Channels)
            {
                var channelNode = new ChannelNode(channel);
                foreach (var rule in channel.Rules)
                {
                    channelNode.Nodes.Add(new RuleNode(rule));
                }
                deviceNode.Nodes.Add(channelNode);
            }
            PluginTree.Nodes.Add(deviceNode);
            PluginTree.ExpandAll();
            PluginTree.AfterSelect += (s, e) => StartChannel((e.Node as ChannelNode)?.MyChannel);
            _frameTimer.Tick += (s, e) => ProcessFrame();
        }

        private void StartChannel(ApiChannel channel)
        {
            if (channel == null || channel == _channel)
            {
                return;
            }
            _frameTimer.Stop();
            _channel = channel;
            _width = channel.MinMaxFrameWidth.Item1;
            _height = channel.MinMaxFrameHeight.Item1;
            channel.AlertOccurred += (s, e) => _alertTargets.AddRange(channel.GetAlerts().Select(a => a.TObject));
            if (channel.InitActiveChannel(_width, _height, 3) == 0)
            {
                _frameTimer.Start();
            }
        }

        private void ProcessFrame()
        {
            // A white pixel that moves one pixel and one line per frame over a black RGB frame.
            var frame = new byte[_width * _height * 3];
            var pixel = (_frameNumber % _height * _width + _frameNumber % _width) * 3;
            frame[pixel] = frame[pixel + 1] = frame[pixel + 2] = 255;
            _frameNumber++;

            var metaData = _channel.ProcessFrame(frame, TimeConversion.NowAsLong) ?? new MetaData(TimeConversion.NowAsLong);
            LastMetaData = new MetaDataContainer { Time = metaData.Time, Targets = metaData.Targets };
            LastMetaData.AlertTargets.AddRange(_alertTargets);
            _alertTargets.Clear();
            _status.Text = TimeConversion.LongToDateTime(LastMetaData.Time) + ": " + LastMetaData.Targets.Count + " targets, "
                + LastMetaData.AlertTargets.Count + " alert targets";
        }
    }
}
