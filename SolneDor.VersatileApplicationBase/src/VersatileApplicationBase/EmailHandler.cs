/*
 * Sends queued email jobs one at a time on its own background thread. StartJob only enqueues under
 * a lock on the queue; the thread dequeues under the same lock and sleeps one second whenever the
 * queue is empty. Each job gets a MailMessage with all recipients and attachments, an SmtpClient
 * built from the job's server settings, and an export event announced on a separate task. Every
 * job ends with JobDone set, whatever the outcome, so a caller blocked on it is released.
 */
using System;
using System.Threading;
using System.Net;
using System.Collections.Generic;
using System.Net.Mail;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Security.Authentication;
using System.Text;
using System.Security.Permissions;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using System.Threading.Tasks;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.Base;
using System.Net.Mime;
using System.IO;

namespace SolneDor.VersatileApplicationBase
{
    class EmailHandler
    {
        private const string CLASS = "EmailHandler";

        private Queue<EmailJob> Jobs;
        private Guid InstallationID;

        protected string GetName() { return CLASS; }

        public bool JobRunning { get; private set; }
        private readonly SolneDor.Base.Logger Log = LoggerFactory.GetLogger(typeof(EmailHandler));

        /// <summary>
        /// The worker thread starts inside the constructor and loops without end. It is a
        /// background thread, so it does not keep the process alive.
        /// </summary>
        public EmailHandler()
        {
            this.Jobs = new Queue<EmailJob>();
            this.JobRunning = false;
            Thread Thread = new Thread(Run);
            Thread.Name = "Email Handler";
            Thread.IsBackground = true;
            Thread.Start();
        }

        public void StartJob(EmailJob job)
        {
            lock (this.Jobs)
            {
                this.Jobs.Enqueue(job);
            }
        }

        /// <summary>
        /// The event lookup in HandleJob uses this id, so it has to be set before jobs reach that
        /// step.
        /// </summary>
        public void SetInstallationID(Guid installationID)
        {
            this.InstallationID = installationID;
        }

        private void Run()
        {
            while (true)
            {
                EmailJob Next = null;
                lock (this.Jobs)
                {
                    if (this.Jobs.Count > 0) { Next = this.Jobs.Dequeue(); }
                }
                if (Next != null)
                {
                    this.HandleJob(Next);
                }
                else
                {
                    System.Threading.Thread.Sleep(1000);
                }
            }
        }

