/*
 * Four call-forwarding modes: off, immediate, or to targets on no answer or immediately.
 */
#pragma warning disable 1591

namespace SEFAUtilServer
{
    public enum CallForwarding
    {
        DisableFwd = 0,
        EnableFwdImmediate = 1,
        EnableFwdToTargetsNoAnswer = 2,
        EnableFwdToTargetsImmediate = 3,
    }
}

#pragma warning restore 1591
