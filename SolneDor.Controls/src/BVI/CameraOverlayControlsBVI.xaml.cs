using System;
using System.Windows;
using SolneDor.Base;
using System.Windows.Input;
using System.Windows.Threading;

namespace SolneDor.Controls.BVI
{
    /// <summary>	
    /// CameraOverlayControls.xaml.cs -class<br/>
    /// is the overlay for the left or right side in the logistics mode, that appear after hitting 
    /// the source camera switch for more camera sources than one
    /// </summary>
    public partial class CameraOverlayControlsBVI : System.Windows.Controls.UserControl
    {
        private static readonly SolneDor.Base.ILogger Log = SolneDor.Base.LoggerFactory.GetLogger((System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType));

        /// Timer für den Playercontrols Fade.
        private DispatcherTimer fadePlayerControlsTimer;

        /// <summary>
        /// Opacity step added on each timer tick. A positive value fades in and a negative value
        /// fades out.
        /// </summary>
        private double fadeInOutIncrementor = 0.1;

        /// <summary>
        /// Constructor of CameraOverlayControls()
        /// </summary>
        public CameraOverlayControlsBVI()
        {
            InitializeComponent();
        }

        /// <summary>
        /// mouse enters overlay and is visible
        /// </summary>
        /// <param name="sender">source of calling</param>
        /// <param name="e">mouse event</param>
        private void OnMouseEnter(object sender, MouseEventArgs e)
        {
            // Fading applies only to this one product. For any other product the event is left
            // unhandled and the player controls keep the opacity of 0 set in the XAML.
            if (ProductInfo.CurrentProduct == SolneDor.Base.Product.SolneDorBetriebsleitstelle)
            {
                // The timer is created on first use and shared by the enter and leave handlers, so
                // a leave during a fade-in reverses it instead of starting a second fade.
                if (this.fadePlayerControlsTimer == null)
                {
                    this.fadePlayerControlsTimer = new DispatcherTimer();
                    this.fadePlayerControlsTimer.Tick += new EventHandler(FadePlayerControls);
                    this.fadePlayerControlsTimer.Interval = new TimeSpan(0, 0, 0, 0, 20);
                }

                // A step of 1 shows the controls fully on the first tick, about 20 ms after enter,
                // while a leave fades them out over about ten ticks, roughly 200 ms.
                this.fadeInOutIncrementor = 1;

                this.fadePlayerControlsTimer.Start();

                e.Handled = true;
            }
        }

        /// <summary>
        /// mouse leaves overlay and is invisible
        /// </summary>
        /// <param name="sender">source of calling</param>
        /// <param name="e">mouse event</param>
        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            if (ProductInfo.CurrentProduct == SolneDor.Base.Product.SolneDorBetriebsleitstelle)
            {
                if (this.fadePlayerControlsTimer == null)
                {
                    this.fadePlayerControlsTimer = new DispatcherTimer();
                    this.fadePlayerControlsTimer.Tick += new EventHandler(FadePlayerControls);
                    this.fadePlayerControlsTimer.Interval = new TimeSpan(0, 0, 0, 0, 20);
                }

                this.fadeInOutIncrementor = -0.1;

                this.fadePlayerControlsTimer.Start();

                e.Handled = true;
            }
        }



        /// <summary>
        /// Runs every 20 ms while the timer is on, adding the current step to the opacity. The
        /// timer stops once the opacity reaches 0 or 1, and values overshooting past either end are
        /// clamped back into that range.
        /// </summary>
        private void FadePlayerControls(object sender, EventArgs e)
        {
            this.PlayerControls.Opacity += this.fadeInOutIncrementor;

            if (this.PlayerControls.Opacity <= 0 || this.PlayerControls.Opacity >= 1)
            {
                if (this.PlayerControls.Opacity < 0)
                {
                    this.PlayerControls.Opacity = 0;
                }

                if (this.PlayerControls.Opacity > 1)
                {
                    this.PlayerControls.Opacity = 1;
                }

                this.fadePlayerControlsTimer.Stop();
            }
        }

        /// <summary>
        /// mouse left button up, handle event control
        /// </summary>
        /// <param name="sender">source of calling</param>
        /// <param name="e">the mouse button event</param>
        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Marks the button release as handled and releases any mouse capture, so elements
            // below the overlay do not act on the release as well.
            e.Handled = true;
            Mouse.Capture(null);
        }

    }
}
