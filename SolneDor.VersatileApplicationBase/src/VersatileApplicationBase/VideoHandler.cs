using System;
using System.Text;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Media;
using SolneDor.BusinessLogic.HeavyweightEvents;
using System.Threading.Tasks;
using System.IO;
using System.Collections.Generic;
using Lanratra.Export;
using Lanratra.Export.Avi;
using Lanratra.Export.Contract.Enums;
using Lanratra.Export.Contract.Interfaces;
using Lanratra.Media.Contract.DataClasses;
using Lanratra.Media.Contract.Enums;
using Lanratra.Media.Contract.Interfaces;
using SolneDor.Media.Adapter.Export;
using SolneDor.Media.Adapter.Helper;
using SolneDor.Media.ImageProcessor;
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

        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(VideoHandler));

        /// <summary>
        /// Starts the job async
        /// </summary>
        /// <param name="job"></param>
		public void StartJob(EncodingJob job, VideoSourceEntity videoSourceEntity)
		{
			string method = "[VideoHandler.StartJob]";
            // This flag is cleared only by the callback when the export finishes or is stopped. An
            // exception before StartAsync() leaves it true.
            JobRunning = true;

            System.Threading.Thread.Sleep(2000);
			Log.Info(method, string.Format(" Start video encoding for camera {0}, start: {1}, stop: {2}", videoSourceEntity.Name, TimeConversion.LongToDateTime(job.MediaTimeStart).ToLongTimeString(), TimeConversion.LongToDateTime(job.MediaTimeStop).ToLongTimeString()));

            // Only one export runs per handler; a previous export is stopped before its handler is
            // replaced.
            if (ExportHandler != null)
            {
                ExportHandler.Dispose();
            }

            var sequence = new ExportSequence(new CameraIdentifier(videoSourceEntity.ID, videoSourceEntity.Name, InstallationID),
                new ExportRange(job.MediaTimeStart, job.MediaTimeStop), Configuration.SuppressPrivacyMasksInAviExportService);
            if (!Configuration.SuppressPrivacyMasksInAviExportService)
            {
                sequence.ImageProcessors.Add(new PrivacyMaskImageProcessor(videoSourceEntity.GetNewestPrivacyMask()));
            }
            var settings = new ExportSettings(null, ExportFormat.AVI, new List<IExportSequence> { sequence });
			//DVR service will run as SYSTEM and we need to be able to use VCA to encode the video
            settings.IgnoreUserRights = true;


			// Both dimensions must be positive to resize. Otherwise the handler keeps its own
			// size.
			if (job.Width > 0 && job.Height > 0)
			{
				settings.ScaleExport = true;
				settings.NewWidth = job.Width;
				settings.NewHeight = job.Height;
			}

			if (job.ShowTextOverlay)
			{
				settings.ImageProcessors.Add(new DrawTimeCodeImageProcessor());
			}
			settings.Encoder = EnumerationWithDescriptionExtensions.GetEnumFromDescription<AviEncoder>(Configuration.VideoCodec);

			DirectoryInfo videoDir = new DirectoryInfo(AVExport.Constants.VideoDirectory);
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
				settings.ExportFormat = ExportFormat.JPEG;
				fileName = FileUtils.CombinePath(videoDir.FullName, job.FileName + ".jpg");

				// For image sequences, a reduced framerate applies only when a positive rate is
				// given. For video, ReduceFramerate means exporting I-frames only.
				if (job.ReduceFramerate && job.Framerate > 0)
				{
					settings.ExportFps = job.Framerate;
				}
			}
			else
			{
				fileName = FileUtils.CombinePath(videoDir.FullName, job.FileName + "." + settings.ExportFormat.ToDescription());
				settings.OnlyIFrames = job.ReduceFramerate;
			}

			settings.SetExportFileName(fileName);
			settings.IncludeAudio = Configuration.IncludeAudio;
			if (Configuration.IncludeTrackingData)
			{
				settings.ImageProcessors.Add(new TrackingDataImageProcessor(true, true, false, true));
			}
			// The start of the export is announced as an automated export (VideoSourceAutomatedExport) by the
			// handler's event agent.
			ExportHandler = new AviExportHandler(new ExportRenderFacadeFactory(), new ExportCameraGridObjectFactory(),
				new MediaFrameParserWrapper(), settings, new AutomatedExportEventAgent());
			// Completion is reported through this status. The job is bound here so the callback can record the
			// result on this job.
			ExportHandler.StatusChanged = (summary) => ExportHandlerCallback(job, summary);
			ExportHandler.StartAsync();
		}

		/// <summary>
		/// Running statuses are ignored. Finished, failed and cancelled exports clear JobRunning. JobDone is set
		/// last, so anyone polling it already sees JobSuccessful and Error.
		/// </summary>
		private void ExportHandlerCallback(EncodingJob job, IExportSummary summary)
		{
			if (summary.Status == ExportStatus.FINISHED)
			{
				job.JobSuccessful = true;
				JobRunning = false;
				job.JobDone = true;
			}

			// A failed or cancelled export counts as failure, with the handler's error code recorded on the job.
			if (summary.Status == ExportStatus.ERROR || summary.Status == ExportStatus.CANCELLED)
			{
				Log.Error("exportHandlerCallback", string.Format("[{0}.{1}] Error creating video: {2}", GetType(), System.Reflection.MethodBase.GetCurrentMethod().Name, summary.Exception?.Message ?? summary.Status.ToString()));
				job.JobSuccessful = false;
				job.Error = (int)(summary.Status == ExportStatus.CANCELLED ? ErrorCode.UserInputDataAbortedByUser : ErrorCode.MediaExportErrorAviFileWrite);
				JobRunning = false;
				job.JobDone = true;
			}
		}
		#endregion methods
    }
}
