using System.Collections.Generic;

using Newtonsoft.Json;

using RestSharp;

using Obsavio.NetworkAccessClient.Common.Utilities;

namespace Obsavio.NetworkAccessClient.Common.WebApi
{
    public partial class CloudGenWanProvider
    {
        /// <summary>
        /// The one object the service answers with is the account's list of virtual WANs; a call
        /// that fails or gets no answer is logged and gives null.
        /// </summary>
        private object GetResponseObjectFromRequest(IRestRequest request)
        {
            var response = GetResponseFromRequest(request);

            NetUtils.LogResponse(_logger, response, resp => HostName + " succeeded", (resp, error) => HostName + " failed: " + error, (resp, error) => HostName + " didn't respond: " + error);

            if (!response.IsSuccessful)
            {
                return null;
            }

            return JsonConvert.DeserializeObject<List<VirtualWANEntry>>(response.Content);
        }
    }
}
