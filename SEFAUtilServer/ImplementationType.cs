/*
 * Lists the implementation choices that RegisterSefautilServer accepts.
 */
namespace SEFAUtilServer
{
    public enum ImplementationType
    {
        SelfImplement,
        PartnerImplement,
        Partner
    }
}
