/*
 * Presence states reported by UCPresence; Set-CsUserPresence refuses Unknown before calling the
 * service.
 */
#pragma warning disable 1591

namespace SEFAUtilServer
{
    public enum PresenceType
    {
        Available = 0,

        Busy = 1,

        DoNotDisturb = 2,

        BeRightBack = 3,

        OffWork = 4,

        Away = 5,

        Offline = 6,

        Reset = 7,

        Unknown = 8,
    }
}

#pragma warning restore 1591