        private void HandleJob(EmailJob job)
        {
            string SOURCE = "[EmailHandler.handleJob]";

            this.JobRunning = true;
            job.JobSuccessful = false;

            // A job without SMTP settings skips sending entirely and still finishes with
            // JobSuccessful false and JobDone true.
            if (job.SmtpConfiguration != null)
            {
                if (!job.SmtpConfiguration.Enabled)
                {
                    Log.Error(SOURCE, " Smtp server not enabled in SolneDor configuration");
                    job.JobSuccessful = false;
                }
                else
                {
                    MailMessage Message = new MailMessage();
                    SmtpClient SmtpClient = null;
                    try
                    {
                    StringBuilder SbTargetList = new StringBuilder();
                    int i = 0;

                    // prepare message
                    foreach (string Recipient in job.Recipients)
                    {
                        // Builds the comma-separated list for the event's ExportTarget while
                        // adding each recipient; for example, recipients a and b give "a,b".
                        if (i != 0) { SbTargetList.Append(","); }
                        SbTargetList.Append(Recipient);
                        i++;
                        Message.To.Add(Recipient);
                    }

                    Message.From = new MailAddress(job.SmtpConfiguration.Sender);
                    Message.Subject = job.Subject;
                    Message.Body = job.Body;

                    long Size = 0;

                    // Attachment sizes are summed only for the log line. A missing file makes
                    // FileInfo.Length throw, which the outer catch reports as a preparation
                    // failure, and nothing is sent.
                    foreach (string fullFilename in job.FullFilenames)
                    {
                        Size += (new FileInfo(fullFilename)).Length;
                        Attachment file = new Attachment(fullFilename);
                        Message.Attachments.Add(file);
                    }

                    // initialize Smtp Client to configuration settings
                    SmtpClient = new SmtpClient(job.SmtpConfiguration.Server, (int)job.SmtpConfiguration.Port);

                    // With no user configured, the client uses the process's default network
                    // credentials. Otherwise a provider returns the configured user and password.
                    if (string.IsNullOrEmpty(job.SmtpConfiguration.User))
                    {
                        SmtpClient.Credentials = (ICredentialsByHost)CredentialCache.DefaultNetworkCredentials;
                    }
                    else
                    {
                        SmtpClient.Credentials = (ICredentialsByHost)new EmailHandler.CredentialProvider(job.SmtpConfiguration.User, job.SmtpConfiguration.Pass);
                    }

                    // EncryptionMethod 1 and 2 both just turn on EnableSsl; any other value sends
                    // unencrypted.
                    if (job.SmtpConfiguration.EncryptionMethod == 1) // SSL
                    {
                        SmtpClient.EnableSsl = true;
                    }
                    else if (job.SmtpConfiguration.EncryptionMethod == 2) // TLS
                    {
                        Log.Info(SOURCE, "EncryptionMethod TLS may cause problems with some providers. If there are problems, please use SSL instead.");

                        SmtpClient.EnableSsl = true;
                    }

                    // Size is reported in whole kilobytes by integer division; for example,
                    // 1,536,000 bytes are logged as 1500kb.
                    Log.Info(SOURCE, String.Format("Start sending {3} email, server: {0}, user: {1}, size {2}kb", job.SmtpConfiguration.Server, job.SmtpConfiguration.User, Size / 1024, (SmtpClient.EnableSsl) ? "encrypted" : "unencrypted"));

                    // DB log
                    VideoSourceAutomatedExport args = new VideoSourceAutomatedExport();
                    args.InstallationID = this.InstallationID;
                    args.EventID = InstallationManager.GetInstance().GetInstallation(InstallationID).EntityAgent.NextId;
                    args.SourceID = job.VideoSourceID;
                    args.Time = DateTime.Now;
                    args.VideoSourceName = job.VideoSourceName;
                    args.MediaTimeStart = job.MediaTimeStart;
                    args.MediaTimeStop = job.MediaTimeStop;
                    args.ExportTarget = SbTargetList.ToString();
                    // The event is announced on a separate task that starts before Send, so it is
                    // recorded even when sending fails afterwards.
                    Task emailReportTask = new Task(() => { InstallationManager.GetInstance().GetInstallation(InstallationID).EventAgent.Announce(args); });
                    emailReportTask.Start();

                    // The inner catch reports send failures and the outer one covers errors while
                    // building the message or the client. Both leave JobSuccessful false.
                    try
                    {
                        SmtpClient.Send(Message);
                        job.JobSuccessful = true;
                    }
                    catch (SmtpException ex)
                    {
                        job.JobSuccessful = false;
                        Log.Error(SOURCE, String.Format(" SmtpException occured with following status code: {0}", ex.StatusCode));
                        Log.Error(SOURCE, ex.ToString());
                    }
                    catch (Exception ex)
                    {
                        job.JobSuccessful = false;
                        Log.Error(SOURCE, String.Format(" Sending email failed: {0} ({1})", ex.Message, ex.Source));
                    }
                    }
                    catch (Exception ex)
                    {
                        job.JobSuccessful = false;
                        Log.Error(SOURCE, String.Format(" Preparing email failed: {0} ({1})", ex.Message, ex.Source));
                    }
                    finally
                    {
                        // Disposing the message also releases the attachments opened above.
                        Message.Dispose();
                        if (SmtpClient != null) { SmtpClient.Dispose(); }
                    }
                }
            }
            // Reached on every path through the method, so BlockUntilJobIsDone callers are
            // released even for skipped or failed jobs.
            this.JobRunning = false;
            job.JobDone = true;
        }



        /// <summary>
        /// Hands the same user and password to SmtpClient for every host, port and authentication
        /// type.
        /// </summary>
        internal class CredentialProvider : ICredentialsByHost
        {
            private string User;
            private string Pass;
            internal CredentialProvider(string user, string pass)
            {
                User = user;
                Pass = pass;
            }
            NetworkCredential ICredentialsByHost.GetCredential(string host, int port, string authenticationType)
            {
                NetworkCredential nc = new NetworkCredential(this.User, this.Pass);
                return nc;
            }
        }
    }
}
