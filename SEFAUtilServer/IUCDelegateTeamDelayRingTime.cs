/*
 * Shares one nullable ring-delay value across UCForwarding, UCUserDelegates and UCUserTeamMembers.
 */
using System;

namespace SEFAUtilServer
{
    public interface IUCDelegateTeamDelayRingTime
    {
        Int32? DelegateTeamDelayRingTime { get; set; }
    }
}
