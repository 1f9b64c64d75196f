/*
 * Names the device kinds that UCPresence.PresenceSource reports, with Undefined as the zero
 * default.
 */
namespace SEFAUtilServer
{
    public enum DeviceType
    {
        Undefined,

        Computer,

        DeskPhone,

        Mobile,

        Web,

        Custom
    }
}
