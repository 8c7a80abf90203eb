/*
 * Dispatches each request from the body cam to the first registered request handler that claims
 * it, validating the request token first when that handler asks for it, and writes the handler's
 * status code to the response. AxisHttpException subtypes become the status code they carry, any
 * other exception becomes INTERNAL_SERVER_ERROR, and unclaimed requests become BAD_REQUEST. Every
 * error body goes through one helper that also raises a warning notification, sent at most once
 * per dead-time window for this instance.
 */
using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using System.Net.Http;
using System.Text;
using Microsoft.IdentityModel.Tokens;
using Org.BouncyCastle.Security;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.VersatileApplicationBase.AxisBodyCamConnector.Adapter;
using SolneDor.VersatileApplicationBase.AxisBodyCamConnector.AxisException;

namespace SolneDor.VersatileApplicationBase.AxisBodyCamConnector.Handler;

/// <summary>
/// Handler to handle AXIS request. Because of an undocumented issue in the AXIS Body Cam, this Handler handles all incoming requests from the Body Cam and routes the request
/// to the right specialized request handler. Otherwise the handler seems to overwhelm our webserver and logs a lot of errors on their side. 
/// </summary>
public class HttpContextHandler : IHttpContextHandler
{
    private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(HttpContextHandler));
    private readonly INotificationHandler _notificationHandler;
    private const int TOKEN_SECRET_LENGTH = 32;
    private const long INTERNAL_DEAD_TIME = 600000; // 10 Min break time
    private readonly List<IRequestHandler> _requestHandlers;
    private readonly TokenHandler _tokenHandler;
    /// <summary>
    /// Starts at long.MinValue so the first error always notifies: long.MinValue + 600000 stays far
    /// below any current time and does not overflow.
    /// </summary>
    private long _timeLastNotificationSend = long.MinValue;

    /// <summary>
    /// Initializes a new instance of the <see cref="HttpContextHandler" />
    /// </summary>
    public HttpContextHandler(IEntityAgent entityAgent, RuntimeAxisBodyCamConnector entity, INotificationHandler notificationHandler)
    {
        _notificationHandler = notificationHandler;
        // The secret is random for each instance and held only in memory, so TokenHandler works
        // with a key that exists only for this instance's lifetime.
        _tokenHandler = new TokenHandler(GenerateTokenSecret(TOKEN_SECRET_LENGTH));
        // Order matters: Handle uses the first handler whose CanHandleRequest accepts the request.
        // The auth, user and storage handlers all receive the same entity instance.
        _requestHandlers = new List<IRequestHandler>
        {
            new AuthRequestHandler(_tokenHandler, entity),
            new CapabilitiesRequestHandler(),
            new UserRequestHandler(entityAgent, entity),
            new DeviceRequestHandler(),
            new StorageRequestHandler(entity, new FileSystem())
        };
    }

    private static byte[] GenerateTokenSecret(int length)
    {
        var buffer = new byte[length];
        var generator = new SecureRandom();
        generator.NextBytes(buffer);
        return buffer;
    }

    /// <summary>
    /// Handles the request from the AXIS Body Cam with the right RequestHandler
    /// </summary>
    /// <param name="context"> AXIS request</param>
    public void Handle(IHttpContext context)
    {
        // A null context, a null request or a blank URL returns without setting any status or
        // body.
        if (context == null)
            return;

        var request = context.Request;
        var response = context.Response;

        if (request == null || string.IsNullOrWhiteSpace(request.RawUrl))
        {
            return;
        }
        
        try
        {
            var requestHandler = _requestHandlers.Where(requestHandler =>
                requestHandler.CanHandleRequest(request));
            foreach (var handler in requestHandler)
            {
                if (handler.ValidateRequestToken)
                {
                    // Runs before the handler, so a throw here skips HandleRequest and is turned
                    // into an error response by the catch blocks below.
                    _tokenHandler.ValidateToken(request);
                }
            
                var resultStatusCode = handler.HandleRequest(request, response);
                response.StatusCode = (int)resultStatusCode;
                // Returns after the first matching handler, so any later match is never run.
                return;
            }

            // Undocumented problem
            if (request.RawUrl != "/LanratraAliveCheck")
            {
                // Any other unclaimed URL gets BAD_REQUEST. The alive-check path gets no status or
                // body written here.
                WriteErrorResponse(request.HttpMethod, response, AxisHttpStatusCode.BAD_REQUEST);
            }
        }
        catch (AxisHttpException axisHttpException)
        {
            // The exception's message becomes both the response body and the notification text.
            WriteErrorResponse(request.HttpMethod, response, axisHttpException.StatusCode, axisHttpException.Message);
        }
        catch (Exception exception)
        {
            Log.Error(nameof(Handle), "Exception occurred: " + exception.Message);
             
            WriteErrorResponse(request.HttpMethod, response, AxisHttpStatusCode.INTERNAL_SERVER_ERROR, exception.Message);
        }
    }

    /// <summary>
    /// HEAD requests get only the status code and return before the body is written, so they never
    /// trigger a notification. For any other method the body is the message, or the enum name of
    /// the status when no message is given (for example BAD_REQUEST), and ContentLength64 is set to
    /// its UTF-8 byte count.
    /// </summary>
    private void WriteErrorResponse(string requestMethod, IHttpResponse response, AxisHttpStatusCode statusCode, string statusMessage = null)
    {
        response.StatusCode = (int)statusCode;
        if (requestMethod == HttpMethod.Head.Method)
        {
            return;
        }

        var content = statusMessage ?? statusCode.ToString();
        var buffer = Encoding.UTF8.GetBytes(content);
        response.ContentLength64 = buffer.Length;
        response.OutputStream.Write(buffer, 0, buffer.Length);
        
        // Runs after the body is written, so this fallback text goes only into the notification
        // and never into the response.
        if (statusMessage.IsNullOrEmpty())
        {
            statusMessage = $"Unknown request from body worn controller with status code: {statusCode}";
        }

        // A notification is sent only when more than INTERNAL_DEAD_TIME has passed since the last
        // one sent. Suppressed errors do not move the timestamp.
        if (TimeConversion.NowAsLong > _timeLastNotificationSend + INTERNAL_DEAD_TIME)
        {
            _timeLastNotificationSend = TimeConversion.NowAsLong;
            _notificationHandler.SendNotification(statusMessage, EventType.WARNING_10, ErrorCode.ACS_ERROR_CODE_COMMON_POSSIBLE_MANIPULATION);
        }
    }
}
