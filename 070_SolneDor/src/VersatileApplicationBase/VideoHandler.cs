using System;
using System.Text;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Media;
using SolneDor.BusinessLogic.HeavyweightEvents;
using System.Threading.Tasks;
using System.IO;
using SolneDor.Export.Avi;
using SolneDor.VersatileApplicationBase.AVExport;

namespace SolneDor.VersatileApplicationBase
{
	public class VideoHandler
	{
		#region members

		const string CLASS = "VideoHandler";

		protected string GetName() { return CLASS; }

		private Guid InstallationID;

		private AviExportHandler ExportHandler;
		private AvExportConfiguration Configuration;

		public bool JobRunning { get; private set; }

		#endregion members
		#region constructors

        public VideoHandler(AvExportConfiguration conf)
		{
			this.Configuration = conf;
			JobRunning = false;
		}
        #endregion constructors
		#region methods

        public void SetInstallationID(Guid installationID)
        {
            this.InstallationID = installationID;
        }

        private static readonly Logger Log = LoggerFactory.GetLogger(typeof(VideoHandler));

        /// <summary>
        /// Starts the job async
        /// </summary>
        /// <param name="job"></param>
		public void StartJob(EncodingJob job, VideoSourceEntity videoSourceEntity)
		{
			string method = "[VideoHandler.StartJob]";
            // This flag is cleared only by the callback when the export finishes or is stopped. An
            // exception before Go() leaves it true.
            JobRunning = true;

            System.Threading.Thread.Sleep(2000);
			Log.Info(method, string.Format(" Start video encoding for camera {0}, start: {1}, stop: {2}", videoSourceEntity.Name, TimeConversion.LongToDateTime(job.MediaTimeStart).ToLongTimeString(), TimeConversion.LongToDateTime(job.MediaTimeStop).ToLongTimeString()));

            // Only one export runs per handler; a previous export is stopped before its handler is
            // replaced.
            if (ExportHandler != null)
            {
                ExportHandler.Stop();
            }

            ExportHandler = new AviExportHandler();
			//DVR service will run as SYSTEM and we need to be able to use VCA to encode the video
            ExportHandler.IgnoreUserRights = true;
			ExportHandler.VideoSourceEntity = videoSourceEntity;
			ExportHandler.StartTime = job.MediaTimeStart;
			ExportHandler.StopTime = job.MediaTimeStop;


			// Both dimensions must be positive to resize. Otherwise the handler keeps its own
			// size.
			if (job.Width > 0 && job.Height > 0)
			{
				ExportHandler.SetNewSize(job.Width, job.Height);
			}

			ExportHandler.DrawTimecode = job.ShowTextOverlay;
			ExportHandler.Encoder = Configuration.VideoCodec;
			ExportHandler.SuppressPrivacyMasksInAviExportService = Configuration.SuppressPrivacyMasksInAviExportService;

			DirectoryInfo videoDir = new DirectoryInfo(Constants.VideoDirectory);
			if (!string.IsNullOrEmpty(job.SubDirectory))
			{
				videoDir = new DirectoryInfo(FileUtils.CombinePath(videoDir.FullName, job.SubDirectory));
			}

			if (videoDir.Exists)
			{
				Log.Info(method, string.Format(" Directory for camera {0} already esists, try to find a new one. Old dir: {1}", videoSourceEntity.Name, videoDir.FullName));
				// This tries suffixes _01 to _19. For example, "...\Cam1" becomes "...\Cam1_01"
				// and then "...\Cam1_02". If all 19 exist, videoDir stays on the existing folder
				// and the export is written into it.
				for (int i = 1; i < 20; i++)
				{
					string dir = string.Format("{0}_{1:00}", videoDir.FullName, i);
					if (!Directory.Exists(dir))
					{
						videoDir = new DirectoryInfo(dir);
						Log.Info(method, string.Format(" New directory for camera {0}: {1}", videoSourceEntity.Name, videoDir.FullName));
						break;
					}
				}
			}

			// This is reached with an existing folder only when every suffix was taken.
			if (!videoDir.Exists)
			{
				videoDir.Create();				
			}
			else
			{
				Log.Error(method, string.Format(" Directory for camera {0} already esists: {1}", videoSourceEntity.Name, videoDir.FullName));
			}

			string fileName = string.Empty;

			if (job.ExportFormat == AlarmSequenceExportFormat.AlarmSequenceExportFormatJpgSequence)
			{
				ExportHandler.ContainerFormat = "jpg";
				fileName = FileUtils.CombinePath(videoDir.FullName, job.FileName + ".jpg");

				// For image sequences, a reduced framerate applies only when a positive rate is
				// given. For video, ReduceFramerate means exporting I-frames only.
				if (job.ReduceFramerate && job.Framerate > 0)
				{
					ExportHandler.ExportFps = job.Framerate;
				}
			}
			else
			{
				ExportHandler.ContainerFormat = ExportHandler.FileExtension;
				fileName = FileUtils.CombinePath(videoDir.FullName, job.FileName + "." + ExportHandler.FileExtension);
				ExportHandler.OnlyIFrames = job.ReduceFramerate;
			}

			ExportHandler.SetFilename(fileName, true);
			ExportHandler.IncludeAudio = Configuration.IncludeAudio;
			ExportHandler.ShowTrackingClassification = Configuration.IncludeTrackingData;
			ExportHandler.ShowTrackingData = Configuration.IncludeTrackingData;
			ExportHandler.ShowTrackingRules = Configuration.IncludeTrackingData;
			// Completion is reported through this heartbeat. The job and handler are bound here so
			// the callback can record the result on this job.
			ExportHandler.HeartbeatEvent = (status) => ExportHandlerCallback(job, ExportHandler, status);



            //=================== Export Event ===========================

            SolneDor.BusinessLogic.HeavyweightEvents.VideoSourceAutomatedExport ex = new SolneDor.BusinessLogic.HeavyweightEvents.VideoSourceAutomatedExport();
            ex.InstallationID = InstallationID;
            // The event ID is taken here, on the calling thread, before the announcement task
            // starts.
            ex.EventID = SolneDor.BusinessLogic.InstallationManager.GetInstance().GetInstallation(InstallationID).EntityAgent.NextId;
            ex.SourceID = videoSourceEntity.ID;
            ex.Time = DateTime.Now;
            ex.VideoSourceName = videoSourceEntity.Name;
            ex.MediaTimeStart = job.MediaTimeStart;
            ex.MediaTimeStop = job.MediaTimeStop;
            ex.ExportTarget = fileName;

            // The export event is announced on a separate task, so starting the export does not
            // wait on the event agent. The event is announced before Go() is called, whatever the
            // export's outcome.
            Task t = new Task(() =>
            {
                var inst = SolneDor.BusinessLogic.InstallationManager.GetInstance().GetInstallation(InstallationID);
                inst.EventAgent.Announce(ex);
            });
            t.Start();

            //=================== Export Event ===========================

			ExportHandler.Go();
		}

