/*
 * Uploads queued files over FTP on its own background thread, trying the primary target first and
 * the secondary one only for files the primary did not take. The constructor installs a
 * process-wide certificate callback, snapshots both targets from the configuration and starts the
 * worker. StartJob enqueues under a lock, and the worker dequeues under the same lock, sleeping
 * one second when idle. For each job it collects the files, uploads each one in 1 MB chunks,
 * announces one export event per target that received at least one file, and sets JobDone.
 */
using System;
using System.Threading;
using System.Net;
using System.Collections.Generic;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Security.Authentication;
using System.IO;
using System.Security.Permissions;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.HeavyweightEvents;
using System.Threading.Tasks;
using SolneDor.Base;

namespace SolneDor.VersatileApplicationBase
{
    class FtpHandler
    {
        private const string CLASS = "FtpHandler";

        private Guid InstallationID;
        private Queue<FtpJob> Jobs;
        public bool JobRunning { get; private set; }
        private static readonly SolneDor.Base.Logger Log = SolneDor.Base.LoggerFactory.GetLogger(typeof(FtpHandler));
        private FtpConfiguration _primaryConf = new FtpConfiguration();
        private FtpConfiguration _secondaryConf = new FtpConfiguration();
        private AvExportConfiguration _configuration;

        public FtpHandler(AvExportConfiguration conf)
        {
            // ServicePointManager is static, so this callback replaces certificate validation for
            // every request in the process, not only for this handler's uploads.
            ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(MyCertificateValidation);

            this.Jobs = new Queue<FtpJob>();
            this.JobRunning = false;
            this._configuration = conf;
            // The targets are copied once here, with decrypted passwords, so later changes to the
            // configuration's FTP settings do not reach this handler. UseActiveFtp, however, is
            // still read from _configuration on each upload.
            this._primaryConf = conf.GetPrimaryFtpConfiguration();
            this._secondaryConf = conf.GetSecondaryFtpConfiguration();
            Thread Thread = new Thread(Run);
            Thread.Name = "FTP Handler";
            Thread.IsBackground = true;
            Thread.Start();

        }

        /// <summary>
        /// Accepts a server certificate only when no SSL policy errors were reported.
        /// </summary>
        private bool MyCertificateValidation(Object sender, X509Certificate cert, X509Chain chain, SslPolicyErrors errors)
        {
            return errors == SslPolicyErrors.None;
        }

        public void SetInstallationID(Guid installationID)
        {
            this.InstallationID = installationID;
        }

        public void StartJob(FtpJob job)
        {
            lock (this.Jobs)
            {
                this.Jobs.Enqueue(job);
            }
        }

        private void Run()
        {
            while (true)
            {
                FtpJob nextJob = null;
                lock (this.Jobs)
                {
                    if (this.Jobs.Count > 0)
                    {
                        nextJob = this.Jobs.Dequeue();
                    }
                }
                if (nextJob != null)
                {
                    this.HandleJob(nextJob);
                }
                else
                {
                    System.Threading.Thread.Sleep(1000);
                }
            }
        }

        /// <summary>
        /// Uploads one file to one target and reports success as a bool instead of throwing; a
        /// WebException or any other exception is logged and yields false.
        /// </summary>
        private bool HandleJob(FtpConfiguration conf, string fullFileName)
        {
            string SOURCE = "[FtpHandler.handleJob]";
            bool jobSuccessful = false;

            try
            {
                // create FTP-Request
                FileInfo fi = new FileInfo(fullFileName);
                string ftpPath = null;
                ftpPath = string.Format("ftp://{0}:{1}/{2}", conf.Host, conf.Port, fi.Name);

                Log.Info(SOURCE, string.Format("Start ftp upload to {0}", ftpPath));

                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(ftpPath);
                request.KeepAlive = false;
                request.UseBinary = true;
                request.Credentials = new NetworkCredential(conf.User, conf.Pass);
                request.Method = "STOR";
                request.EnableSsl = conf.FtpOverSSL;
                // Uses passive mode unless active FTP is configured.
                request.UsePassive = !_configuration.UseActiveFtp;

                // Read File
                FileInfo fileInf = new FileInfo(fullFileName);
                long fileLength = fileInf.Length;
                

                Log.Info(SOURCE, string.Format("Filesize: {0} kb", fileLength / 1024));

                long dataRead = 0;
                int ret = 0;

                // if using heap memory, 20MB may not be available and we run out of memory
                byte[] chunk = new byte[1024 * 1024]; // 1MB...max 20

                using (FileStream fs = fileInf.OpenRead())
                {
                    // Perform the data transfer without logging
                    using (Stream rs = request.GetRequestStream())
                    {
                        // Copies until the bytes read reach the file length or a read returns 0;
                        // for example, a 2.5 MB file takes reads of 1 MB, 1 MB and 0.5 MB.
                        while (dataRead < fileLength)
                        {
                            ret = fs.Read(chunk, 0, chunk.Length);
                            if (ret == 0)
                            {
                                // upload finished during last read operation due to file size mod chunksize != 0
                                break;
                            }
                            dataRead += ret;

                            //upload to ftp 1 MB chucks
                            rs.Write(chunk, 0, ret);
                            rs.Flush();
                        }
                    }
                }

                // The response is fetched after the request stream is closed. Only status
                // ClosingData (226) counts as success, and error replies arrive as a WebException
                // caught below.
                FtpWebResponse response = (FtpWebResponse)request.GetResponse();                

                if (response.StatusCode.Equals(FtpStatusCode.ClosingData))
                {
                    jobSuccessful = true;
                }
                else
                {
                    jobSuccessful = false;
                    Log.Error(SOURCE, string.Format("Ftp upload failed: {0} ({1})", response.StatusDescription, response.StatusCode));
                }

                response.Close();
            }
            catch (WebException ex)
            {
                jobSuccessful = false;
                Log.Error(SOURCE, string.Format("Ftp upload failed: {0} ({1})", ex.Message, ex.Status));
            }
            catch (Exception ex)
            {
                jobSuccessful = false;
                Log.Error(SOURCE, string.Format("Ftp upload failed: {0} ({1})", ex.Message, ex.Source));
            }
            return jobSuccessful;
        }

