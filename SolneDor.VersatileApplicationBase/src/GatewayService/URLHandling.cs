/*
 * Builds a small HTML page whose script sends the browser to the web client start page on the
 * given host, and returns it as a stream for the web service response. The host is escaped for a
 * single-quoted script string, and the page is encoded as UTF-8. The content type is set to HTML
 * only when a WCF web operation context exists.
 */
using System;
using System.Linq;
using System.Text;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using System.ServiceModel.Web;
using System.IO;


namespace SolneDor.GatewayService
{
    internal class URLHandling : Handling
    {
        public URLHandling(IGatewayServiceLogic gatewayServiceLogic)
            : base(gatewayServiceLogic)
        {
        }

        public Stream Request_Client_URL(string host)
        {
            try
            {
                //create memory stream
                using (MemoryStream stream = new MemoryStream())
                {
                    // keep the host inside the script string literal
                    string safeHost = (host ?? string.Empty).Replace("\\", "\\\\").Replace("'", "\\'").Replace("<", "\\x3C");

                    // create html file
                    StringBuilder sb = new StringBuilder();
                    // Backslashes are doubled before quotes are escaped. In the other order, the
                    // backslash added for a quote would itself be doubled and the quote would end
                    // the string; here a'b becomes a\'b. The character < becomes \x3C, so the host
                    // cannot close the script element. A null host yields the relative path
                    // /clientstart.html.
                    sb.AppendLine(@"<!DOCTYPE HTML>");
                    sb.AppendLine(@"<html>");
                    sb.AppendLine(@"<head>");
                    sb.AppendLine(@"<meta charset=""utf-8"">");
                    sb.AppendLine(@"<title>Cayuga Webclient Forward</title>");
                    sb.AppendLine(@"<script type=""text/javascript"">");
                    sb.AppendLine("window.location.href = '" + safeHost + "/clientstart.html'");
                    sb.AppendLine("</script>");
                    sb.AppendLine(@"</head>");
                    sb.AppendLine(@"<body>");
                    sb.AppendLine(@"</body>");
                    sb.AppendLine(@"</html>");

                    // get bytes of string
                    byte[] data = new UTF8Encoding().GetBytes(sb.ToString());

                    // write bytes to memory stream
                    stream.Write(data, 0, data.Length);

                    // set context type of OutgoingResponse as set in http context
                    if (WebOperationContext.Current != null)
                    {
                        // The written stream is disposed by its using block, so a new stream over
                        // a copy of its bytes is returned, starting at position 0.
                        WebOperationContext.Current.OutgoingResponse.ContentType = @"text/html";
                    }

                    // return modified memory stream
                    return new MemoryStream(stream.ToArray());
                }
            }
            catch (Exception ex)
            {
                // Any failure while building the page returns null instead of a stream.
                Log.Error("Request_Client_URL", " Exception occured: " + ex.Message);
                return null;
            }
        }
    }
}
