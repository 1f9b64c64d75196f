/*
 * Serializable delegate settings returned by GetUserDelegates: full delegate entries, the SIP
 * addresses that receive calls, and a nullable ring delay, all reachable through the shared
 * interfaces.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SEFAUtilServer
{
    [DataContract]
    public class UCUserDelegates : SSUserBase, IUCUserDelegates, IUCDelegateTeamDelayRingTime
    {
        [DataMember]
        public List<DelegateInfo> Delegates { get; set; }
        
        [DataMember]
        public List<string> DelegatesThatReceiveCalls { get; set; }


        [DataMember]
        public int? DelegateTeamDelayRingTime { get; set; }
    }
}
