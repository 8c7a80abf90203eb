/*
 * Opens and closes sessions with a REST service at a caller-supplied base URL. GetSessionId posts
 * the token as a JSON string of its Base64 text and returns the response body with surrounding
 * quotes removed, or null when the call fails or throws; CloseSession sends a DELETE with the
 * session ID and only logs failures.
 */
namespace SolneDor.BusinessLogic.NorneLia
{
  using System;

  using RestSharp;

  using SolneDor.Base;

  public class NorneLiaAgent : INorneLiaAgent
  {
    public string GetSessionId(string restUrl, byte[] tokenBytes)
    {
      try
      {
        var clientOptions =  new RestClientOptions(restUrl);
        var client = new RestClient(clientOptions);
        var tokenBase64 = Convert.ToBase64String(tokenBytes);
        var request = new RestRequest("/api/QVMSLogin");
        request.AddHeader("Content-Type", "application/json");
        // The quotes make the body a JSON string literal; Base64 text contains no characters that
        // need escaping inside it.
        request.AddParameter("application/json", "\"" + tokenBase64 + "\"", ParameterType.RequestBody);

        var response = client.Post(request);
        if (response.IsSuccessful)
        {
          return response.Content?.Trim('"');
        }

        Log.Error("GetSessionId", $"Get Session ID call failed.");
      }
      catch (Exception e)
      {
        Log.Error("GetSessionId", $"Get Session ID call failed with exception {e}");
      }

      return null;
    }

    public void CloseSession(string restUrl, string sessionId)
    {
      try
      {
        var clientOptions = new RestClientOptions(restUrl);
        var client = new RestClient(clientOptions);
        var request = new RestRequest("/api/Logout").AddParameter("sessionId", sessionId ?? "");

        client.Delete(request);
      }
      catch (Exception e)
      {
        Log.Error(nameof(CloseSession), $"Close session call failed with exception {e}");
      }
    }

    private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(NorneLiaAgent));
  }
}
