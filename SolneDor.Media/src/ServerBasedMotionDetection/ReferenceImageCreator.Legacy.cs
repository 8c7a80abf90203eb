#region Using

using System;
using System.Reflection;
using System.Windows;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Media;
using Timer = System.Timers.Timer;
using ElapsedEventArgs = System.Timers.ElapsedEventArgs;
using Image = System.Drawing.Image;

#endregion

namespace ServerBasedMotionDetection
{
    /// <summary>
    /// Collects a fixed number of decoded frames from one camera grid object, averages them into a
    /// reference image, stores it and raises Finished; a timeout ends the run with Finished(null,
    /// -1).
    /// </summary>
    public class ReferenceImageCreator : DependencyObject
    {
        public event Action<FilterImage, long> Finished;

        #region Constants

        /// <summary>
        /// Число кадров для создания эталонного изображения
        /// </summary>
        private const int NUMBER_OF_REFERENCE_SAMPLES = 20;

        /// <summary>
        /// Ширина картинки для обработки
        /// </summary>
        private const int TARGET_WIDTH = 320;

        #endregion

        #region Public Dependency Properties

        /// <summary>
        /// The progress bar create reference image visible property
        /// </summary>
        public static readonly DependencyProperty ProgressBarCreateRefImageVisibleProperty =
            DependencyProperty.Register(
                "ProgressBarCreateRefImageVisible", 
                typeof(bool), 
                typeof(ReferenceImageCreator), 
                new UIPropertyMetadata(false));

        /// <summary>
        /// Gets the progress bar create reference image visible.
        /// </summary>
        /// <value>
        /// The progress bar create reference image visible.
        /// </value>
        private bool ProgressBarCreateRefImageVisible
        {
            // Reads from another thread are marshalled synchronously, because a DependencyObject
            // may only be read on its owning dispatcher thread.
            get
            {
                if (!CheckAccess())
                {
                    return Dispatcher.Invoke(() => this.ProgressBarCreateRefImageVisible);
                }

                return (bool)GetValue(ProgressBarCreateRefImageVisibleProperty);
            }

            set
            {
                if (!CheckAccess())
                {
                    // Writes from another thread are posted asynchronously, so a frame callback
                    // never blocks on the UI thread; the value therefore becomes visible a little
                    // later.
                    Dispatcher.BeginInvoke(
                        (Action)(() => { this.ProgressBarCreateRefImageVisible = value; }));
                    return;
                }

                SetValue(ProgressBarCreateRefImageVisibleProperty, value);
            }
        }

        /// <summary>
        /// The progress bar create reference image value property
        /// </summary>
        public static readonly DependencyProperty ProgressBarCreateRefImageValueProperty =
            DependencyProperty.Register(
                "ProgressBarCreateRefImageValue", 
                typeof(int), 
                typeof(ReferenceImageCreator), 
                new UIPropertyMetadata(0));

        /// <summary>
        /// Gets or sets the progress bar create reference image value.
        /// </summary>
        /// <value>
        /// The progress bar create reference image value.
        /// </value>
        private int ProgressBarCreateRefImageValue
        {
            get
            {
                if (!CheckAccess())
                {
                    return Dispatcher.Invoke(() => this.ProgressBarCreateRefImageValue);
                }

                return (int)GetValue(ProgressBarCreateRefImageValueProperty);
            }
            set
            {
                if (!CheckAccess())
                {
                    Dispatcher.BeginInvoke(
                        (Action)(() => { this.ProgressBarCreateRefImageValue = value; }));
                    return;
                }

                SetValue(ProgressBarCreateRefImageValueProperty, value);
            }
        }

        #endregion

        #region Members

        /// <summary>
        /// The Logger
        /// </summary>
        private static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The corresponding Installation ID to the specified camera
        /// </summary>
        private readonly Guid _installationID;

        /// <summary>
        /// The Cameragrid Object
        /// </summary>
        private readonly ICameraGridObject _cameraGridObject;

        /// <summary>
        /// The live timeout to reset
        /// </summary>
        private readonly TimeSpan _timeoutLive = TimeSpan.FromSeconds(3.0);
        
        /// <summary>
        /// The archive timeout to reset
        /// </summary>
        private readonly TimeSpan _timeoutArchive = TimeSpan.FromSeconds(10.0);

        /// <summary>
        /// A counter for the number of reference images
        /// </summary>
        private int _backgroundImageCounter;

