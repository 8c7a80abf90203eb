namespace SolneDor.BusinessLogic
{
  using System.Collections.Generic;

  using SBase = SolneDor.Base;
  using SolneDor.BusinessLogic.Archive;

  /// <summary>
  /// Wrapper for write protection calls in order for MediaSourceAgent to remain clean.
  /// </summary>
  public class WriteProtectionHandler
  {
    #region Members

    private readonly IWriteProtection _mediaSourceAgent;

    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="WriteProtectionHandler"/> class.
    /// </summary>
    /// <param name="mediaSourceAgent">the owner</param>
    public WriteProtectionHandler(IWriteProtection mediaSourceAgent)
    {
      _mediaSourceAgent = mediaSourceAgent;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Gets all write protected timestamp ranges.
    /// </summary>
    /// <param name="timeout">timeout</param>
    /// <returns>list of write protections</returns>
    public SBase.MethodResult<List<SBase.Range>> GetWriteProtections(SBase.VmsTimeout timeout)
    {
      // Each call opens its own proxy; when that fails a backend error is returned with an empty
      // list, never null.
      if (!_mediaSourceAgent.CreateProxy())
      {
        return new SBase.MethodResult<List<SBase.Range>>(new SBase.Error(SBase.ErrorCode.Backend_Response_Error), new List<SBase.Range>());
      }

      // Queries protections from time 0 up to now.
      var rsp = _mediaSourceAgent.Proxy.GetWriteProtections(0, SBase.TimeConversion.NowAsLong, timeout);
      var result = new SBase.MethodResult<List<SBase.Range>>(rsp.Result, new List<SBase.Range>());

      if (SBase.Error.OK == rsp.Result)
      {
        foreach (var writeProtectionRequest in rsp.ReturnValue)
        {
          // Each returned start/stop pair becomes a write-protected Range tagged with this agent's
          // installation and entity.
          result.ReturnValue.Add(new SBase.Range(_mediaSourceAgent.InstallationID, _mediaSourceAgent.EntityID, true, writeProtectionRequest.Item1, writeProtectionRequest.Item2));
        }
      }

      // Disposed only after the response is fully read; on an exception the proxy is not disposed
      // here.
      _mediaSourceAgent.DisposeProxy();

      return result;
    }

    /// <summary>
    /// Sets the timestamp range to be write protected.
    /// </summary>
    /// <param name="startTimestamp">request start timestamp, may be -1</param>
    /// <param name="stopTimestamp">request stop timestamp</param>
    /// <param name="timeout">timeout</param>
    /// <returns>actual request timestamps received from backend</returns>
    public SBase.MethodResult<StartStopResult> SetWriteProtection(long startTimestamp, long stopTimestamp, SBase.VmsTimeout timeout)
    {
      if (!_mediaSourceAgent.CreateProxy())
      {
        return new SBase.MethodResult<StartStopResult>(new SBase.Error(SBase.ErrorCode.Backend_Response_Error));
      }

      var rsp = _mediaSourceAgent.Proxy.SetWriteProtection(startTimestamp, stopTimestamp, timeout);

      // The proxy is released before the response is examined, because only the returned values
      // are needed.
      _mediaSourceAgent.DisposeProxy();

      var result = new SBase.MethodResult<StartStopResult>(rsp.Result);

      // ReturnValue is set only on success; on error callers must not read it.
      if (SBase.Error.OK == result.Result)
      {
        // The backend may return timestamps that differ from the requested ones, e.g. a start of
        // -1 replaced by a real time.
        result.ReturnValue = new StartStopResult
        {
          StartTimestamp = rsp.ReturnValue.Item1, StopTimestamp = rsp.ReturnValue.Item2,
        };
      }

      return result;
    }

    /// <summary>
    /// Command the event manager to remove the write protection.
    /// </summary>
    /// <param name="startTimestamp">Timestamp, in UTC, of the start point of the archive.</param>
    /// <param name="stopTimestamp">Timestamp, in UTC, of the end point of the archive.</param>
    /// <param name="timeout">The timeout for sending this command.</param>
    /// <returns>Indicates the success of the command</returns>
    public SBase.Error RemoveWriteProtection(long startTimestamp, long stopTimestamp, SBase.VmsTimeout timeout)
    {
      if (!_mediaSourceAgent.CreateProxy())
      {
        return new SBase.Error(SBase.ErrorCode.Backend_Response_Error);
      }

      var result = _mediaSourceAgent.Proxy.RemoveWriteProtection(startTimestamp, stopTimestamp, timeout);

      _mediaSourceAgent.DisposeProxy();

      return result;
    }

    #endregion
  }
}
