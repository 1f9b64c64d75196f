/*
 * Lists four call-forwarding choices: off, immediate, or to targets on no answer or immediately.
 */
namespace SEFAUtilServer
{
    public enum CallForwarding
    {
        DisableFwd,

        EnableFwdImmediate,

        EnableFwdToTargetsNoAnswer,

        EnableFwdToTargetsImmediate

    }
}
