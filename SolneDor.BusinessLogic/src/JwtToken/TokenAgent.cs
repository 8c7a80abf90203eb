/*
 * Holds the current session token and keeps registered tokens fresh. Init deserializes the
 * starting token, registers the agent as one of its holders and starts the timer. On each tick
 * every registered token is checked against the time service's clock: one expiring within
 * RefreshTimeSpan is refreshed through the core service proxy and sent to its holders, while the
 * holders of an expired token are told it is invalid and deregistered. As a holder itself, the
 * agent takes its new token through OnTokenRefreshed, which raises TokenRefreshed.
 */
namespace SolneDor.BusinessLogic.JwtToken
{
  using System;
  using System.Collections.Generic;
  using System.Linq;

  using SolneDor.Base;
  using SolneDor.DataAccess;

  public class TokenAgent : ITokenAgent, ITokenProvider, ISerializedTokenProvider, IServiceAgent, IDisposable, IRefreshToken
  {
    private readonly ITokenHandler _tokenHandler;
    /// <summary>
    /// Null until SwitchToNewProxy is called; ValidateToken and RefreshToken use it without a
    /// check, so SwitchToNewProxy must come first.
    /// </summary>
    private ICoreServiceProxy _coreServiceProxy;
    private readonly ITimeService _timeService;
    private readonly ITimerService _timerService;
    private readonly ITaskService _taskService;
    private readonly Action _invalidTokenCallback;

    private readonly Dictionary<TokenIdentifier, TokenRegisterEntry> _registeredTokens =
      new Dictionary<TokenIdentifier, TokenRegisterEntry>();

    private readonly object _registeredTokensLock = new object();

    internal TimeSpan RefreshTimeSpan { get; set; } = TimeSpan.FromMinutes(2);

    public IToken Token { get; private set; } = new Token(null);

    public TokenAgent(ITokenHandler tokenHandler, Action invalidTokenCallback, ITimeService timeService, ITimerService timerService, ITaskService taskService)
    {
      _tokenHandler = tokenHandler;
      _invalidTokenCallback = invalidTokenCallback;
      _timeService = timeService;
      _timerService = timerService;
      _taskService = taskService ?? throw new ArgumentNullException(nameof(taskService));

      timerService.Elapsed += TimerElapsed;
    }

    public Error SwitchToNewProxy(ICoreServiceProxy coreServiceProxy)
    {
      _coreServiceProxy = coreServiceProxy;
      return Error.OK;
    }

    public void Init(byte[] currentToken)
    {
      SetToken(currentToken);
      RegisterForTokenRefresh(Token, this);
      _timerService.Start();
    }

    public IToken GetToken()
    {
      return Token;
    }

    public void SetToken(byte[] currentToken)
    {
      Token = _tokenHandler.Deserialize(currentToken);
      TokenRefreshed?.Invoke();
    }

    public Error ValidateToken(byte[] token, VmsTimeout timeout)
    {
      return _coreServiceProxy.ValidateToken(token, timeout);
    }

    public MethodResult<IToken> RefreshToken(IToken token, VmsTimeout timeout)
    {
      var refreshTokenResult = _coreServiceProxy.RefreshToken(token.SerializedToken, timeout);
      // A failure to deserialize the returned bytes is logged and turned into Error.Unknown, so
      // callers only see an OK result together with a usable token.
      if (refreshTokenResult.Result == Error.OK)
      {
        var refreshedTokenBytes = refreshTokenResult.ReturnValue;
        try
        {
          return new MethodResult<IToken>(_tokenHandler.Deserialize(refreshedTokenBytes));

        }
        catch (Exception e)
        {
          Log.Warn("RefreshToken", e.ToString());
          refreshTokenResult.Result = Error.Unknown;
        }
      }

      return new MethodResult<IToken>(refreshTokenResult.Result);
    }

    public void RegisterForTokenRefresh(IToken token, IRefreshToken tokenHolder)
    {
      if (token == null)
      {
        return;
      }

      var tokenId = token.GetIdentifier();
      lock (_registeredTokensLock)
      {
        TokenRegisterEntry tokenRegisterEntry;
        if (_registeredTokens.TryGetValue(tokenId, out tokenRegisterEntry))
        {
          // A holder already in the list is not added twice; when the identifier is already
          // registered, the stored token is kept and the passed one is ignored.
          if (!tokenRegisterEntry.RegisteredTokenHolders.Contains(tokenHolder))
          {
            tokenRegisterEntry.RegisteredTokenHolders.Add(tokenHolder);
          }
          return;
        }

        var newRegisterEntry = new TokenRegisterEntry { Token = token };
        newRegisterEntry.RegisteredTokenHolders.Add(tokenHolder);
        _registeredTokens.Add(tokenId, newRegisterEntry);
      }
    }

