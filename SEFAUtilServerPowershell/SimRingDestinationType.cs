/*
 * Simultaneous-ring target for SetUserForwarding_EnableSimRing: delegates, team or another
 * destination.
 */
#pragma warning disable 1591

namespace SEFAUtilServer
{
    public enum SimRingDestinationType
    {
        Delegates = 0,
        Team = 1,
        Other = 2,
    }
}

#pragma warning restore 1591
