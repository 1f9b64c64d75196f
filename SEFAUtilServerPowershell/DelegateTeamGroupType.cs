/*
 * Selects between a delegate group and a team group.
 */
#pragma warning disable 1591

namespace SEFAUtilServer
{
    public enum DelegateTeamGroupType
    {
        Delegate = 0,
        Team = 1,
    }
}

#pragma warning restore 1591