    public void DeregisterForTokenRefresh(IToken token, IRefreshToken tokenHolder)
    {
      if (token == null)
      {
        return;
      }

      var tokenId = token.GetIdentifier();
      lock (_registeredTokensLock)
      {
        if (_registeredTokens.TryGetValue(tokenId, out var tokenRegisterEntry))
        {
          tokenRegisterEntry.RegisteredTokenHolders.Remove(tokenHolder);
          if (!tokenRegisterEntry.RegisteredTokenHolders.Any())
          {
            _registeredTokens.Remove(tokenId);
          }
        }
      }
    }

    private TimeSpan GetTimeDifference(DateTime dateTimeA, DateTime dateTimeB)
    {
      return dateTimeA.ToUniversalTime() - dateTimeB.ToUniversalTime();
    }

    private void TimerElapsed()
    {
      // The timer is stopped during the check and restarted in finally, so a check that throws
      // does not leave it stopped.
      _timerService.Stop();
      try
      {
        lock (_registeredTokensLock)
        {
          // ToArray takes a snapshot because an expired token deregisters its holders, which can
          // remove entries from the dictionary; DeregisterForTokenRefresh takes the same lock
          // again on this thread, which Monitor allows.
          _registeredTokens.Values.ToArray().ForEach(entry =>
              {
                entry.Token = CheckTokenExpiration(entry.Token, entry.RegisteredTokenHolders);
              });
        }
      }
      finally
      {
        _timerService.Start();
      }
    }

    private IToken CheckTokenExpiration(IToken token, List<IRefreshToken> tokenHolders)
    {
      // Both times are compared in UTC; for example a token expiring at 10:01 checked at 10:00 has
      // 1 minute left, which is not negative but is below the default 2 minutes, so it is
      // refreshed.
      var dif = this.GetTimeDifference(token.ExpirationDate, _timeService.Now);
      var expired = dif < TimeSpan.Zero;

      if (expired)
      {
        // Holders are collected first and deregistered afterwards because deregistering removes
        // them from tokenHolders, the list being iterated.
        var tokenHoldersWithInvalidToken = new List<IRefreshToken>();
        tokenHolders?.ForEach(tokenHolder =>
        {
          tokenHoldersWithInvalidToken.Add(tokenHolder);

          try
          {
            // Holders are notified through the task service; the catch logs an exception from the
            // Run call so one failing holder does not stop the others from being notified.
            _taskService.Run(tokenHolder.OnInvalidToken);
          }
          catch (Exception e)
          {
            Log.Error("CheckTokenExpiration", $"Error signaling Invalid Token to Token-holder {e}");
          }
        });

        tokenHoldersWithInvalidToken.ForEach(tokenHolder => DeregisterForTokenRefresh(token, tokenHolder));
        return token;
      }
      else if (dif < this.RefreshTimeSpan)
      {
        var refreshTokenResult = this.RefreshToken(token, VmsTimeout.Default);
        if (refreshTokenResult.Result == Error.OK)
        {
          tokenHolders?.ForEach(tokenHolder =>
          {
            try
            {
              _taskService.Run(() => tokenHolder.OnTokenRefreshed(refreshTokenResult.ReturnValue));
            }
            catch (Exception e)
            {
              Log.Error("CheckTokenExpiration", $"Error sending refreshed Token to Token-holder {e}");
            }
          });

          // The refreshed token replaces the entry's token, so the next tick checks its new
          // expiration date; if refreshing fails the old token is kept and checked again on the
          // next tick.
          return refreshTokenResult.ReturnValue;
        }
      }

      return token;
    }

    public event Action TokenRefreshed;

    public void Dispose()
    {
      try
      {
        _timerService.Elapsed -= TimerElapsed;
        _timerService.Stop();
        DeregisterForTokenRefresh(Token, this);
      }
      catch (ObjectDisposedException) { }
      catch (Exception e)
      {
        Log.Warn("Dispose", e.ToString());
      }
    }

    public byte[] GetSerializedToken()
    {
      return Token?.SerializedToken;
    }

    public void OnTokenRefreshed(IToken newToken)
    {
      Token = newToken;
      TokenRefreshed?.Invoke();
    }

    public void OnInvalidToken()
    {
      _invalidTokenCallback?.Invoke();
    }

    private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(TokenAgent));
  }
}
