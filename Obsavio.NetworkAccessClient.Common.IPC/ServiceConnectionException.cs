using System;

namespace Obsavio.NetworkAccessClient.Common.IPC
{
    /// <summary>
    /// Thrown when the system service cannot be reached.
    /// </summary>
    public class ServiceConnectionException : Exception
    {
        public ServiceConnectionException(string message) : base(message)
        {
        }
    }
}
