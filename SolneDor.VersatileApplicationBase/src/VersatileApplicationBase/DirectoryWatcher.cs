/*
 * Polls a directory on a thread-pool timer, hands every file found to HandleNewFile and deletes
 * the file afterwards. Start arms the timer to fire at once. Each tick disarms the timer while
 * scanning and re-arms it for the 10 second interval only if the watcher is neither paused nor
 * disposed, so scans never overlap.
 */
using System;
using System.IO;
using System.Threading;
using SolneDor.Base;

namespace SolneDor.VersatileApplicationBase
{
    public class DirectoryWatcher
    {
        private DirectoryInfo DirInfo;
        private Timer Timer;
        private bool Paused = false;
        private bool Disposed = false;
        private long TimerInterval = 10000;

        public Action<FileInfo> HandleNewFile;

        private static Logger Log = LoggerFactory.GetLogger(typeof(DirectoryWatcher));

        public DirectoryWatcher(string directory)
        {
            this.DirInfo = new DirectoryInfo(directory);
            // A timer created with only a callback starts disabled, so nothing is scanned until
            // Start is called.
            this.Timer = new Timer(new TimerCallback(OnTimerTick));
        }

        private void OnTimerTick(object state)
        {
            if (this.Timer != null)
            {
                // Disarms the timer before scanning so a slow handler cannot let the next tick run
                // alongside this one.
                this.Timer.Change(-1, this.TimerInterval);
            }

            if (this.Paused || this.Disposed)
            {
                return;
            }

            try
            {
                if (!this.DirInfo.Exists) // a soon as it exists we start watching
                {
                    // A missing directory is created rather than skipped, so later scans find it
                    // in place.
                    this.DirInfo.Create();
                }

                foreach (FileInfo fileInfo in this.DirInfo.GetFiles())
                {
                    // Without a handler, files are left untouched. With one, each file is deleted
                    // right after the handler returns. An exception from the handler jumps to the
                    // outer catch, which ends this scan and keeps that file for the next tick.
                    if (this.HandleNewFile != null)
                    {
                        this.HandleNewFile.Invoke(fileInfo);
                        try
                        {
                            fileInfo.Delete();
                        }
                        catch (Exception ex)
                        {
                            Log.Error("OnTimerTick", " Exception occured: " + ex.Message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("OnTimerTick", " Exception occured: " + ex.Message);
            }


            // Checked again because Pause or Dispose may have run during the scan; re-arming at
            // that point would undo them.
            if (this.Paused || this.Disposed)
            {
                return;
            }

            if (this.Timer != null)
            {
                this.Timer.Change(this.TimerInterval, this.TimerInterval);
            }
        }

        public void Start()
        {
            this.Paused = false;
            if (this.Timer != null)
            {
                this.Timer.Change(0, this.TimerInterval);
            }
        }

        public void Pause()
        {
            this.Paused = true;
            if (this.Timer != null)
            {
                try
                {
                    this.Timer.Change(-1, this.TimerInterval);
                }
                catch (ObjectDisposedException)
                {
                    Log.Debug("Pause", "this.Timer.Change: ObjectDisposedException");
                }
                catch (Exception ex)
                {
                    Log.Info("Pause", "this.Timer.Change: " + ex.GetType().Name);
                }
            }
        }


        public void Dispose()
        {
            this.Disposed = true;
            if (this.Timer != null)
            {
                try
                {
                    this.Timer.Change(-1, this.TimerInterval);
                    this.Timer.Dispose();
                }
                catch (ObjectDisposedException)
                {
                    Log.Debug("Pause", "this.Timer.Change: ObjectDisposedException");
                }
                catch (Exception ex)
                {
                    Log.Info("Pause", "this.Timer.Change: " + ex.GetType().Name);
                }
            }
        }
    }
}
