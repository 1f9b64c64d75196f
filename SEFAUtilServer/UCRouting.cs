/*
 * Serializable routing settings returned by GetCsUserForwarding, spread over enable flags, target
 * lists and wait times. Unlike UCForwarding, it holds delegates as plain strings and wait times as
 * TimeSpan values rather than nullable integers. It also has no base class or shared interfaces,
 * so code handling both shapes must convert between them itself.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SEFAUtilServer
{
    [DataContract]
    public class UCRouting
    {
        [DataMember]
        public bool ApplyOnlyDuringWorkHoursFromCalendar
        { get; set; }

        [DataMember]
        public bool BlockCallsEnabled
        { get; set; }

        /// <summary>
        /// List members stay null unless filled, so readers must check them before iterating.
        /// </summary>
        [DataMember]
        public List<string> Breakthrough
        { get; set; }

        [DataMember]
        public bool CallForwardingEnabled
        { get; set; }

        [DataMember]
        public List<string> CallForwardTo
        { get; set; }
        
        [DataMember]
        public bool CallForwardToTargetsEnabled
        { get; set; }
        

        [DataMember]
        public string CategoryName
        { get; set; }

        [DataMember]
        public List<string> ControlledDevice
        { get; set; }

        [DataMember]
        public bool DelegateRingEnabled
        { get; set; }

        [DataMember]
        public List<string> Delegates
        { get; set; }

        [DataMember]
        public string FirstDelegate
        { get; set; }

        /// <summary>
        /// TimeSpan members default to zero rather than null, so a reply cannot tell an unset wait
        /// time from a zero one.
        /// </summary>
        [DataMember]
        public TimeSpan FirstDelegateWaitTime
        { get; set; }

        [DataMember]
        public bool ForwardAudioAppInvitesEnabled
        { get; set; }

        [DataMember]
        public List<string> SimultaneousRing
        { get; set; }

        [DataMember]
        public bool SimultaneousRingEnabled
        { get; set; }

        [DataMember]
        public bool SkipPrimaryEnabled
        { get; set; }

        [DataMember]
        public List<string> Team
        { get; set; }

        [DataMember]
        public TimeSpan TeamOrOtherDelegatesWaitTime
        { get; set; }

        [DataMember]
        public bool TeamRingEnabled
        { get; set; }

        [DataMember]
        public TimeSpan UserOnlyWaitTime
        { get; set; }

        [DataMember]
        public TimeSpan UserWaitTimebeforeTeamOrDelegates
        { get; set; }

        [DataMember]
        public List<string> VoiceEscalation
        { get; set; }

    }
}
