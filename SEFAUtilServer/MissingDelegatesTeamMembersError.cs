/*
 * Fault detail with only the inherited fields, declared on the four operations taking delegate or
 * team lists.
 */
using System.Runtime.Serialization;

namespace SEFAUtilServer
{
    [DataContract]
    public class MissingDelegatesTeamMembersError : UCUserEndpointFaultBase
    {
    }
}
