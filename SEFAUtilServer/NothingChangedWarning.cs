/*
 * Fault detail adding no fields, declared on per-user Set operations except SetUserContactList.
 */
using System.Runtime.Serialization;

namespace SEFAUtilServer
{
    [DataContract]
    public class NothingChangedWarning : UCUserEndpointFaultBase
    {
    }
}
