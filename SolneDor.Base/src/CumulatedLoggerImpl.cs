/*
 * Logger that prefixes each message with the logger name and calling method, optionally followed
 * by a name, and hands the text to one of four MessageCumulators. There is one cumulator per
 * level, and each wraps the matching native logger method. Every public write first asks the
 * native logger whether its level is enabled, so disabled levels skip the string building and the
 * cumulator entirely. All four cumulators receive the same timer and time services.
 */
using System.Runtime.InteropServices;

namespace SolneDor.Base
{
  internal class CumulatedLoggerImpl : ILogger
  {
    private readonly string _nativeLoggerName;
    private readonly INativeLogger _nativeLogger;
    private readonly MessageCumulator _debugCumulator;
    private readonly MessageCumulator _infoCumulator;
    private readonly MessageCumulator _warnCumulator;
    private readonly MessageCumulator _errorCumulator;

    internal CumulatedLoggerImpl(string nativeLoggerName, INativeLogger nativeLogger, ITimerService timerService, ITimeService timeService)
    {
      _nativeLoggerName = nativeLoggerName;
      _nativeLogger = nativeLogger;
      // Each cumulator gets the native method for its level as its output delegate, so cumulated
      // text ends up at the matching native level.
      _debugCumulator = new MessageCumulator(_nativeLogger.Debug, timerService, timeService);
      _infoCumulator = new MessageCumulator(_nativeLogger.Info, timerService, timeService);
      _warnCumulator = new MessageCumulator(_nativeLogger.Warn, timerService, timeService);
      _errorCumulator = new MessageCumulator(_nativeLogger.Error, timerService, timeService);
    }

    /// <summary>
    /// Declares the Windows OutputDebugString API, which sends a string to an attached debugger.
    /// </summary>
    [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
    public static extern void OutputDebugString(string message);

    #region private methods

    
    private string CreateMessagePrefix(string method)
    {
      // With logger name "Net" and method "Connect", this yields "[Net.Connect] ".
      return "[" + _nativeLoggerName + "." + method + "] ";
    }

    private string CreateMessagePrefix(string method, string name)
    {
      // With name "cam1", this yields "[Net.Connect]<cam1> ".
      return "[" + _nativeLoggerName + "." + method + "]<" + name + "> ";
    }

    #endregion

    #region public methods

    public bool IsDebugEnabled()
    {
      return _nativeLogger.IsDebugEnabled();
    }

    public void Debug(string method, string message)
    {
      // The enabled check comes before concatenation, so no prefix string is built for a
      // suppressed level.
      if (IsDebugEnabled())
      {
        var msg = CreateMessagePrefix(method) + message;

        _debugCumulator.Print(msg);
      }
    }

    public void Debug(string method, string name, string message)
    {
      if (IsDebugEnabled())
      {
        var msg = CreateMessagePrefix(method, name) + message;

        _debugCumulator.Print(msg);
      }
    }


    public bool IsInfoEnabled()
    {
      return _nativeLogger.IsInfoEnabled();
    }

    public void Info(string method, string message)
    {
      if (IsInfoEnabled())
      {
        var msg = CreateMessagePrefix(method) + message;

        _infoCumulator.Print(msg);
      }
    }

    public void Info(string method, string name, string message)
    {
      if (IsInfoEnabled())
      {
        var msg = CreateMessagePrefix(method, name) + message;

        _infoCumulator.Print(msg);
      }
    }

    public bool IsWarnEnabled()
    {
      return _nativeLogger.IsWarnEnabled();
    }

    public void Warn(string method, string message)
    {
      if (IsWarnEnabled())
      {
        var msg = CreateMessagePrefix(method) + message;

        _warnCumulator.Print(msg);
      }
    }

    public void Warn(string method, string name, string message)
    {
      if (IsWarnEnabled())
      {
        var msg = CreateMessagePrefix(method, name) + message;

        _warnCumulator.Print(msg);
      }
    }

    public bool IsErrorEnabled()
    {
      return _nativeLogger.IsErrorEnabled();
    }

    public void Error(string method, string message)
    {
      if (IsErrorEnabled())
      {
        var msg = CreateMessagePrefix(method) + message;

        _errorCumulator.Print(msg);
      }
    }

    public void Error(string method, string name, string message)
    {
      if (IsErrorEnabled())
      {
        var msg = CreateMessagePrefix(method, name) + message;

        _errorCumulator.Print(msg);
      }
    }

    #endregion
  }
}
