/*
 * Polls one directory on a timer and hands each new file to the HandleNewFile callback on its own
 * thread, with at most ten files in progress at once. A file counts as in progress, matched by
 * name, from the moment it is handed over until it is no longer found in the directory. The
 * callback must therefore delete or move the file to free its slot. Start arms the timer, Pause
 * stops it and Dispose stops it for good; each tick checks these flags again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Threading;
using SolneDor.Base;

namespace SolneDor.VersatileApplicationBase.AVExport
{
    public class DirectoryWatcher : IDisposable
    {
        private const int MAXIMUM_JOBS_IN_PROGRESS = 10;
        private readonly IFileSystem _fileSystem;
        /// <summary>
        /// Logger for the <see cref="DirectoryWatcher"/>
        /// </summary>
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(DirectoryWatcher));
        private readonly IDirectoryInfo _dirInfo;
        private Timer _timer;
        /// <summary>
        /// Poll period in milliseconds: ten seconds from the end of one scan to the next tick.
        /// </summary>
        private long _timerInterval = 10000;
        private readonly object _filesInProgressLock = new object();
        protected virtual List<IFileInfo> FilesInProgress { get; } = new List<IFileInfo>();
        private bool _paused;
        private bool _disposed;

        public Action<IFileInfo> HandleNewFile;

        public DirectoryWatcher(string directory, IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
            _dirInfo    = _fileSystem.DirectoryInfo.New(directory);
            // The single-argument Timer constructor sets no due time, so nothing fires until Start
            // is called.
            _timer      = new Timer(OnTimerTick);
        }

        /// <summary>
        /// Stops the timer first so a long scan cannot overlap the next tick, then re-arms it at
        /// the end only if the watcher is neither paused nor disposed. A failure to create or list
        /// the directory is logged and retried one period later.
        /// </summary>
        private void OnTimerTick(Object state)
        {
            _timer?.Change(Timeout.Infinite, _timerInterval);

            if (_paused || _disposed)
                return;

            IFileInfo[] directoryFiles;
            try
            {
                if (!_dirInfo.Exists)
                    _dirInfo.Create();

                directoryFiles = _dirInfo.GetFiles();
            }
            catch (Exception e)
            {
                Log.Error("OnTimerTick", @" Exception occurred: " + e.Message);
                if (!_paused && !_disposed)
                    _timer?.Change(_timerInterval, _timerInterval);
                return;
            }
            IFileInfo[] filesInProgress;
            lock (_filesInProgressLock)
            {
                filesInProgress = FilesInProgress.ToArray();
            }
            CleanUpFilesInProgressList(filesInProgress);

            // Example: with an empty list and twelve files, the first ten are started one second
            // apart. The other two wait for a later tick, after some files have left the
            // directory.
            foreach (var file in directoryFiles)
            {
                if (CanHandleFile(file))
                {
                    BeginHandleFile(file);
                    Thread.Sleep(TimeSpan.FromSeconds(1));
                }
            }

            if (_paused || _disposed)
                return;

            _timer?.Change(_timerInterval, _timerInterval);
        }

        /// <summary>
        /// A file qualifies only if a callback is set, no in-progress file has the same name and
        /// fewer than ten files are in progress.
        /// </summary>
        private bool CanHandleFile(IFileSystemInfo newFile)
        {
            lock (_filesInProgressLock)
            {

                return HandleNewFile != null
                       && FilesInProgress.Exists(f => f.Name == newFile.Name) == false
                       && FilesInProgress.Count < MAXIMUM_JOBS_IN_PROGRESS;
            }
        }

        /// <summary>
        /// The handler thread starts before the file is added to the list; HandleNewFile is read
        /// when the thread runs, not when it is created.
        /// </summary>
        private void BeginHandleFile(IFileInfo newFile)
        {
            new Thread(() => HandleNewFile.Invoke(newFile)).Start();
            lock (_filesInProgressLock)
            {
                FilesInProgress.Add(newFile);
            }
        }

        /// <summary>
        /// Removes each snapshot entry whose file name no longer exists in the watched directory.
        /// Entries still present stay, and they keep blocking duplicates and counting toward the
        /// ten-file limit.
        /// </summary>
        protected void CleanUpFilesInProgressList(IEnumerable<IFileInfo> filesInProgress)
        {
            lock (_filesInProgressLock)                        // FilesInProgress could very well be changed between copying to an array and now. lock up!
            {
                foreach (var fileInfo in filesInProgress)
                {
                    if (_fileSystem.File.Exists(Path.Combine(_dirInfo.FullName, fileInfo.Name)))
                        continue;

                    FilesInProgress.Remove(fileInfo);
                }
            }
        }

        public void Start()
        {
            _paused = false;
            // Due time 0 runs the first scan at once; later scans follow the interval.
            _timer?.Change(0, _timerInterval);
        }

        /// <summary>
        /// A tick already running is not interrupted; it sees the flag and does not re-arm the
        /// timer.
        /// </summary>
        public void Pause()
        {
            _paused = true;
            if (_timer != null)
            {
                try
                {
                    _timer.Change(Timeout.Infinite, _timerInterval);
                }
                catch (ObjectDisposedException)
                {
                    Log.Debug("Pause", @"this.Timer.Change: ObjectDisposedException");
                }
                catch (Exception e)
                {
                    Log.Info("Pause", "this.Timer.Change: " + e.GetType().Name);
                }
            }
        }

        /// <summary>
        /// Only polling stops here; handler threads already started keep running.
        /// </summary>
        public void Dispose()
        {
            _disposed = true;
            if (_timer != null)
            {
                try
                {
                    _timer.Change(Timeout.Infinite, _timerInterval);
                    _timer.Dispose();
                }
                catch (ObjectDisposedException)
                {
                    Log.Debug("Pause", @"this.Timer.Change: ObjectDisposedException");
                }
                catch (Exception e)
                {
                    Log.Info("Pause", "this.Timer.Change: " + e.GetType().Name);
                }
            }
        }

        /// <summary>
        /// Deletes the given file
        /// </summary>
        public void DeleteFile(IFileSystemInfo file)
        {
            // Errors are logged and swallowed; the file then stays in the directory and keeps its
            // in-progress slot.
            try
            {
                file.Delete();
            }
            catch (Exception e)
            {
                Log.Error("DeleteFile", @" Exception occurred: " + e.Message);
            }
        }
    }
}