        /// <summary>
        /// Decides which files a job sends and how the two targets share them, then records the
        /// outcome on the job.
        /// </summary>
        private void HandleJob(FtpJob job)
        {
            JobRunning = true;
            List<string> filesToUpload = new List<string>();

            //Upload the desired file otherwise upload all files in dir
            if (!string.IsNullOrEmpty(job.FullFilename))
            {
                filesToUpload.Add(job.FullFilename);
            }
            else
            {
                try
                {
                    // Only files directly in the combined directory are taken, not those in
                    // subdirectories. If the directory cannot be read, the job finishes at once as
                    // failed.
                    DirectoryInfo dirInfo = new DirectoryInfo(SolneDor.Base.FileUtils.CombinePath(job.LocalRootDirectory, job.LocalSubDirectory));
                    foreach (FileInfo fi in dirInfo.GetFiles())
                    {
                        filesToUpload.Add(fi.FullName);
                    }
                }
                catch (Exception ex)
                {
                    Log.Error("[FtpHandler.handleJob]", string.Format("Reading local directory failed: {0}", ex.Message));
                    job.JobSuccessful = false;
                    this.JobRunning = false;
                    job.JobDone = true;
                    return;
                }
            }

            // JobSuccessful starts true and is ANDed with each file's final result, so an empty
            // directory counts as a success and sends no event. For example, with files a and b: a
            // succeeds on the primary, and b fails there but succeeds on the secondary. The job
            // then succeeds and both flags are set, so two events follow.
            job.JobSuccessful = true;
            bool primarySuccess = false, secondarySuccess= false;
            foreach(string file in filesToUpload)
            {
                bool success = HandleJob(_primaryConf, file);
                primarySuccess |= success;

                // The secondary is tried only when it has a host and the primary upload of this
                // file failed, so a file is never sent to both targets.
                if(_secondaryConf.Enabled && !success)
                {
                    success = HandleJob(_secondaryConf, file);
                    secondarySuccess |= success;
                }
                
                job.JobSuccessful &= success;
            }
            
            // DB log
            if (primarySuccess)
            {
                // Announces one event per target rather than per file, with the target's host as
                // ExportTarget and the job's whole media time range.
                VideoSourceAutomatedExport args = new VideoSourceAutomatedExport();
                args.InstallationID = this.InstallationID;
                args.EventID = InstallationManager.GetInstance().GetInstallation(InstallationID).EntityAgent.NextId;
                args.SourceID = job.VideoSourceID;
                args.Time = DateTime.Now;
                args.VideoSourceName = job.VideoSourceName;
                args.MediaTimeStart = job.MediaTimeStart;
                args.MediaTimeStop = job.MediaTimeStop;
                args.ExportTarget = _primaryConf.Host;
                Task ftpReportTask = new Task(() => { InstallationManager.GetInstance().GetInstallation(InstallationID).EventAgent.Announce(args); });
                ftpReportTask.Start();
            }

            if(secondarySuccess)
            {
                VideoSourceAutomatedExport args = new VideoSourceAutomatedExport();
                args.InstallationID = this.InstallationID;
                args.EventID = InstallationManager.GetInstance().GetInstallation(InstallationID).EntityAgent.NextId;
                args.SourceID = job.VideoSourceID;
                args.Time = DateTime.Now;
                args.VideoSourceName = job.VideoSourceName;
                args.MediaTimeStart = job.MediaTimeStart;
                args.MediaTimeStop = job.MediaTimeStop;
                args.ExportTarget = _secondaryConf.Host;
                Task ftpReportTask = new Task(() => { InstallationManager.GetInstance().GetInstallation(InstallationID).EventAgent.Announce(args); });
                ftpReportTask.Start();
            }

            // Reached once the event tasks have been started, without waiting for them to finish.
            this.JobRunning = false;
            job.JobDone = true;
        }
    }
}
