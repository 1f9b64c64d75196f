/*
 * Device categories reported as UCPresence.PresenceSource, with Undefined as the zero value.
 */
#pragma warning disable 1591

namespace SEFAUtilServer
{
    public enum DeviceType
    {
        Undefined = 0,

        Computer = 1,

        DeskPhone = 2,

        Mobile = 3,

        Web = 4,

        Custom = 5,
    }
}

#pragma warning restore 1591
