/*
 * Keeps one shared web request and one web client, both created and set to use no proxy by the
 * static constructor on first use of the class.
 */
using System.Net;

namespace Ocularis
{
    public static class GlobalProxySetting
    {
        public static HttpWebRequest m_httpWebRequest;
        
        public static WebClient m_webClient;

        static GlobalProxySetting()
        {
            m_httpWebRequest = (HttpWebRequest) HttpWebRequest.Create("http://www.google.com");
            
            m_webClient = new WebClient();

            m_httpWebRequest.Proxy = null;
            
            m_webClient.Proxy = null;
        }

        public static void SetGlobalProxy()
        {
        }
    }
}
