/*
 * Fetches single frames from one video source's archive. Init loads the entity and builds an
 * archive-mode camera grid object as decoder; ids and decoder are kept only when both steps
 * succeed. GetArchiveImage and GetArchiveMediaFrame both go through GetMediaFrame, which requests
 * the next, previous or nearest frame around a timestamp. Dispose releases the decoder and resets
 * the ids.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Media.GridObjects;
using System;
using SolneDor.TextResources;

namespace SolneDor.Media
{
  public class SingleImageArchiveHandlerImpl : SingleImageArchiveHandler
  {
    private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(SingleImageArchiveHandlerImpl));

    public Guid InstallationID { get; private set; }
    public long VideoSourceID { get; private set; }

    /// <summary>
    /// Null until Init succeeds and after Dispose; GetMediaFrame then returns Error.Unknown.
    /// </summary>
    private ICameraGridObject _decoder;

    public SingleImageArchiveHandlerImpl()
    {
      InstallationID = Guid.Empty;
      VideoSourceID = -1;
      _decoder = null;

    }

    public void Dispose()
    {
      InstallationID = Guid.Empty;
      VideoSourceID = -1;

      if (_decoder != null)
      {
        _decoder.Dispose();
        _decoder = null;
      }

    }

    /// <summary>
    /// On any error the code is returned and the previous ids and decoder stay as they were.
    /// </summary>
    public Error Init(Guid installationID, long videosourceID)
    {
      Log.Info("Init", $"Initialization of VideoSource: {installationID} {videosourceID}");
      var installationResult = InstallationManager.GetInstance().GetInstallation(installationID).EntityAgent.GetHeavyweightEntityByID<HeavyweightEntity>(videosourceID);

      if (installationResult.Result != Error.OK)
      {
        Log.Warn("Init", $"Error loading VideoSource-Entity: {installationResult.Result}");
        return installationResult.Result;
      }

      ICameraGridObject decoder = new CameraGridObjectImpl(installationResult.ReturnValue, StreamMode.Archive);
      Error error = ((IAudioOnlyGridObject)decoder).Init();

      if (error != Error.OK)
      {
        Log.Warn("Init", $"Error initializing Decoder: {error}");
        return error;
      }
      InstallationID = installationID;
      VideoSourceID = videosourceID;
      _decoder = decoder;

      return Error.OK;
    }

    /// <summary>
    /// Image is null when the frame data is not a BitmapSource. The result carries the frame's own
    /// Result code.
    /// </summary>
    public MethodResult<ImageWithTimestamp> GetArchiveImage(DateTime timestamp, StepDirection direction)
    {
      var mediaFrameResult = GetMediaFrame(timestamp, direction, MediaFrameTargetFormat.BitmapImageTargetFormat);
      if (mediaFrameResult.Result != Error.OK)
      {
        return new MethodResult<ImageWithTimestamp>(mediaFrameResult.Result);
      }

      MediaFrame mediaFrame = mediaFrameResult.ReturnValue;

      var result = new ImageWithTimestampImpl
      {
        Image = mediaFrame.FrameData as System.Windows.Media.Imaging.BitmapSource,
        Timestamp = TimeConversion.LongToDateTime(mediaFrame.TimeStamp)
      };

      return new MethodResult<ImageWithTimestamp>(mediaFrame.Result, result);
    }

    public MethodResult<MediaFrame> GetArchiveMediaFrame(DateTime timestamp, StepDirection direction, MediaFrameTargetFormat targetFormat)
    {
      var result = GetMediaFrame(timestamp, direction, targetFormat);

      if (result.Result != Error.OK)
      {
        return new MethodResult<MediaFrame>(result.Result);
      }

      return new MethodResult<MediaFrame>(result.ReturnValue);
    }

    private MethodResult<MediaFrame> GetMediaFrame(DateTime timestamp, StepDirection direction, MediaFrameTargetFormat targetFormat)
    {
      if (_decoder == null)
      {
        Log.Warn("GetArchiveImage", "No Decoder.");
        return new MethodResult<MediaFrame>(Error.Unknown);
      }

      long timeStampLong = TimeConversion.DateTimeToLong(timestamp);

      // Both neighbours are requested. A tie goes to the previous frame. Example: target 1000,
      // next at 1040 and previous at 970 give 40 against 30, so the previous frame wins.
      if (direction == StepDirection.Nearest)
      {
        MediaFrame mediaFrameNext = _decoder.RequestArchiveFrame(GotoMode.Next, timeStampLong, targetFormat);

        MediaFrame mediaFramePrevious = _decoder.RequestArchiveFrame(GotoMode.Previous, timeStampLong, targetFormat);

        long diffToPreviousFrame = Math.Abs(mediaFramePrevious.TimeStamp - timeStampLong);
        long diffToNextFrame = Math.Abs(mediaFrameNext.TimeStamp - timeStampLong);

        if (diffToNextFrame < diffToPreviousFrame)
        {
          return new MethodResult<MediaFrame>(mediaFrameNext);
        }
        else
        {
          return new MethodResult<MediaFrame>(mediaFramePrevious);
        }
      }
      else
      {
        // Previous searches from one unit before the given time and Next from one unit after. Any
        // other direction searches Previous from the unshifted time.
        GotoMode mode = GotoMode.Previous;
        if (direction == StepDirection.Previous)
        {
          mode = GotoMode.Previous;
          timeStampLong = timeStampLong - 1;
        }
        else if (direction == StepDirection.Next)
        {
          mode = GotoMode.Next;
          timeStampLong = timeStampLong + 1;
        }

        MediaFrame mediaFrame = _decoder.RequestArchiveFrame(mode, timeStampLong, targetFormat);
        return new MethodResult<MediaFrame>(mediaFrame);
      }
    }
  }
}
