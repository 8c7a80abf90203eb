// Stand-in for the client controls of the VideoOS.Platform SDK. The image viewer shows what its camera
// and its playback controller give: the live picture, or the recorded one at the controller's time and
// speed, drawn as the camera's name and state with the overlays set on it. The recordings are the
// recording server stand-in's: a camera has recorded continuously since its RecordedFrom time.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using VideoOS.Platform.Messaging;
using Message = VideoOS.Platform.Messaging.Message;

namespace VideoOS.Platform.Client
{
    public class ClientControl
    {
        public static ClientControl Instance { get; } = new ClientControl();
        public ImageViewerControl GenerateImageViewerControl() { return new ImageViewerControl(); }
        public AudioPlayerControl GenerateAudioPlayerControl() { return new AudioPlayerControl(); }

        public FQID GeneratePlaybackController()
        {
            var fqid = new FQID { Kind = Kind.PlaybackController, ObjectId = Guid.NewGuid() };
            PlaybackController.Controllers[fqid.ObjectId] = new PlaybackController();
            return fqid;
        }
    }

    /// <summary>A playback timeline shared by the viewers bound to it.</summary>
    internal class PlaybackController
    {
        internal static readonly Dictionary<Guid, PlaybackController> Controllers = new Dictionary<Guid, PlaybackController>();
        internal Mode Mode = Mode.Idle;
        internal DateTime Time;
        internal double Speed;
        internal event EventHandler Changed;

        internal static void Receive(Message message, FQID destination)
        {
            PlaybackController controller;
            if (destination == null || !Controllers.TryGetValue(destination.ObjectId, out controller)) return;
            if (message.MessageId == MessageId.System.ModeChangeCommand)
                controller.Mode = (Mode)message.Data;
            else if (message.MessageId == MessageId.SmartClient.PlaybackCommand)
            {
                var data = (PlaybackCommandData)message.Data;
                switch (data.Command)
                {
                    case "PlayStop": controller.Speed = 0; break;
                    case "PlayForward": controller.Speed = data.Speed; break;
                    case "PlayReverse": controller.Speed = -data.Speed; break;
                    case "Goto": controller.Time = data.DateTime; break;
                }
            }
            if (controller.Changed != null) controller.Changed(controller, EventArgs.Empty);
        }
    }

    public class RecordedImageReceivedEventArgs : EventArgs
    {
        public DateTime DateTime { get; set; }
    }

    public class ImageViewerControl : UserControl
    {
        private readonly Dictionary<int, KeyValuePair<Bitmap, DockStyle[]>> overlays = new Dictionary<int, KeyValuePair<Bitmap, DockStyle[]>>();
        private PlaybackController controller;
        private bool connected;

        public event EventHandler ClickEvent;
        public event EventHandler DoubleClickEvent;
        public event EventHandler ImageReceivedEvent;
        public event EventHandler<RecordedImageReceivedEventArgs> RecordedImageReceivedEvent;

        public ImageViewerControl()
        {
            BackColor = Color.Black;
            ForeColor = Color.White;
            DoubleBuffered = true;
        }

        public FQID CameraFQID { get; set; }
        public FQID PlaybackControllerFQID { get; set; }
        public bool EnableVisibleHeader { get; set; }
        public bool EnableVisibleLiveIndicator { get; set; }
        public bool EnableMousePtzEmbeddedHandler { get; set; }
        public bool EnableMouseControlledPtz { get; set; }
        public bool EnableLiveStreamInformation { get; set; }
        public bool EnableNextImageReceivedEvent { get; set; }
        public bool EnableRecordedImageDisplayedEvent { get; set; }
        public bool Selected { get; set; }

        public void Initialize()
        {
            PlaybackController.Controllers.TryGetValue(PlaybackControllerFQID.ObjectId, out controller);
            if (controller != null) controller.Changed += ControllerChanged;
        }

        /// <summary>Connects to the camera; a camera the logged-in servers lack cannot be connected.</summary>
        public void Connect()
        {
            if (RecordingServer.CameraOf(CameraFQID) == null) throw new InvalidOperationException("Camera not found on any server logged in to");
            connected = true;
            Invalidate();
            if (ImageReceivedEvent != null) ImageReceivedEvent(this, EventArgs.Empty);
        }

        public void Close()
        {
            connected = false;
            if (controller != null) controller.Changed -= ControllerChanged;
        }

        private void ControllerChanged(object sender, EventArgs e)
        {
            Invalidate();
            if (controller.Mode == Mode.Playback && RecordedImageReceivedEvent != null)
                RecordedImageReceivedEvent(this, new RecordedImageReceivedEventArgs { DateTime = controller.Time });
        }