        /// <summary>
        /// A buffer for the reference image creation
        /// </summary>
        private float[] _backgroundImageTempBuffer;

        /// <summary>
        /// Controlls the number of images for the backround image creation
        /// </summary>
        private int _numberOfImagesForReferenceImageCreation;

        /// <summary>
        /// A timer for observing the connection of the cameragrid object
        /// </summary>
        private Timer _connectionLostTimer;

        /// <summary>
        /// The timeout of creating the reference image
        /// </summary>
        private TimeSpan _timeOut;

        /// <summary>
        /// A temporary buffer for recieving the image data of the reference image creation
        /// </summary>
        private byte[] _tempRefImageData;

        /// <summary>
        /// The media time of the cameragrid object when a referenceimage is created
        /// </summary>
        private long _mediaTime;

        /// <summary>
        /// Set to 1 once the run has ended, either by finishing or by timeout
        /// </summary>
        private int _runEnded;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="ReferenceImageCreator"/> class.
        /// </summary>
        /// <param name="cameraGridObject">The camera grid object.</param>
        /// <param name="installationID">The installation ID.</param>
        public ReferenceImageCreator(ICameraGridObject cameraGridObject, Guid installationID)
        {
            // The counter counts down from 20; while it is above zero each arriving frame is added
            // to the average, and the first frame after it reaches zero finishes the run.
            _backgroundImageCounter = NUMBER_OF_REFERENCE_SAMPLES;
            _numberOfImagesForReferenceImageCreation = 0;
            _backgroundImageTempBuffer = null;

            this._cameraGridObject = cameraGridObject;
            this._installationID = installationID;
        }

        /// <summary>
        /// Starts the reference image creation.
        /// </summary>
        public void StartReferenceImageCreation()
        {
            // Archive playback is restarted at double speed from the current stream time so frames
            // keep arriving, and it gets the longer 10 s timeout instead of 3 s for live.
            if (_cameraGridObject.CameraStreamMode == StreamMode.Archive)
            {
                _timeOut = _timeoutArchive;
                _cameraGridObject.Speed = 2f;
                _cameraGridObject.Play(_cameraGridObject.StreamTime);
            }
            else
            {
                _timeOut = _timeoutLive;
            }

            // Subscriben to decoded images from the cameragridobject
            _cameraGridObject.RegisterForDecodedFrames(
                SingleFrameCallback,
                new MediaFrameTargetFormat(FrameType.RGB24, TARGET_WIDTH, 75000));

            // The frame time at start is kept and later passed both to storage and to Finished as
            // the image's media time.
            _mediaTime = _cameraGridObject.FrameTime;

            ProgressBarCreateRefImageVisible = true;
            ProgressBarCreateRefImageValue = 0;

            // Reset timer for controlling the connection of the cameragrid object
            ResetTimer();
        }

        /// <summary>
        /// Callback for the decoded frames of the cameragridobject
        /// </summary>
        /// <param name="mediaFrame">A decoded image of the cameragridobject.</param>
        private void SingleFrameCallback(MediaFrame mediaFrame)
        {
            if (System.Threading.Volatile.Read(ref _runEnded) != 0)
            {
                return;
            }

            // Stop timer for controlling the connection of the cameragrid object
            if (this._connectionLostTimer != null)
            {
                // The timer is disposed on every frame and recreated in ResetTimer, so a fresh
                // countdown runs only while samples are still needed.
                this._connectionLostTimer.Dispose();
                _connectionLostTimer = null;
            }

            var createReferenceImages = _backgroundImageCounter > 0;

            var currentImage = new FilterImage(mediaFrame);

            if (createReferenceImages)
            {
                CreateReferenceImage(currentImage);
            }
            else
            {
                // After the last sample the stream is paused before finishing, so the average is
                // built from exactly 20 frames; the frame that triggers finishing supplies only
                // width and height.
                if (System.Threading.Interlocked.Exchange(ref _runEnded, 1) != 0)
                {
                    return;
                }

                _cameraGridObject.Pause();
                FinishReferenceImageCreation(currentImage);
            }
        }

        /// <summary>
        /// Create a reference image
        /// </summary>
        /// <param name="currentImage">The current image to process.</param>
        private void CreateReferenceImage(FilterImage currentImage)
        {
            // Progress runs 0..19 across the 20 samples, because it is set before the counter is
            // decremented.
            ProgressBarCreateRefImageValue = NUMBER_OF_REFERENCE_SAMPLES - _backgroundImageCounter;

            BackgroundExtraction(currentImage.ImageData);

            ResetTimer();

            _backgroundImageCounter--;
        }

