/*
 * Names where forwarded calls go, as used by UCForwarding and SetUserForwarding_EnableForward.
 */
namespace SEFAUtilServer
{
    public enum FwdDestinationType
    {
        Voicemail,

        Delegates,

        Other,
    }
}
