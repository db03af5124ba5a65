using System;
using System.Net;

using NLog;

using RestSharp;

namespace Obsavio.NetworkAccessClient.Common.Utilities
{
    public static class NetUtils
    {
        /// <summary>
        /// Logs one of three outcomes of a request: a successful status (Debug), an error status
        /// from the server (Warn), or no response at all (Error). The callers build the messages,
        /// so they choose what of the request reaches the log.
        /// </summary>
        public static void LogResponse(Logger logger, IRestResponse response, Func<IRestResponse, string> succeeded, Func<IRestResponse, string, string> failed, Func<IRestResponse, string, string> noResponse)
        {
            if (response.ResponseStatus != ResponseStatus.Completed)
            {
                logger.Error(noResponse(response, response.ErrorMessage));
            }
            else if (response.IsSuccessful)
            {
                logger.Debug(succeeded(response));
            }
            else
            {
                logger.Warn(failed(response, (int)response.StatusCode + " " + response.StatusDescription));
            }
        }
    }
}
