/*
 * Serializable team settings returned by GetUserTeamMembers: member SIP addresses and a nullable
 * ring delay, exposed through the shared interfaces.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SEFAUtilServer
{
    [DataContract]
    public class UCUserTeamMembers : SSUserBase, IUCUserTeamMembers, IUCDelegateTeamDelayRingTime
    {
        [DataMember]
        public List<string> TeamMembers
        { get; set; }

        [DataMember]
        public int? DelegateTeamDelayRingTime { get; set; }
    }
}
