using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using SolneDor.Base;
using SolneDor.Media.DirectShowRenderer;

namespace SolneDor.Media
{
    /// <summary>
    /// Displays the video stream in an own native window
    /// </summary>
    public class DSVideoWindowImpl : UserControl, DSVideoWindow
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        // WM_DISPLAYCHANGE message.
        private const int WM_DISPLAY_CHANGE = 0x007E;

        // Window handle for the Video Window
        private IntPtr _windowHandle = IntPtr.Zero;

        // We need to store the original size to replace it with our new size after
        // video data arrives. When the window gets destroyed, we need to restore it.
        private int _windowWidth;
        private int _windowHeight;
        private Renderer _renderer;

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Takes the renderer that paints frames into this control's handle and follows its size
        /// and display-mode changes.
        /// </summary>
        public DSVideoWindowImpl(Renderer renderer)
        {
            _renderer = renderer;
            // InitializeComponent runs first because it hooks SizeChanged and Paint, which call
            // into the renderer.
            InitializeComponent();
            //Instance Variables
            _windowWidth = -1;
            // -1 marks that no size has been reported yet; GetWidth and GetHeight return it until
            // the first SizeChanged.
            _windowHeight = -1;

            HandleDestroyed += OnHandleDestroyedPrintLog;
        }

        private void OnHandleDestroyedPrintLog(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Removes the event handlers etc.
        /// Calls further Dispose().
        /// </summary>
        public void Destroy()
        {
            // Destroy can be called from any thread; it is marshalled to the UI thread because
            // Dispose must run there.
            if (InvokeRequired)
            {
                Invoke(new Action(Destroy));
                return;
            }
            if (IsDisposed)
            {
                // A second call only logs and still goes on to Dispose, which the base control
                // tolerates.
                Log.Info("Destroy", "Already Disposed");
            }

            HandleDestroyed -= OnHandleDestroyedPrintLog;
            Dispose();
        }

        #region DSVideoWindow Members

        /// <summary>
        /// Shows the video window
        /// </summary>
        /// <returns>true if successful</returns>
        public bool Create()
        {
            // Marshalled to the UI thread so the native handle is created on the thread that owns
            // the control.
            if (InvokeRequired)
            {
                return (bool)Invoke(new Func<bool>(Create));
            }
            CreateControl();
            Show();
            // The handle is cached so GetHandle can answer without touching Handle from another
            // thread; it stays zero until Create has run.
            _windowHandle = Handle;
            return true;
        }

        public IntPtr GetHandle()
        {
            return _windowHandle;
        }

        public int GetWidth()
        {
            return _windowWidth;
        }

        public int GetHeight()
        {
            return _windowHeight;
        }

        #endregion

        /// <summary>
        /// This function updates the VideoWindow.
        /// If the video is paused, the last video-frame will be repainted on the control
        /// </summary>
        /// <param name="sender">Source of this event</param>
        /// <param name="e">The paint event data</param>
        private void OnPaint(object sender, PaintEventArgs e)
        {
            Log.Debug("OnPaint", "OnPaint called");
            // GetHdc is never paired with ReleaseHdc here, so the device context stays held by the
            // Graphics until it is disposed after painting.
            _renderer.RepaintVideo(Handle, e.Graphics.GetHdc());
        }

        /// <summary>
        /// This function update the sizes, when the enlarge-button is pressed.
        /// Scales the Video from CURRENT width and height percent to the new sizes.
        /// (e.g shows 50% now, -> wanted is 100% - video expands to 200%)
        /// 
        /// Function is handled from external
        /// </summary>
        /// <param name="sender">Source of this method</param>
        /// <param name="e">Handles EventArgs</param>
        void OnSizeChanged(object sender, EventArgs e)
        {
            // ignore any size changes, if the control has been destroyed
            if (IsDisposed)
            {
                // Reading Handle on a disposed control would fail, so late resize events are
                // dropped.
                return;
            }

            // Track the window size 
            _windowWidth = ClientRectangle.Width;
            _windowHeight = ClientRectangle.Height;

            // Resize the IVideoWindow
            _renderer.UpdateVideoWindow(Handle, ClientRectangle);
        }

        /// <summary>
        /// Called when somebody forwards a windows message and handles it if its our message.
        /// </summary>
        /// <param name="m">The message to handle.</param>
        protected override void WndProc(ref Message m)
        {
            // Did the display mode changed?
            if (m.Msg == WM_DISPLAY_CHANGE)
            {
                // The renderer is told about display mode changes before the base class handles
                // the message.
                _renderer.DisplayModeChanged();
            }
            // Call base class function.
            base.WndProc(ref m);
        }

        /// <summary>
        /// Releases all resources used by the draw pane.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Designer erzeugt

        private void InitializeComponent()
        {
            SuspendLayout();
            // 
            // DSVideoWindowImpl
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoSize = true;
            // AutoSizeMode = GrowAndShrink, so that the size of the window is initial 0,0
            // this is necessary if videoStreams with different sizes are shown
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            AutoValidate = AutoValidate.Disable;
            BackColor = Color.Black;
            CausesValidation = false;
            Enabled = false;
            Margin = new Padding(0);
            Name = "DSVideoWindowImpl";
            Size = new Size(0, 0);
            SizeChanged += OnSizeChanged;
            Paint += OnPaint;
            ResumeLayout(false);
        }
        #endregion

    }
}
