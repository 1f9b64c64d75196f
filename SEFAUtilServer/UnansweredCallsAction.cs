/*
 * Unanswered-call choices; DoNotChange is the zero default, so an unset value sends DoNotChange.
 */
namespace SEFAUtilServer
{
    public enum UnansweredCallsAction
    {
        DoNotChange,

        Voicemail,

        Other
    }
}
