/*
 * Names the availability states UCPresence reports and SetPresence accepts, including Reset and
 * Unknown.
 */
namespace SEFAUtilServer
{
    public enum PresenceType
    {
        Available,

        Busy,

        DoNotDisturb,

        BeRightBack,

        OffWork,

        Away,

        Offline,

        Reset,

        Unknown,
    }
}
