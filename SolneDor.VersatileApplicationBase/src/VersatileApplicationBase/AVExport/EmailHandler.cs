/*
 * Sends export emails from a queue on one background thread that the constructor starts. StartJob
 * enqueues a job under a lock, and Run polls the queue once a second and hands each job to
 * HandleJob, so jobs are sent one after another in arrival order. HandleJob builds the message
 * with recipients, sender, subject, body and file attachments. It announces an automated export
 * event for the installation set through SetInstallationID, then sends over SMTP and records the
 * result on the job. Every handled job ends with JobDone set, whatever happened.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.HeavyweightEvents;

namespace SolneDor.VersatileApplicationBase.AVExport
{
    internal class EmailHandler
    {
        private readonly ILogger _log = LoggerFactory.GetLogger(typeof(EmailHandler));
        private const string CLASS = "EmailHandler";
        
        protected string GetName() { return CLASS; }
                
        #region member
        private Queue<EmailJob> _jobs;
        /// <summary>
        /// True only while HandleJob is working on a job; it is set and cleared on the worker
        /// thread without locking.
        /// </summary>
        public bool JobRunning { get; private set; }
        /// <summary>
        /// Each HandleJob call reads this id to find the installation for event reporting, so it
        /// should be set before jobs are queued.
        /// </summary>
        private Guid _installationID;

        /// <summary>
        /// Returns the same configured user name and password for any host, port and authentication
        /// type that SmtpClient asks about.
        /// </summary>
        internal class CredentialProvider : ICredentialsByHost
        {
            private readonly string _user;
            private readonly string _pass;

            internal CredentialProvider(string user, string pass)
            {
                _user = user;
                _pass = pass;
            }
            
            NetworkCredential ICredentialsByHost.GetCredential(string host, int port, string authenticationType)
            {
                return new NetworkCredential(_user, _pass);
            }
        }

        #endregion

        #region Construction / Destruction

        /// <summary>
        /// The worker is a background thread, so it does not keep the process alive; its loop never
        /// exits on its own.
        /// </summary>
        public EmailHandler()
        {
            _jobs = new Queue<EmailJob>();
            JobRunning = false;
            Thread thread = new Thread(Run);
            thread.Name = "Email Handler";
            thread.IsBackground = true;
            thread.Start();
        }
        #endregion

        #region interface

        /// <summary>
        /// Returns at once; the job runs later on the worker thread, and its JobDone and
        /// JobSuccessful fields show the result.
        /// </summary>
        public void StartJob(EmailJob job)
        {
            lock (_jobs)
            {
                _jobs.Enqueue(job);
            }
        }

        public void SetInstallationID(Guid newInstallationID)
        {
            _installationID = newInstallationID;
        }
        #endregion


        #region private
        /// <summary>
        /// Dequeues under the lock but handles the job outside it, so StartJob is not blocked while
        /// an email is sent. An empty queue costs a one-second sleep.
        /// </summary>
        private void Run()
        {
            while (true)
            {
                EmailJob job = null;
                lock (_jobs)
                {
                    if (_jobs.Count > 0)
                    {
                        job = _jobs.Dequeue();
                    }
                }
                if (job != null)
                {
                    HandleJob(job);
                }
                else
                {
                    Thread.Sleep(1000);
                }
            }
        }

        /// <summary>
        /// JobSuccessful starts false and becomes true only after smtp.Send returns. A null
        /// SmtpConfiguration or a disabled server sends nothing. An exception outside the send,
        /// such as a missing attachment file, is logged by the outer catch. The finally block
        /// clears JobRunning and sets JobDone on every path.
        /// </summary>
        private void HandleJob(EmailJob job)
        {
            const string METHOD = "[EmailHandler.handleJob]";

            JobRunning = true;
            job.JobSuccessful = false;

            try
            {
                if (job.SmtpConfiguration != null)
                {
                    if (!job.SmtpConfiguration.Enabled)
                    {
                        _log.Error(METHOD, " Smtp server not enabled in SolneDor configuration");
                        job.JobSuccessful = false;
                    }
                    else
                    {
                        using (MailMessage mail = new MailMessage())
                        {

                            StringBuilder recipientString = new StringBuilder();
                            int count = 0;
                            // Every recipient goes into the comma-separated list used for the
                            // export event, even one that the To collection rejects; a rejected
                            // recipient is only logged and left off the mail.
                            foreach (string recipient in job.Recipients)
                            {
                                if (count > 0)
                                {
                                    recipientString.Append(",");
                                }
                                recipientString.Append(recipient);
                                count++;
                                try
                                {
                                    mail.To.Add(recipient);
                                }
                                catch (Exception e)
                                {
                                    _log.Warn("HandleJob", "Couldn't add recipient: " + recipient);
                                    _log.Warn("HandleJob", e.ToString());
                                }
                            }
                            // GetSenderAddress can still throw, for example when MailAddress
                            // rejects a two-part sender or Sender is null; the mail then uses the
                            // fixed fallback sender.
                            try
                            {
                                mail.From = GetSenderAddress(job.SmtpConfiguration);
                            }
                            catch (Exception e)
                            {
                                _log.Error("HandleJob", "Wrong sender address provided. The \"from\" field will not be used");
                                _log.Error("HandleJob", e.ToString());
                                _log.Warn("GetSenderAddress", @"Setting the email address to : email@address.info");
                                mail.From = new MailAddress("email@address.info");
                            }
                            mail.Subject = job.Subject;
                            mail.Body = job.Body;

                            // size adds up the attachment lengths in bytes only for the log line,
                            // which shows whole kilobytes: 3,000 bytes logs as 2kb.
                            long size = 0;
                            foreach (string file in job.FullFilenames)
                            {
                                size += new FileInfo(file).Length;
                                Attachment attachment = new Attachment(file);
                                mail.Attachments.Add(attachment);
                            }
                            using (SmtpClient smtp = new SmtpClient(job.SmtpConfiguration.Server, job.SmtpConfiguration.Port))
                            {
                                // Without a configured user, the process's default network
                                // credentials are used; otherwise CredentialProvider supplies the
                                // configured user name and password.
                                if (String.IsNullOrEmpty(job.SmtpConfiguration.User))
                                {
                                    smtp.Credentials = CredentialCache.DefaultNetworkCredentials;
                                }
                                else
                                {
                                    smtp.Credentials = new CredentialProvider(job.SmtpConfiguration.User, job.SmtpConfiguration.Pass);
                                }

                                // The SSL and TLS settings both just turn on EnableSsl; any other
                                // value leaves the connection unencrypted.
                                if (job.SmtpConfiguration.EncryptionMethod == ServerInfo.EncryptionMethodSSL)
                                {
                                    // In .NET 4.0 EnableSsl supports start TLS
                                    smtp.EnableSsl = true;
                                }
                                else if (job.SmtpConfiguration.EncryptionMethod == ServerInfo.EncryptionMethodTLS)
                                {
                                    _log.Info(METHOD, "EncryptionMethod TLS may cause problems with some providers. If there are problems, please use SSL instead.");
                                    smtp.EnableSsl = true;
                                }

                                _log.Info(METHOD, $@"Start sending {(smtp.EnableSsl ? "encrypted" : "unencrypted")} email, server: {job.SmtpConfiguration.Server}, user: {job.SmtpConfiguration.User}, size {size / 1024}kb");
                                // report export
                                var args = new VideoSourceAutomatedExport();
                                // The event is built and announced on a separate task before
                                // sending, so it is reported even when the send later fails, and
                                // nothing waits for the announcement to finish.
                                args.InstallationID         = _installationID;
                                args.EventID                = InstallationManager.GetInstance().GetInstallation(_installationID).EntityAgent.NextId;
                                args.SourceID               = job.VideoSourceID;
                                args.Time                   = DateTime.Now;
                                args.VideoSourceName        = job.VideoSourceName;
                                args.MediaTimeStart         = job.MediaTimeStart;
                                args.MediaTimeStop          = job.MediaTimeStop;
                                args.ExportTarget           = recipientString.ToString();
                                Task task = new Task(() => InstallationManager.GetInstance().GetInstallation( _installationID).EventAgent.Announce(args));

                                task.Start();
                                
                                // An SmtpException logs its status code, and any other send error
                                // logs its message and source. Both leave JobSuccessful false, and
                                // the using blocks still dispose the client and the message,
                                // attachments included.
                                try
                                {
                                    smtp.Send(mail);
                                    job.JobSuccessful = true;
                                }
                                catch (SmtpException e)
                                {
                                    job.JobSuccessful = false;
                                    _log.Error(METHOD, $@" SmtpException occured with following status code: {e.StatusCode}");
                                    _log.Error(METHOD, e.ToString());
                                }
                                catch (Exception ex)
                                {
                                    job.JobSuccessful = false;
                                    _log.Error(METHOD, " Sending email failed: " + ex.Message + " (" + ex.Source + ")");
                                    
                                }
                            }
                        }
                    }
                }
                return;
            }
            catch (Exception ex)
            {
                _log.Error(nameof(HandleJob), $@"An exception occured while sending a mail: {ex}");
                return;
            }
            finally
            {
                JobRunning = false;
                job.JobDone = true;
            }
        }

        /// <summary>
        /// Splits Sender at '@'. Exactly two parts means Sender is used as given. No '@' at all
        /// appends the fixed domain suffix below. Two or more '@' characters give the fixed
        /// fallback address; for example, a sender with two '@' characters splits into three parts
        /// and gets the fallback.
        /// </summary>
        private MailAddress GetSenderAddress(ServerInfo serverInfo)
        {
            string[] parts = serverInfo.Sender.Split('@');
            if (parts.Length == 2)
                return new MailAddress(serverInfo.Sender);
            if(parts.Length == 1)
            {
                _log.Warn("GetSenderAddress", "Wrong sender address provided. The \"from\" field will not be used");
                _log.Warn("GetSenderAddress", @"Setting the email address to : " + serverInfo.Sender + @"@system.info");
                return new MailAddress(serverInfo.Sender +"@system.info" );
            }

            _log.Warn("GetSenderAddress", "Wrong sender address provided. The \"from\" field will not be used");
            _log.Warn("GetSenderAddress", @"Setting the email address to : email@address.info");
            return new MailAddress("email@address.info" );
        }
        #endregion
    }
}