		/// <summary>
		/// Heartbeats other than Done and Stopped are ignored. Both handled statuses stop the
		/// handler and clear JobRunning. JobDone is set last, so anyone polling it already sees
		/// JobSuccessful and Error.
		/// </summary>
		private void ExportHandlerCallback(EncodingJob job, AviExportHandler exportHandler, AviExportHandler.ExportStatus status)
		{
			if (status == AviExportHandler.ExportStatus.ExportStatusDone)
			{
				// A Done status can still carry an error. Only Error.OK counts as success.
				if (exportHandler.LastError == Error.OK)
				{
					job.JobSuccessful = true;
				}
				else
				{
                    string exerr = exportHandler.LastError.ToString();
					Log.Error("exportHandlerCallback", string.Format("[{0}.{1}] Error creating video: {2}", GetType(), System.Reflection.MethodBase.GetCurrentMethod().Name, exerr));
					job.JobSuccessful = false;
					job.Error = exportHandler.LastError.Number;
				}

                JobRunning = false;
				job.JobDone = true;
				exportHandler.Stop();
			}

			// A Stopped status always counts as failure, with LastError's number recorded on the
			// job.
			if (status == AviExportHandler.ExportStatus.ExportStatusStopped)
			{
				Log.Error("exportHandlerCallback", string.Format("[{0}.{1}] Error creating video: {2}", GetType(), System.Reflection.MethodBase.GetCurrentMethod().Name, exportHandler.LastError));
				exportHandler.Stop();
				job.JobSuccessful = false;
				job.Error = exportHandler.LastError.Number;
				JobRunning = false;
				job.JobDone = true;
			}
		}
		#endregion methods
    }
}
