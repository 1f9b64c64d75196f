/*
 * Serializable forwarding snapshot returned by GetUserForwardingV2: a status, nullable destination
 * kinds, other and unanswered-call targets, and delegate and team lists. Implementing the three
 * list and delay interfaces lets code read delegates, team members and ring delay the same way
 * from this type, UCUserDelegates or UCUserTeamMembers.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SEFAUtilServer
{
    [DataContract]
    public class UCForwarding : SSUserBase, IUCUserDelegates, IUCUserTeamMembers, IUCDelegateTeamDelayRingTime
    {
        [DataMember]
        public ForwardingStatus ForwardingStatus
        { get; set; }


        [DataMember]
        public FwdDestinationType? ForwardingDestinationType
        { get; set; }


        [DataMember]
        public SimRingDestinationType? SimRingDestinationType
        { get; set; }
        

        [DataMember]
        public string OtherDestination
        { get; set; }

        /// <summary>
        /// Declared int? here, which is the same type as the interface's Int32?, so it satisfies
        /// IUCDelegateTeamDelayRingTime directly.
        /// </summary>
        [DataMember]
        public int? DelegateTeamDelayRingTime
        { get; set; }

        [DataMember]
        public bool? UnansweredCallToVoicemail
        { get; set; }

        [DataMember]
        public string UnansweredCallOtherDestination
        { get; set; }

        [DataMember]
        public int? UnansweredCallWaitTime
        { get; set; }

        [DataMember]
        public List<DelegateInfo> Delegates
        { get; set; }

        [DataMember]
        public List<string> DelegatesThatReceiveCalls
        { get; set; }

        [DataMember]
        public List<string> TeamMembers
        { get; set; }
    }
}
