/*
 * Gives the forwarding state UCForwarding reports; Off is the zero default.
 */
namespace SEFAUtilServer
{
    public enum ForwardingStatus
    {
        Off,

        Forward,

        SimRing
    }
}
