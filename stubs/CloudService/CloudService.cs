// Stand-in for the cloud service that CloudGenWanProvider (008) asks, a server that is not in this
// code base. It listens on http://127.0.0.1:<port>/ and answers the provider's three GET paths from
// its data file (accounts with their session tokens, virtual WANs with gateways and sites):
//   azadmin/cloudgen-wan/config/<account>/<token>                the account's virtual WANs (JSON)
//   vpnapi/azwan/vpnclient/gateway/<account>/<token>/<uuid>      a gateway's client configuration
//   vpnapi/azwan/vpnclient/site/<account>/<token>/<uuid>         a site's client configuration
// A client configuration is profile XML, named as the client names its cloud profiles
// (cgen:<region>_<hub>_<gateway or site>); a site takes region, hub and authentication method
// from its gateway. An unknown account or token gets 401, an unknown UUID or path 404.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CloudService
{
    public class CloudService
    {
        private const string ConfigPath = "azadmin/cloudgen-wan/config/";
        private const string ClientPath = "vpnapi/azwan/vpnclient/";

        private readonly HttpListener m_listener = new HttpListener();
        private readonly JArray m_accounts;

        public CloudService(int port, string dataFile)
        {
            m_accounts = (JArray)JObject.Parse(File.ReadAllText(dataFile))["Accounts"];
            m_listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        }

        public void Start()
        {
            m_listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            m_listener.Close();
        }

        private void Serve()
        {
            while (m_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = m_listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                using (HttpListenerResponse response = context.Response)
                {
                    string contentType = "application/json";
                    HttpStatusCode status = context.Request.HttpMethod == "GET"
                        ? Answer(Uri.UnescapeDataString(context.Request.Url.AbsolutePath.TrimStart('/')), out string body, ref contentType)
                        : Error(HttpStatusCode.MethodNotAllowed, out body);
                    byte[] bytes = Encoding.UTF8.GetBytes(body);
                    response.StatusCode = (int)status;
                    response.ContentType = contentType;
                    response.ContentLength64 = bytes.Length;
                    response.OutputStream.Write(bytes, 0, bytes.Length);
                }
            }
        }

        private static HttpStatusCode Error(HttpStatusCode status, out string body)
        {
            body = JsonConvert.SerializeObject(new { error = status.ToString() });
            return status;
        }

        /// <summary>
        /// The account whose id and token the path's "<account>/<token>" part names, or null.
        /// </summary>
        private JToken FindAccount(string auth)
        {
            string[] parts = auth.Split(new[] { '/' }, 2);
            return parts.Length == 2
                ? m_accounts.FirstOrDefault(a => (string)a["AccountId"] == parts[0] && (string)a["SessionToken"] == parts[1])
                : null;
        }

        private HttpStatusCode Answer(string path, out string body, ref string contentType)
        {
            if (path.StartsWith(ConfigPath))
            {
                JToken account = FindAccount(path.Substring(ConfigPath.Length));
                if (account == null)
                    return Error(HttpStatusCode.Unauthorized, out body);
                body = (account["VirtualWANs"] ?? new JArray()).ToString(Formatting.None);
                return HttpStatusCode.OK;
            }

            if (!path.StartsWith(ClientPath))
                return Error(HttpStatusCode.NotFound, out body);

            // <kind>/<account>/<token>/<uuid>
            string[] parts = path.Substring(ClientPath.Length).Split('/');
            if (parts.Length != 4 || (parts[0] != "gateway" && parts[0] != "site"))
                return Error(HttpStatusCode.NotFound, out body);
            JToken found = FindAccount(parts[1] + "/" + parts[2]);
            if (found == null)
                return Error(HttpStatusCode.Unauthorized, out body);

            foreach (JToken wan in found["VirtualWANs"] ?? new JArray())
            {
                JToken entry = (wan[parts[0] == "gateway" ? "Gateways" : "Sites"] ?? new JArray()).FirstOrDefault(e => (string)e["UUid"] == parts[3]);
                if (entry == null)
                    continue;
                JToken gateway = parts[0] == "gateway" ? entry
                    : (wan["Gateways"] ?? new JArray()).FirstOrDefault(g => (string)g["Name"] == (string)entry["GatewayName"]);
                body = new XElement("VPNProfile",
                    new XElement("Name", "cgen:" + gateway?["RegionName"] + "_" + gateway?["HubName"] + "_" + entry["Name"]),
                    new XElement("ServerAddress", (string)gateway?["ServerAddress"]),
                    new XElement("AuthenticationMethod", (string)gateway?["AuthenticationMethod"] ?? "UserPassword")).ToString();
                contentType = "application/xml";
                return HttpStatusCode.OK;
            }
            return Error(HttpStatusCode.NotFound, out body);
        }
    }
}