        /// <summary>What the viewer shows now, e.g. "Door camera LIVE" or "Door camera PLAYBACK 10:00:00 x2".</summary>
        public string DisplayedText
        {
            get
            {
                RecordingServer.Camera camera = connected ? RecordingServer.CameraOf(CameraFQID) : null;
                if (camera == null) return "";
                if (controller == null || controller.Mode != Mode.Playback) return camera.Item.Name + " LIVE";
                return camera.Item.Name + " PLAYBACK " + controller.Time.ToString("yyyy-MM-dd HH:mm:ss") + " x" + controller.Speed;
            }
        }

        public void SetOverlay(Bitmap bitmap, int id, bool keepAspectRatio, bool b, bool scale, double d, DockStyle verticalDock, DockStyle horizontalDock, double x, double y)
        {
            overlays[id] = new KeyValuePair<Bitmap, DockStyle[]>(bitmap, new[] { verticalDock, horizontalDock });
            Invalidate();
        }

        public void ClearOverlay(int id)
        {
            overlays.Remove(id);
            Invalidate();
        }

        public Bitmap GetCurrentDisplayedImageAsBitmap()
        {
            var bitmap = new Bitmap(Math.Max(1, Width), Math.Max(1, Height));
            using (Graphics g = Graphics.FromImage(bitmap)) Draw(g);
            return bitmap;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Draw(e.Graphics);
        }

        private void Draw(Graphics g)
        {
            g.Clear(BackColor);
            using (Brush brush = new SolidBrush(ForeColor)) g.DrawString(DisplayedText, Font, brush, 4, 4);
            foreach (KeyValuePair<Bitmap, DockStyle[]> overlay in overlays.Values.Where(o => o.Key != null))
            {
                int x = overlay.Value[1] == DockStyle.Right ? Width - overlay.Key.Width : 0;
                int y = overlay.Value[0] == DockStyle.Bottom ? Height - overlay.Key.Height : 0;
                g.DrawImage(overlay.Key, x, y);
            }
        }

        protected override void OnClick(EventArgs e) { base.OnClick(e); if (ClickEvent != null) ClickEvent(this, e); }
        protected override void OnDoubleClick(EventArgs e) { base.OnDoubleClick(e); if (DoubleClickEvent != null) DoubleClickEvent(this, e); }
    }

    /// <summary>Plays a microphone: live, or recorded along its playback controller.</summary>
    public class AudioPlayerControl : UserControl
    {
        public FQID MicrophoneFQID { get; set; }
        public FQID PlaybackControllerFQID { get; set; }
        public double Volume { get; set; }
        public bool Mute { get; set; }
        public bool Live { get; private set; }
        public void Initialize() { }
        public void Connect() { }
        public void StartLive() { Live = true; }
        public void StartBrowse() { Live = false; }
        public void Close() { }
    }
}

namespace VideoOS.Platform.Data
{
    public class DataType
    {
        public Guid Id { get; set; }

        public static class SequenceTypeGuids
        {
            public static readonly Guid RecordingSequence = new Guid("f9c62604-d0c5-4050-ae25-72de51639b14");
            public static readonly Guid MotionSequence = new Guid("53cb5e33-2183-44bd-9491-8364d2457480");
            public static readonly Guid TimelineMotionDetected = new Guid("0601d294-b7e5-4d93-9614-9658561ad5e4");
        }
    }

    public class EventSequence
    {
        public DateTime StartDateTime { get; set; }
        public DateTime EndDateTime { get; set; }
    }

    public class SequenceData
    {
        public EventSequence EventSequence { get; set; }
    }

    /// <summary>The recorded sequences of a camera on the recording server stand-in.</summary>
    public class SequenceDataSource
    {
        private readonly RecordingServer.Camera camera;

        public SequenceDataSource(Item item) { camera = RecordingServer.CameraOf(item.FQID); }

        /// <summary>A camera that has recorded has recording and motion sequences.</summary>
        public List<DataType> GetTypes()
        {
            var types = new List<DataType>();
            if (camera != null && camera.RecordedFrom <= DateTime.Now)
            {
                types.Add(new DataType { Id = DataType.SequenceTypeGuids.RecordingSequence });
                types.Add(new DataType { Id = DataType.SequenceTypeGuids.MotionSequence });
            }
            return types;
        }

        /// <summary>The sequences (here the one continuous recording) overlapping time - before .. time + after (UTC).</summary>
        public List<object> GetData(DateTime time, TimeSpan before, int maxBefore, TimeSpan after, int maxAfter)
        {
            var data = new List<object>();
            DateTime from = time.ToLocalTime() - before, to = time.ToLocalTime() + after;
            if (camera != null && camera.RecordedFrom <= to && from <= DateTime.Now)
                data.Add(new SequenceData { EventSequence = new EventSequence { StartDateTime = camera.RecordedFrom.ToUniversalTime(), EndDateTime = DateTime.UtcNow } });
            return data;
        }

        public void Close() { }
    }
}
