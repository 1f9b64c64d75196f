/*
 * Three forwarding actions: disable forwarding, enable forwarding, or enable simultaneous ring.
 */
#pragma warning disable 1591

namespace SEFAUtilServer
{
    public enum ForwardingAction
    {
        DisableFwd = 0,
        EnableFwd = 1,
        EnableSimring = 2,
    }
}

#pragma warning restore 1591
