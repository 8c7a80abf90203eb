// Stand-in for the REST implementation of the analytics server's data service (BVI.DataAccess.REST). The server
// can't be had here; the service talks HTTP to the host and port it is given: Connect asks the server's root, Login
// posts the credentials to "login", each answered true on a success status. Without a server both fail, and 061's
// export designer then leaves automatic masking off.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using BVI.DataAccess.Config;
using BVI.DataAccess.Interfaces;
using BVI.DataAccess.Interfaces.DataServices;
using BVI.DataAccess.REST.Channels;
using BVI.DataAccess.REST.Client;
using BVI.DataAccess.REST.Config;
using BVI.DataAccess.REST.EntityMapping;

namespace BVI.DataAccess.REST.Config
{
    public class RESTDataServiceConfig
    {
        /// <param name="timeout">Milliseconds a request may take.</param>
        /// <param name="useHttps">https instead of http.</param>
        /// <param name="keepAlive">Keeps the connection open between requests.</param>
        public RESTDataServiceConfig(int timeout, bool useHttps, bool keepAlive)
        {
            Timeout = timeout;
            UseHttps = useHttps;
            KeepAlive = keepAlive;
        }

        public int Timeout { get; }
        public bool UseHttps { get; }
        public bool KeepAlive { get; }
    }
}

namespace BVI.DataAccess.REST.Client
{
    public class RESTClientProxyFactory
    {
        public HttpClient Create(Uri baseAddress, RESTDataServiceConfig config)
        {
            var client = new HttpClient { BaseAddress = baseAddress, Timeout = TimeSpan.FromMilliseconds(config.Timeout) };
            client.DefaultRequestHeaders.ConnectionClose = !config.KeepAlive;
            return client;
        }
    }
}

namespace BVI.DataAccess.REST.Channels
{
    /// <summary>
    /// Receives what the server pushes; the callers only create it.
    /// </summary>
    public class RESTCallbackReceiver
    {
        public RESTCallbackReceiver(RESTClientProxyFactory clientProxyFactory)
        {
        }
    }
}

namespace BVI.DataAccess.REST.EntityMapping
{
    /// <summary>
    /// Maps the server's entities to the client's; the callers only create it.
    /// </summary>
    public class RESTEntityMapper
    {
    }
}

namespace BVI.DataAccess.REST
{
    public class RESTDataServiceFactory : IDataServiceFactory
    {
        private readonly RESTDataServiceConfig _config;
        private readonly RESTClientProxyFactory _clientProxyFactory;

        public RESTDataServiceFactory(RESTDataServiceConfig config, RESTClientProxyFactory clientProxyFactory,
            RESTCallbackReceiver callbackReceiver, RESTEntityMapper entityMapper, object logger)
        {
            _config = config;
            _clientProxyFactory = clientProxyFactory;
        }

        public IDataService Create() => new RESTDataService(_config, _clientProxyFactory);
    }

    public class RESTDataService : IDataService
    {
        private readonly RESTDataServiceConfig _config;
        private readonly RESTClientProxyFactory _clientProxyFactory;
        private HttpClient _client;

        public RESTDataService(RESTDataServiceConfig config, RESTClientProxyFactory clientProxyFactory)
        {
            _config = config;
            _clientProxyFactory = clientProxyFactory;
        }

        public async Task<bool> Connect(ConnectConfig config)
        {
            var scheme = _config.UseHttps ? "https" : "http";
            _client = _clientProxyFactory.Create(new UriBuilder(scheme, config.Host, config.Port).Uri, _config);
            using (var response = await _client.GetAsync("").ConfigureAwait(false))
                return response.IsSuccessStatusCode;
        }

        public async Task<bool> Login(LoginConfig config)
        {
            if (_client == null)
                return false;
            var fields = new Dictionary<string, string>
            {
                ["singleSignOn"] = config.UseSingleSignOn.ToString(),
                ["activeDirectory"] = config.UseActiveDirectory.ToString(),
                ["domain"] = config.Domain ?? ""
            };
            if (!config.UseSingleSignOn)
            {
                fields["user"] = config.User ?? "";
                fields["password"] = config.Password ?? "";
                fields["password2"] = config.Password2 ?? "";
            }
            using (var response = await _client.PostAsync("login", new FormUrlEncodedContent(fields)).ConfigureAwait(false))
                return response.IsSuccessStatusCode;
        }
    }
}
