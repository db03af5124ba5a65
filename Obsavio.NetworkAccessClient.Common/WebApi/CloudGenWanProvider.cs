/*
 * Fetches CloudGen WAN configuration and VPN client configuration text over HTTP, and builds VPN
 * profile names and profiles from them. Each endpoint method puts the session's account id and
 * token into a relative resource path, then sends it through one of the request helpers to the
 * shared RestClient. SetSession must be called before any endpoint method, because every path is
 * built from the stored session. The host comes from the environment once, in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using NLog;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

using RestSharp;

using Obsavio.NetworkAccessClient.Common.Config;
using Obsavio.NetworkAccessClient.Common.Utilities;

namespace Obsavio.NetworkAccessClient.Common.WebApi
{
    public partial class CloudGenWanProvider : IDataProvider
    {
        private static Logger _logger = LogManager.GetCurrentClassLogger();

        private static string DefaultHostName = "https://api.example";

        private RestClient          _client;
        private CloudServiceSession _session;

        /// <summary>
        /// The host is read from the BNAC_PROVIDER_HOST environment variable, and DefaultHostName
        /// is used when that variable is unset or empty. The RestClient is bound to this host here,
        /// so a different host needs a new instance. authHost is only stored.
        /// </summary>
        public CloudGenWanProvider(string authHost)
        {
            HostName = Environment.GetEnvironmentVariable("BNAC_PROVIDER_HOST");

            if (String.IsNullOrEmpty(HostName)) {
                HostName = DefaultHostName;
            }

            AuthHost = authHost;

            _client = new RestClient(HostName);
        }

        public string HostName { get; private set; }
        public string AuthHost { get; private set; }

        /// <summary>
        /// This must run before any endpoint method, since GetClientAuthString dereferences
        /// _session and would throw on null.
        /// </summary>
        public void SetSession(CloudServiceSession serviceSession)
        {
            _session = serviceSession;
        }

        /// <summary>
        /// Joins account id and session token as two path segments, e.g. "a1" and "t9" give
        /// "a1/t9"; this string is placed directly into request paths.
        /// </summary>
        private string GetClientAuthString()
        {
            return _session.AuthToken.AccountId + "/" + _session.AuthToken.SessionToken;
        }

        /// <summary>
        /// Times only the Execute call and returns the response unchanged, whatever its status.
        /// </summary>
        private IRestResponse GetResponseFromRequest(IRestRequest request)
        {
            var timer    = Stopwatch.StartNew();
            var response = _client.Execute(request);

            timer.Stop();

            // The lambda delays building the message until NLog has debug logging enabled.
            _logger.Debug(() => request.Method + " request to " + HostName + " returned " + response.StatusCode + " in " + timer.ElapsedMilliseconds + " ms");

            return response;
        }
        /// <summary>
        /// new Uri throws UriFormatException for relative or malformed text, so this helper only
        /// takes absolute URLs; AbsoluteUri passes on the normalized form.
        /// </summary>
        private object GetResponseObjectFromUrlText(string urlText, Method httpMethod)
        {
            var uri = new Uri(urlText);

            return GetResponseObjectFromUrl(uri.AbsoluteUri, httpMethod);
        }
        /// <summary>
        /// Sends a JSON body with camel-cased property names, and times out after 8000 ms.
        /// </summary>
        private object GetResponseObjectFromUrl(string url, Method httpMethod)
        {
            var request = new RestRequest(url)
                {
                    Method             = httpMethod,
                    RequestFormat      = DataFormat.Json,
                    JsonSerializer     = RestSharpJsonNetSerializer.WithCustomNamingStrategy<CamelCaseNamingStrategy>(),
                    Timeout            = 8000,
                    Resource           = url
                };

            return GetResponseObjectFromRequest(request);
        }
        /// <summary>
        /// No format, serializer or timeout is set here, so RestSharp's defaults apply, unlike
        /// GetResponseObjectFromUrl.
        /// </summary>
        private object GetResponseObjectFromUrlString(string urlString, Method httpMethod)
        {
            var request = new RestRequest(urlString)
            {
                Method = httpMethod,
                Resource = urlString
            };

            return GetResponseObjectFromRequest(request);
        }
        private string GetResponseContentFromUrl(string urlPath, Method httpMethod)
        {
            var request = new RestRequest(urlPath)
            {
                Method = httpMethod,
                Resource = urlPath
            };

            var response = GetResponseFromRequest(request);

            // Only logs success, failure or no response against the host.
            NetUtils.LogResponse(_logger, response, resp => HostName + " succeeded", (resp, error) => HostName + " failed", (resp, error) => HostName + " didn't respond");

            // Content is returned even for error or missing responses, so callers must handle
            // empty or error text.
            return response.Content;
        }

        // Methods for querying API endpoints

        public List<VirtualWANEntry> GetAllConfigurations()  //Get All Configurations
        {
            // Account "a1" and token "t9" give "azadmin/cloudgen-wan/config/a1/t9", relative to
            // HostName.
            var resource   = "azadmin/cloudgen-wan/config/" + GetClientAuthString();             //accountId/sessionToken
            var response   = GetResponseObjectFromUrlString(resource, Method.GET);
            // The direct cast throws InvalidCastException if the returned object is not this list
            // type.
            return (List<VirtualWANEntry>)response;
        }

        public string GetClientConfigFromGatewayUUid(string gatewayUUid)
        {
            // Takes a GatewayEntry.UUid; the site variant below differs only in its "site" path
            // segment.
            var resource   = "vpnapi/azwan/vpnclient/gateway/" + GetClientAuthString() + "/" + gatewayUUid;
            
            return GetResponseContentFromUrl(resource, Method.GET);
        }
        public string GetClientConfigFromSiteUUid(string siteUUid)
        {
            var resource   = "vpnapi/azwan/vpnclient/site/" + GetClientAuthString() + "/" + siteUUid;
            
            return GetResponseContentFromUrl(resource, Method.GET);
        }

        /// <summary>
        /// For example, "eu", "hub1" and "e1" give "cgen:eu_hub1_e1"; String.Join writes null parts
        /// as empty text.
        /// </summary>
        public string GetVPNProfileName(string regionName, string hubName, string entryName)
        {
            var parts = new[] {regionName, hubName, entryName};

            return "cgen:" + String.Join("_", parts);
        }

        /// <summary>
        /// A new factory is created on each call, and the work is passed to it unchanged.
        /// </summary>
        public VPNProfile CreateVPNProfileFromConfig(string config, int autoconnect, VPNProfileContext profileContext)
        {
            var profileFactory = new VPNProfileFactory();

            return profileFactory.CreateVPNProfileFromConfig(config, autoconnect, profileContext);
        }
    }
}
