/*
 * Fault detail declared on every per-user operation, adding a source and diagnostic text to the
 * base message.
 */
using System.Runtime.Serialization;

namespace SEFAUtilServer
{
    [DataContract]
    public class UserEndpointNotCreatedError : UCUserEndpointFaultBase
    {
        [DataMember]
        public string Source
        { get; set; }

        [DataMember]
        public string DiagnosticInformation
        { get; set; }
    }
}
