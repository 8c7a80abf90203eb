/*
 * Serves a fixed capabilities document at /v1.0/storage/System/Capabilities.json. Each GET
 * receives the same JSON, which says user ID keys are stored but bookmarks and read-system IDs are
 * not. The JSON goes out with an explicit length, a byte-range header and an Etag derived from its
 * bytes.
 */
using SolneDor.VersatileApplicationBase.AxisBodyCamConnector.Adapter;
using SolneDor.VersatileApplicationBase.AxisBodyCamConnector.Metadata;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Net.Http;

namespace SolneDor.VersatileApplicationBase.AxisBodyCamConnector.Handler
{
  public class CapabilitiesRequestHandler : IRequestHandler
  {
    private const string ETAG = "Etag";

    public bool ValidateRequestToken => true; 

    public AxisHttpStatusCode HandleRequest(IHttpRequest request, IHttpResponse response)
    {
      // Capabilities exposes StoreAndRead through a getter only, so this nested initializer sets
      // flags on the instance it already owns.
      var capabilities = new Capabilities {StoreAndRead = {StoreBookmarks = false, StoreReadSystemID = false, StoreUserIDKey = true}};
      WriteResponse(response, capabilities);
      return AxisHttpStatusCode.OK;
    }

    public bool CanHandleRequest(IHttpRequest request)
    {
      return request.HttpMethod == HttpMethod.Get.Method 
        && request.RawUrl.Equals("/v1.0/storage/System/Capabilities.json");
    }

    private void WriteResponse(IHttpResponse response, Capabilities capabilities)
    {
      // Length and Etag are both computed from the UTF-8 bytes, and every header is set before any
      // body byte is written to OutputStream.
      var json = JsonConvert.SerializeObject(capabilities);
      var buffer = Encoding.UTF8.GetBytes(json);
      response.SendChunked = false;
      response.ContentType = "application/json";
      response.ContentLength64 = buffer.Length;
      response.AppendHeader(HttpResponseHeader.AcceptRanges.ToString(), "bytes");
      using (MD5 md5 = MD5.Create())
      {
        var hash = md5.ComputeHash(buffer);
        // Each hash byte becomes two lowercase hex digits, so the 16-byte MD5 yields a
        // 32-character Etag.
        var hashStr = string.Join(string.Empty, hash.Select(b => b.ToString("x2")));
        response.AppendHeader(ETAG, hashStr);
      }
      response.OutputStream.Write(buffer, 0, buffer.Length);
    }
  }
}
