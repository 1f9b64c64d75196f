/*
 * Names simultaneous-ring targets, used by UCForwarding and SetUserForwarding_EnableSimRing.
 */
namespace SEFAUtilServer
{
    public enum SimRingDestinationType
    {
        Delegates,

        Team,

        Other,
    }
}
