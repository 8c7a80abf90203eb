/*
 * Wraps a custom media entry for WPF binding. The plain properties read and write straight through
 * to the wrapped entry, while PreviewName and PreviewImage are dependency properties that Refresh
 * fills in. Refresh, which the constructor also calls, runs on its own thread. It finds the cached
 * file for the entry's blob in the installation's custom media manager and loads that file as an
 * image. The preview accessors route each call from another thread onto the object's dispatcher.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.ConfigurationUI.ViewModels.CustomMedia
{
    public class CustomMediaEntryWrapper : DependencyObject
    {
        protected static readonly ILogger Log = LoggerFactory.GetLogger(typeof(CustomMediaEntryWrapper));

        /// <summary>
        /// Defaults to an empty string and is set from Name on each Refresh.
        /// </summary>
        public static readonly DependencyProperty PreviewNameProperty =
            DependencyProperty.Register("PreviewName", typeof(string),
                typeof(CustomMediaEntryWrapper), new UIPropertyMetadata(string.Empty));

        public static readonly DependencyProperty PreviewImageProperty =
            DependencyProperty.Register("PreviewImage", typeof(BitmapFrame),
                typeof(CustomMediaEntryWrapper), new UIPropertyMetadata(null));

      
        /// <summary>
        /// Names the installation whose custom media cache Refresh uses to resolve BlobID.
        /// </summary>
        public Guid InstallationID { get; private set; }
        public CustomMediaEntry CustomMediaEntry { get; private set; }

        public CustomMediaEntryWrapper(Guid installationID, CustomMediaEntry customMediaEntry)
        {
            InstallationID = installationID;
            CustomMediaEntry = customMediaEntry;
            // Each new wrapper starts loading its preview at once, so every construction starts a
            // thread.
            Refresh();
        }

        public BlobType MediaType
        {
            get { return CustomMediaEntry.MediaType; }
            set { CustomMediaEntry.MediaType = value; }
        }

        public long BlobID
        {
            get { return CustomMediaEntry.BlobID; }
            set { CustomMediaEntry.BlobID = value; }
        }

        public string Name
        {
            get { return CustomMediaEntry.Name; }
            set { CustomMediaEntry.Name = value; }
        }

        public long ChangeTimeStamp
        {
            get { return CustomMediaEntry.ChangeTimeStamp; }
            set { CustomMediaEntry.ChangeTimeStamp = value; }
        }

        public string OriginalName
        {
            get { return CustomMediaEntry.OriginalName; }
            set { CustomMediaEntry.OriginalName = value; }
        }

        public void Refresh()
        {
            // Runs off the calling thread, so Refresh returns before the preview is set, and the
            // preview setters below queue their writes to the dispatcher.
            Thread thread = new Thread(() =>
            {
                // Clearing first leaves an empty preview during a reload. These writes are queued
                // ahead of the new values, so they are applied before them.
                PreviewName = string.Empty;
                PreviewImage = null;
                Thread.Sleep(100);
                PreviewName = Name;

                string fullFilename;
                try
                {
                    // Any exception here, including one for an unknown installation, is logged and
                    // ends the thread. The preview name is then set but the image stays null.
                    fullFilename = InstallationManager.GetInstance().GetInstallation(InstallationID)
                        .CustomMediaManager.Cache.GetFullFilename(BlobID);
                }
                catch (Exception ex)
                {
                    Log.Warn(nameof(Refresh), $"Could not resolve custom icon file: {ex.Message}");
                    return;
                }
                // A blank filename leaves the image null and logs nothing.
                if (!string.IsNullOrWhiteSpace(fullFilename))
                {
                    try
                    {
                        // OnLoad reads the whole image into memory when the frame is created, not
                        // on first use.
                        PreviewImage = BitmapFrame.Create(new Uri(fullFilename), BitmapCreateOptions.None,
                            BitmapCacheOption.OnLoad);
                    }
                    catch (NotSupportedException nsex)
                    {
                        Log.Warn(nameof(Refresh), $"Not supported format for custom icon: {fullFilename} {nsex.Message}");
                    }
                    catch (Exception ex)
                    {
                        Log.Warn(nameof(Refresh), $"Could not load custom icon: {fullFilename} {ex.Message}");
                    }
                }
            });
            thread.Start();
        }

        public string PreviewName
        {
            get
            {
                // Off the dispatcher thread, the getter blocks on a synchronous Invoke and calls
                // itself again there, where CheckAccess passes.
                if (!Dispatcher.CheckAccess())
                {
                    return (string)Dispatcher.Invoke(new Func<string>(() => PreviewName));
                }
                return ((string)(GetValue(PreviewNameProperty)));
            }
            set
            {
                if (!Dispatcher.CheckAccess())
                {
                    // The setter only queues the write and returns, so a background read right
                    // after it may still return the old value.
                    Dispatcher.BeginInvoke(new Action(() => PreviewName = value));
                    return;
                }

                SetValue(PreviewNameProperty, value);
            }
        }
     
        public BitmapFrame PreviewImage
        {
            get
            {
                if (!Dispatcher.CheckAccess())
                {
                    return (BitmapFrame)Dispatcher.Invoke(new Func<BitmapFrame>(() => PreviewImage));
                }
                return ((BitmapFrame)(GetValue(PreviewImageProperty)));
            }
            set
            {
                // Uses the same dispatcher routing as PreviewName: a blocking read, and a queued
                // write that does not wait.
                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.BeginInvoke(new Action(() => PreviewImage = value));
                    return;
                }
                SetValue(PreviewImageProperty, value);
            }
        }
    }
}
