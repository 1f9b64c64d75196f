/*
 * Lists three forwarding actions: forwarding off, forwarding on, or simultaneous ring.
 */
namespace SEFAUtilServer
{
    public enum ForwardingAction
    {
        DisableFwd,

        EnableFwd,

        EnableSimring
    }
}
