/*
 * Data contract for a user's call routing, as returned by GetCsUserForwarding. It holds flags for
 * forwarding, simultaneous ring, delegate and team ring, call blocking and applying rules only in
 * calendar work hours, along with the string lists of targets and the wait times that go with
 * them. Every property has an internal setter, so code outside this assembly only reads it.
 */
#pragma warning disable 1591

namespace SEFAUtilServer
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [DataContractAttribute()]
    public class UCRouting : object
    {
        [DataMemberAttribute()]
        public bool ApplyOnlyDuringWorkHoursFromCalendar
        {
            get;
            internal set;
        }

        [DataMemberAttribute()]
        public bool BlockCallsEnabled
        {
            get;
            internal set;
        }

        /// <summary>
        /// No initializer creates the List members, so each one stays null until it is assigned or
        /// deserialized. Callers must check for null before enumerating it.
        /// </summary>
        [DataMemberAttribute()]
        public List<string> Breakthrough
        {
            get;
            internal set;
        }

        [DataMemberAttribute()]
        public bool CallForwardingEnabled
        {
            get;
            internal set;
        }

        [DataMemberAttribute()]
        public List<string> CallForwardTo
        {
            get;
            internal set;
        }

        [DataMemberAttribute()]
        public bool CallForwardToTargetsEnabled
        {
            get;
            internal set;
        }

        [DataMemberAttribute()]
        public string CategoryName
        {
            get;
            internal set;
        }

        [DataMemberAttribute()]
        public List<string> ControlledDevice
        {
            get;
            internal set;
        }

        [DataMemberAttribute()]
        public bool DelegateRingEnabled
        {
            get;
            internal set;
        }

        [DataMemberAttribute()]
        public List<string> Delegates
        {
            get;
            internal set;
        }

        [DataMemberAttribute()]
        public string FirstDelegate
        {
            get;
            internal set;
        }

        /// <summary>
        /// TimeSpan members read as TimeSpan.Zero when never assigned, so an unset wait time can't
        /// be told apart from an explicit zero.
        /// </summary>
        [DataMemberAttribute()]
        public TimeSpan FirstDelegateWaitTime
        {
            get;
            internal set;
        }

        [DataMemberAttribute()]
        public bool ForwardAudioAppInvitesEnabled
        {
            get;
            internal set;
        }

        [DataMemberAttribute()]
        public List<string> SimultaneousRing
        {
            get;
            internal set;
        }

        /// <summary>
        /// Each Enabled flag is stored on its own, and nothing in this type ties it to its list. A
        /// flag can be true while its list is null or empty.
        /// </summary>
        [DataMemberAttribute()]
        public bool SimultaneousRingEnabled
        {
            get;
            internal set;
        }

        [DataMemberAttribute()]
        public bool SkipPrimaryEnabled
        {
            get;
            internal set;
        }

        [DataMemberAttribute()]
        public List<string> Team
        {
            get;
            internal set;
        }

        [DataMemberAttribute()]
        public TimeSpan TeamOrOtherDelegatesWaitTime
        {
            get;
            internal set;
        }

        [DataMemberAttribute()]
        public bool TeamRingEnabled
        {
            get;
            internal set;
        }

        [DataMemberAttribute()]
        public TimeSpan UserOnlyWaitTime
        {
            get;
            internal set;
        }

        [DataMemberAttribute()]
        public TimeSpan UserWaitTimebeforeTeamOrDelegates
        {
            get;
            internal set;
        }

        [DataMemberAttribute()]
        public List<string> VoiceEscalation
        {
            get;
            internal set;
        }
    }
}
#pragma warning restore 1591