        /// <summary>
        /// Finish the reference image creation and write data to the database.
        /// </summary>
        /// <param name="filterImage">The filter image.</param>
        private void FinishReferenceImageCreation(FilterImage filterImage)
        {
            ProgressBarCreateRefImageVisible = false;

            _cameraGridObject.DeregisterForDecodedFrames(SingleFrameCallback);

            // Uses the last averaged buffer with 3 bytes per pixel, matching the RGB24 target
            // format; this is only valid after at least one sample was averaged.
            var refImage = new FilterImage(_tempRefImageData, filterImage.Width, filterImage.Height, 3);
            SaveReferenceImage(refImage);

            if (Finished != null)
            {
                Finished(refImage, this._mediaTime);
            }
        }

        /// <summary>
        /// Saves the reference image.
        /// </summary>
        /// <param name="filterImage">The filter image to save.</param>
        private void SaveReferenceImage(FilterImage filterImage)
        {
            var refImage = ImageProcessing.ConvertFilterImageToImage(filterImage);
            BlobEntityRelationManager.ReplaceReferences(
                _installationID,
                _cameraGridObject.CameraID,
                BlobEntityRelationType.ActualReferenceImage,
                refImage,
                this._mediaTime);
        }

        /// <summary>
        /// Resets the timer for axpecting single images from the cameragrid object.
        /// </summary>
        private void ResetTimer()
        {
            if (_connectionLostTimer == null)
            {
                // AutoReset is false, so the timer fires at most once per start; each new frame
                // restarts the wait.
                _connectionLostTimer = new Timer(_timeOut.TotalMilliseconds) { AutoReset = false };

                _connectionLostTimer.Elapsed += OnConnectionLostTimerElapsed;
            }

            _connectionLostTimer.Start();
        }

        /// <summary>
        ///  Will be called when the timer elapsed and no single images are recieved by the cameragrid object.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ElapsedEventArgs" /> instance containing the event data.</param>
        private void OnConnectionLostTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // The timer fires on a thread pool thread; the handler reruns itself on the dispatcher
            // so the dependency properties and the deregistration run on the owning thread.
            if (!Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(
                    new System.Timers.ElapsedEventHandler(OnConnectionLostTimerElapsed), 
                    sender, 
                    e);
                return;
            }

            if (System.Threading.Interlocked.Exchange(ref _runEnded, 1) != 0)
            {
                return;
            }

            _cameraGridObject.DeregisterForDecodedFrames(SingleFrameCallback);

            ProgressBarCreateRefImageVisible = false;
            ProgressBarCreateRefImageValue = 0;

            // Setting the counter to zero stops further sampling; late frames are ignored because
            // the run has ended.
            _backgroundImageCounter = 0;

            if (Finished != null)
            {
                Finished(null, -1);
            }
        }

        /// <summary>
        /// Creates a backgroundimage for the specified cameragrid object
        /// </summary>
        /// <param name="data">The data to create the background image from</param>
        private void BackgroundExtraction(byte[] data)
        {
            // initialize bufferarray only for the first arrived image
            if (_backgroundImageTempBuffer == null)
            {
                // The sum buffer is sized from the first frame; later frames are assumed to have
                // the same length, since the loop indexes data by the buffer length.
                _backgroundImageTempBuffer = new float[data.Length];
            }

            for (int index = 0; index < _backgroundImageTempBuffer.Length; index++)
            {
                // Keeps a running sum of values normalised to 0..1; dividing by the number of
                // frames so far gives the mean. Example: pixel values 100 and 200 give a sum of
                // about 1.176, and 1.176 / 2 * 255 = 150.
                _backgroundImageTempBuffer[index] += (data[index] / 255.0f);

                // Now the image has to be normalized - because of the addition of the buffer
                data[index] = (byte)Math.Max(
                    0.0f,
                    Math.Min(
                        255.0f,
                        (_backgroundImageTempBuffer[index] / (_numberOfImagesForReferenceImageCreation + 1.0f))
                        * 255.0f));
            }

            // Save a temporary spot on the added and normalized image
            _tempRefImageData = data;

            // Count the number of images for the addition of the image arrays
            _numberOfImagesForReferenceImageCreation++;
        }
    }
}
