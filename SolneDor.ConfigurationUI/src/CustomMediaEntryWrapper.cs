/*
 * Exposes a custom media entry to WPF data binding. Five properties pass straight through to the
 * wrapped entry, and two dependency properties hold a preview name and a decoded preview image.
 * The constructor calls Refresh, which fills the previews on a new thread by resolving the blob's
 * file through the installation's custom media cache and loading it with BitmapFrame. That thread
 * is not the dispatcher thread, so the preview accessors read synchronously through Invoke and
 * write asynchronously through BeginInvoke.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;

using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Base;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Simple Wrapper for the CustomMediaEntry to support Databinding.
    /// </summary>
    public class CustomMediaEntryWrapper : DependencyObject
    {
        /// <summary>
        /// Logger
        /// </summary>
        protected static readonly Logger Log = LoggerFactory.GetLogger(typeof(CustomMediaEntryWrapper));

        /// <summary>
        /// Set once in the constructor; Refresh uses it to find the installation whose media cache
        /// holds the file.
        /// </summary>
        public Guid InstallationID
        {
            get;
            private set;
        }

        /// <summary>
        /// Every pass-through property reads and writes this entry, and only the constructor
        /// assigns it.
        /// </summary>
        public CustomMediaEntry CustomMediaEntry
        {
            get;
            private set;
        }

        public CustomMediaEntryWrapper(Guid installationID, CustomMediaEntry customMediaEntry)
        {
            this.InstallationID = installationID;
            this.CustomMediaEntry = customMediaEntry;
            // Starts the first preview load; the constructor returns before the name or image has
            // been filled.
            this.Refresh();
        }

        public BlobType MediaType
        {
            get
            {
                return this.CustomMediaEntry.MediaType;
            }
            set
            {
                this.CustomMediaEntry.MediaType = value;
            }
        }

        /// <summary>
        /// Refresh uses this key to look up the cached file, but changing it does not reload the
        /// preview until Refresh is called again.
        /// </summary>
        public long BlobID
        {
            get
            {
                return this.CustomMediaEntry.BlobID;
            }
            set
            {
                this.CustomMediaEntry.BlobID = value;
            }
        }

        public string Name
        {
            get
            {
                return this.CustomMediaEntry.Name;
            }
            set
            {
                this.CustomMediaEntry.Name = value;
            }
        }

        public long ChangeTimeStamp
        {
            get
            {
                return this.CustomMediaEntry.ChangeTimeStamp;
            }
            set
            {
                this.CustomMediaEntry.ChangeTimeStamp = value;
            }
        }

        public String OriginalName
        {
            get
            {
                return this.CustomMediaEntry.OriginalName;
            }
            set
            {
                this.CustomMediaEntry.OriginalName = value;
            }
        }

        /// <summary>
        /// Each call starts a new thread and returns at once; nothing waits for or stops a thread
        /// started by an earlier call.
        /// </summary>
        public void Refresh()
        {
            var thread = new Thread(() =>
            {
                // Queues empty values first, so bound views show a blank preview while the new one
                // loads.
                this.PreviewName = String.Empty;
                this.PreviewImage = null;

                // Waits 100 ms after queuing the cleared values before queuing the new name.
                Thread.Sleep(100);
                this.PreviewName = this.Name;

                // Throws if the installation or its media manager is not found; the exception is
                // logged and the preview image stays null.
                string fileName;
                try
                {
                    fileName = InstallationManager.GetInstance()
                                                  .GetInstallation(this.InstallationID)
                                                  .CustomMediaManager
                                                  .Cache.GetFullFilename(this.BlobID);
                }
                catch (Exception ex)
                {
                    Log.Warn("Refresh", "Could not resolve custom icon file: " + ex.Message);
                    // On failure PreviewName keeps the entry's name and PreviewImage stays null.
                    return;
                }
                // An empty or whitespace file name leaves the image null and writes no log entry.
                if (!string.IsNullOrWhiteSpace(fileName))
                {
                    try
                    {
                        // OnLoad decodes the whole file during Create, so the image does not
                        // depend on the file after this call.
                        this.PreviewImage = BitmapFrame.Create(new Uri(fileName),
                                                               BitmapCreateOptions.None,
                                                               BitmapCacheOption.OnLoad);
                    }
                    catch (NotSupportedException ex)
                    {
                        // Format errors are logged here; a missing file or a bad path is logged
                        // below.
                        Log.Warn("Refresh", "Not supported format for custom icon: " + fileName + " " + ex.Message);
                    }
                    catch (Exception ex)
                    {
                        Log.Warn("Refresh", "Could not load custom icon: " + fileName + " " + ex.Message);
                    }
                }
            });

            // A new Thread is a foreground thread by default, so it can keep the process alive
            // until it finishes.
            thread.Start();
        }

        #region Dependency Property PreviewName

        public static readonly DependencyProperty PreviewNameProperty
            = DependencyProperty.Register("PreviewName",
                                          typeof(String),
                                          typeof(CustomMediaEntryWrapper),
                                          new UIPropertyMetadata(string.Empty));

        public string PreviewName
        {
            get
            {
                // CheckAccess is false off the dispatcher thread; Invoke blocks until the
                // dispatcher thread reads the value.
                if (!this.CheckAccess())
                    return (string)this.Dispatcher.Invoke(new Func<string>(() => PreviewName));

                return (string)GetValue(CustomMediaEntryWrapper.PreviewNameProperty);
            }
            set
            {
                if (!this.CheckAccess())
                {
                    // BeginInvoke returns before the value is stored, so a read right after this
                    // from the same thread can still return the old value.
                    this.Dispatcher.BeginInvoke(new Action(() => PreviewName = value));
                    return;
                }

                SetValue(CustomMediaEntryWrapper.PreviewNameProperty, value);
            }
        }
        #endregion

        #region PreviewImage Property

        public static readonly DependencyProperty PreviewImageProperty
            = DependencyProperty.Register("PreviewImage",
                                          typeof(BitmapFrame),
                                          typeof(CustomMediaEntryWrapper),
                                          new UIPropertyMetadata(null));

        public System.Windows.Media.Imaging.BitmapFrame PreviewImage
        {
            get
            {
                // Off the dispatcher thread this read blocks in the same way as the PreviewName
                // getter.
                if (!this.CheckAccess())
                    return (System.Windows.Media.Imaging.BitmapFrame)this.Dispatcher.Invoke(new Func<BitmapFrame>(() => PreviewImage));

                return (System.Windows.Media.Imaging.BitmapFrame)GetValue(CustomMediaEntryWrapper.PreviewImageProperty);
            }
            set
            {
                if (!this.CheckAccess())
                {
                    // The value is queued and stored later on the dispatcher thread.
                    this.Dispatcher.BeginInvoke(new Action(() => PreviewImage = value));
                    return;
                }

                SetValue(CustomMediaEntryWrapper.PreviewImageProperty, value);
            }
        }
        #endregion
    }
}
