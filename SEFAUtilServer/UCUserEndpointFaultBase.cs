/*
 * Base fault detail adding a message to the inherited display name and SIP address.
 */
using System.Runtime.Serialization;

namespace SEFAUtilServer
{
    [DataContract]
    public class UCUserEndpointFaultBase : SSUserBase
    {
        [DataMember]
        public string Message
        { get; set; }
    }
}
