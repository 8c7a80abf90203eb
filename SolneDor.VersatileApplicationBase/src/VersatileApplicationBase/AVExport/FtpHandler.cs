/*
 * Uploads exported files by FTP to a primary server, falls back to an optional secondary server,
 * and retries failed jobs until one hour after each job was created. StartJob only queues a job. A
 * one-second timer moves one new job per tick into the in-progress list and runs HandleJob. Failed
 * jobs go to a failed queue, which a one-minute timer drains in full. After a successful upload,
 * an automated-export event is announced on a background task. The in-progress list is also the
 * lock for all three collections, and jobs are matched by LocalSubDirectory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using SolneDor.BusinessLogic;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEvents;

namespace SolneDor.VersatileApplicationBase.AVExport
{
    internal class FtpHandler : IDisposable
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(FtpHandler));

        private readonly TimeSpan _processingNewJobsTimerInterval = TimeSpan.FromSeconds(1);
        private readonly TimeSpan _processingFailedJobsTimerInterval = TimeSpan.FromMinutes(1);
        /// <summary>
        /// Once a job is older than this, HandleJob finishes it without uploading and leaves
        /// JobSuccessful unchanged.
        /// </summary>
        private readonly TimeSpan _timeBeforeGiveUp = TimeSpan.FromHours(1);

        private Guid _installationID;
        /// <summary>
        /// Doubles as the lock object guarding this list and both queues.
        /// </summary>
        private readonly List<FtpJob> _jobsInProgrss;
        private readonly Queue<FtpJob> _newJobsQueue;
        readonly Timer _processingNewJobsTimer;
        private readonly Queue<FtpJob> _failedJobsQueue;
        readonly Timer _processingFailedJobsTimer;
        private readonly AvExportConfiguration _configuration;
        private readonly FtpConfiguration _primaryConf;
        private readonly FtpConfiguration _secondaryConf;

        public FtpHandler(AvExportConfiguration conf)
        {
            // ServicePointManager is static, so this callback replaces certificate validation for
            // every request in the process, not just the FTP uploads.
            ServicePointManager.ServerCertificateValidationCallback = MyCertificateValidation;
            _jobsInProgrss = new List<FtpJob>();
            _newJobsQueue = new Queue<FtpJob>();
            _failedJobsQueue = new Queue<FtpJob>();

            _configuration = conf;
            _primaryConf = conf.GetPrimaryFtpConfiguration();
            _secondaryConf = conf.GetSecondaryFtpConfiguration();

            _processingNewJobsTimer = new Timer(OnTimerElapsed);
            // First tick after one second, then every second.
            _processingNewJobsTimer.Change(_processingNewJobsTimerInterval, _processingNewJobsTimerInterval);

            _processingFailedJobsTimer = new Timer(OnTimerElapsedFailedJobs);
            _processingFailedJobsTimer.Change(_processingFailedJobsTimerInterval, _processingFailedJobsTimerInterval);
        }

        public void Dispose()
        {
            _processingNewJobsTimer.Dispose();
            _processingFailedJobsTimer.Dispose();
        }


        /// <summary>
        /// Drains the whole failed queue at once; when the queue is empty the timer keeps running
        /// and checks again next minute.
        /// </summary>
        private void OnTimerElapsedFailedJobs(object state)
        {
            if (_failedJobsQueue.Count <= 0)
            {
                return;
            }

            // Stops the timer so a new tick cannot overlap uploads that take longer than the
            // interval.
            _processingFailedJobsTimer.Change(-1, -1);

            List<FtpJob> failedJobs;
            lock (_jobsInProgrss)
            {
                failedJobs = Enumerable.Range(0, _failedJobsQueue.Count).Select(i => _failedJobsQueue.Dequeue()).ToList();
                Log.Info("OnTimerElapsed", $"Retry {failedJobs.Count} FTP job(s) to upload.");
                _jobsInProgrss.AddRange(failedJobs);
            }
            // Runs outside the lock so StartJob and IsJobInAnyQueue are not blocked during
            // uploads; jobs that fail again are re-queued for the next tick.
            failedJobs.ForEach(HandleJob);

            try
            {
                _processingFailedJobsTimer.Change(_processingFailedJobsTimerInterval, _processingFailedJobsTimerInterval);
            }
            catch (ObjectDisposedException)
            {
                // The handler was disposed while the jobs ran; there is no timer to rearm.
            }
        }

        /// <summary>
        /// Handles at most one new job per tick, so five queued jobs take at least five seconds to
        /// start.
        /// </summary>
        void OnTimerElapsed(object state)
        {
            _processingNewJobsTimer.Change(-1, -1);

            if (_newJobsQueue.Count > 0)
            {
                FtpJob job;
                lock (_jobsInProgrss)
                {
                    job = _newJobsQueue.Dequeue();
                    _jobsInProgrss.Add(job);
                }
                HandleJob(job);
            }

            try
            {
                _processingNewJobsTimer.Change(_processingNewJobsTimerInterval, _processingNewJobsTimerInterval);
            }
            catch (ObjectDisposedException)
            {
                // The handler was disposed while the job ran; there is no timer to rearm.
            }
        }

        /// <summary>
        /// Accepts a server certificate only when SslPolicyErrors reports no problem at all.
        /// </summary>
        private bool MyCertificateValidation(object sender, X509Certificate cert, X509Chain chain, SslPolicyErrors errors)
        {
            return errors == SslPolicyErrors.None;
        }

        public void SetInstallationID(Guid newInstallationID)
        {
            _installationID = newInstallationID;
        }

        /// <summary>
        /// Only queues the job; the new-jobs timer picks it up on a later tick.
        /// </summary>
        public void StartJob(FtpJob job)
        {
            lock (_jobsInProgrss)
            {
                _newJobsQueue.Enqueue(job);
            }
        }

        /// <summary>
        /// The &amp;= does not short-circuit, so every file is tried even after a failure; results
        /// true, false, true give false, and an empty list gives true.
        /// </summary>
        private bool UploadFiles(FtpConfiguration ftpConfiguration, List<string> uploadFileList)
        {
            var uploadSuccessful = true;
            uploadFileList.ForEach(file =>
            {
                var fileUploadSuccessful = UploadFile(ftpConfiguration, file);
                uploadSuccessful &= fileUploadSuccessful;
            });
            return uploadSuccessful;
        }

        private bool UploadFile(FtpConfiguration ftpConfiguration, string fullFileName)
        {
            bool result;
            try
            {
                var file = new FileInfo(fullFileName);
                var uri = "ftp://" + ftpConfiguration.Host + ":" + ftpConfiguration.Port + "/" + file.Name;
                Log.Info("UploadFile", "Start ftp upload to " + uri);
                var req = (FtpWebRequest)WebRequest.Create(uri);
                req.KeepAlive = false;
                req.UseBinary = true;
                req.Credentials = new NetworkCredential(ftpConfiguration.User, ftpConfiguration.Pass);
                req.Method = WebRequestMethods.Ftp.UploadFile;
                req.EnableSsl = ftpConfiguration.FtpOverSSL;
                // Passive mode unless the configuration asks for active FTP.
                req.UsePassive = !_configuration.UseActiveFtp;

                // The body must be written before GetResponse, which completes the transfer and
                // returns the server's reply.
                CopyFileToFtpStream(fullFileName, req);

                var response = (FtpWebResponse)req.GetResponse();
                if (response.StatusCode.Equals(FtpStatusCode.ClosingData))
                {
                    result = true;
                }
                else
                {
                    result = false;
                    Log.Error("UploadFile", $"Ftp upload failed: {response.StatusDescription} ({response.StatusCode})");
                }
                response.Close();
            }
            catch (WebException ex)
            {
                result = false;
                Log.Error("UploadFile", $"Ftp upload failed: {ex.Message} ({ex.Status})");
            }
            catch (Exception ex)
            {
                result = false;
                Log.Error("UploadFile", "Ftp upload failed: " + ex.Message + " (" + ex.Source + ")");
            }
            return result;
        }

        /// <summary>
        /// Order: lifetime check, file list, primary server, secondary server, failed queue.
        /// </summary>
        private void HandleJob(FtpJob job)
        {
            if (!CheckJobLifeTime(job))
            {
                JobFinished(job);
                return;
            }

            var filesToUpload = BuildUploadFileList(job);
            // BuildUploadFileList has already finished the job when the directory is missing.
            if (job.JobDone)
            {
                return;
            }

            // An existing but empty directory gives an empty list, which counts as a successful
            // upload.
            if (UploadFiles(_primaryConf, filesToUpload))
            {
                job.JobSuccessful = true;
                JobFinished(job);
                AnnounceEvent(job, _primaryConf);
                return;
            }

            // The secondary is tried only after the primary fails, and it receives the whole list
            // again, including files the primary accepted.
            if (_secondaryConf.Enabled && UploadFiles(_secondaryConf, filesToUpload))
            {
                job.JobSuccessful = true;
                JobFinished(job);
                AnnounceEvent(job, _secondaryConf);
                return;
            }

            // The job stays in the in-progress list while it waits in the failed queue.
            Log.Info("UploadFiles", "Some files upload failed, put job back to the queue.");
            lock (_jobsInProgrss)
            {
                _failedJobsQueue.Enqueue(job);
            }
        }

        /// <summary>
        /// A non-empty FullFilename takes precedence. Otherwise the list holds every file directly
        /// inside root plus sub directory; subfolders are not included.
        /// </summary>
        private List<string> BuildUploadFileList(FtpJob job)
        {
            var fileList = new List<string>();
            if (!string.IsNullOrEmpty(job.FullFilename))
            {
                fileList.Add(job.FullFilename);
            }
            else
            {
                var directory = new DirectoryInfo(FileUtils.CombinePath(job.LocalRootDirectory, job.LocalSubDirectory));
                if (!directory.Exists)
                {
                    job.JobSuccessful = false;
                    JobFinished(job);
                    return fileList;
                }
                fileList.AddRange(directory.GetFiles().Select(fi => fi.FullName));
            }

            return fileList;
        }

        /// <summary>
        /// The callback runs before removal. RemoveAll drops every in-progress entry with the same
        /// LocalSubDirectory, including copies added by earlier retries and other jobs sharing that
        /// value.
        /// </summary>
        private void JobFinished(FtpJob job)
        {
            job.JobDone = true;
            job.FinishedAction?.Invoke();
            lock (_jobsInProgrss)
            {
                _jobsInProgrss.RemoveAll(j => j.LocalSubDirectory == job.LocalSubDirectory);
            }
        }

        private bool CheckJobLifeTime(FtpJob job)
        {
            // Local time. A job created at 10:00 is still live at 10:59 and given up from 11:00.
            return DateTime.Now < (job.CreatedTime + _timeBeforeGiveUp);
        }

        private static void CopyFileToFtpStream(string fullFileName, FtpWebRequest req)
        {
            var fileInfo = new FileInfo(fullFileName);
            using (var sourceStream = fileInfo.OpenRead())
            {
                // Integer division, so a 1500-byte file logs as 1 kb.
                Log.Info("CopyFileToFtpStream", $"FileSize: {sourceStream.Length / 1024} kb");
                using (var targetStream = req.GetRequestStream())
                {
                    sourceStream.CopyTo(targetStream);
                }
            }
        }

        /// <summary>
        /// The event ID is taken synchronously from the repository's NextId. Only the announcement
        /// runs on a separate task, so the timer thread does not wait for it.
        /// </summary>
        private void AnnounceEvent(FtpJob job, FtpConfiguration ftpConfiguration)
        {
            var e = new VideoSourceAutomatedExport
            {
                InstallationID = _installationID,
                EventID = ((IEntityRepository)InstallationManager.GetInstance().GetInstallation(_installationID).EntityAgent).NextId,
                SourceID = job.VideoSourceID,
                Time = DateTime.Now,
                VideoSourceName = job.VideoSourceName,
                MediaTimeStart = job.MediaTimeStart,
                MediaTimeStop = job.MediaTimeStop,
                ExportTarget = ftpConfiguration.Host
            };

            var task = new Task(() =>
            {
                InstallationManager.GetInstance().GetInstallation(_installationID).EventAgent.Announce(e);
            });
            task.Start();
        }

        /// <summary>
        /// Failed jobs are not checked in their queue directly, but they are still found because
        /// they remain in the in-progress list.
        /// </summary>
        public bool IsJobInAnyQueue(FtpJob ftpJob)
        {
            lock (_jobsInProgrss)
            {
                return _jobsInProgrss.Any(j => j.LocalSubDirectory == ftpJob.LocalSubDirectory)
                       || _newJobsQueue.Any(j => j.LocalSubDirectory == ftpJob.LocalSubDirectory);
            }
        }
    }
}
