/*
 * Unanswered-call handling for the forwarding operations, with DoNotChange as the zero value.
 */
#pragma warning disable 1591

namespace SEFAUtilServer
{
    public enum UnansweredCallsAction
    {
        DoNotChange = 0,
        Voicemail = 1,
        Other = 2,
    }
}

#pragma warning restore 1591
