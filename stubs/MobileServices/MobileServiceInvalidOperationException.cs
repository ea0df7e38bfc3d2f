// Replacement for the Azure Mobile Apps client (Microsoft.WindowsAzure.MobileServices): the error of a failed backend call.
using System;
using System.Net.Http;

namespace Microsoft.WindowsAzure.MobileServices
{
    /// <summary>Thrown when the backend answers a call with an error status.</summary>
    public class MobileServiceInvalidOperationException : InvalidOperationException
    {
        /// <summary>Creates the error for a request and the backend's answer to it.</summary>
        public MobileServiceInvalidOperationException(string message, HttpRequestMessage request, HttpResponseMessage response)
            : base(message)
        {
            Request = request;
            Response = response;
        }

        /// <summary>The request that failed.</summary>
        public HttpRequestMessage Request { get; private set; }

        /// <summary>The backend's answer (its StatusCode tells why).</summary>
        public HttpResponseMessage Response { get; private set; }
    }
}
