// Stand-in for UCMA 5.0, namespace Microsoft.Rtc.Signaling: only the members that SEFAUtil Server calls.
// Requests go to the in-memory server of the endpoint's CollaborationPlatform (SimulatedServer).
using Microsoft.Rtc.Collaboration;

using System;
using System.Net.Mime;
using System.Text;

namespace Microsoft.Rtc.Signaling
{
    /// <summary>
    /// A SIP address.
    /// </summary>
    public class RealTimeAddress
    {
        public RealTimeAddress(string uri)
        {
            Uri = uri ?? throw new ArgumentNullException(nameof(uri));
        }

        public string Uri { get; }
    }

    /// <summary>
    /// The signaling endpoint under a LocalEndpoint.
    /// </summary>
    public class RealTimeEndpoint
    {
        internal RealTimeEndpoint(SimulatedServer server, string ownerUri)
        {
            Server = server;
            OwnerUri = ownerUri;
        }

        internal SimulatedServer Server { get; }

        public string OwnerUri { get; }
    }

    /// <summary>
    /// The response to a SIP request.
    /// </summary>
    public class SipResponseData
    {
        private readonly string body;

        internal SipResponseData(int responseCode, string body)
        {
            ResponseCode = responseCode;
            this.body = body;
        }

        public int ResponseCode { get; }

        public string GetMessageBodyString()
        {
            return body;
        }
    }

    public class RealTimeException : Exception
    {
        public RealTimeException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Thrown when an endpoint cannot register with the server.
    /// </summary>
    public class RegisterException : RealTimeException
    {
        public RegisterException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Thrown when the server answers a request with a failure response.
    /// </summary>
    public class FailureResponseException : RealTimeException
    {
        internal FailureResponseException(int responseCode, string reason, string body = "") : base(reason)
        {
            ResponseData = new SipResponseData(responseCode, body);
        }

        public SipResponseData ResponseData { get; }
    }

    /// <summary>
    /// A SIP SERVICE request sent on behalf of the endpoint's owner.
    /// </summary>
    public class SipServiceRequest
    {
        private readonly RealTimeEndpoint endpoint;
        private readonly ContentType contentType;
        private readonly byte[] body;

        public SipServiceRequest(RealTimeEndpoint endpoint, ContentType contentType, byte[] body)
        {
            this.endpoint = endpoint;
            this.contentType = contentType;
            this.body = body;
        }

        public IAsyncResult BeginService(AsyncCallback userCallback, object state)
        {
            return Apm.Begin(() => endpoint.Server.Service(endpoint.OwnerUri, contentType.MediaType, Encoding.UTF8.GetString(body)), userCallback, state);
        }

        public SipResponseData EndService(IAsyncResult result)
        {
            return Apm.End<SipResponseData>(result);
        }
    }
}
