/*
 * Implementation kind passed to the service's RegisterSefautilServer registration operation.
 */
#pragma warning disable 1591

namespace SEFAUtilServer
{
    public enum ImplementationType
    {
        SelfImplement = 0,
        PartnerImplement = 1,
        Partner = 2,
    }
}

#pragma warning restore 1591
