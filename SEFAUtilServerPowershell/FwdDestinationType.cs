#pragma warning disable 1591

namespace SEFAUtilServer
{
    /// <summary>
    /// Call Forwarding Destination Type (where to send "forwarded" calls)
    /// </summary>
    public enum FwdDestinationType
    {
        /// <summary>
        /// Send Forwrd to UCWA URL of target "To Voicemail"
        /// </summary>
        Voicemail = 0,
        /// <summary>
        /// Send Forwrd to UCWA URL of target "To My Delegates"
        /// </summary>
        Delegates = 1,
        /// <summary>
        /// Send Forwrd to UCWA URL of target "To Other"
        /// </summary>
        Other = 2
    }
}

#pragma warning restore 1591
