/*
 * Distinguishes a delegate group from a team group.
 */
using System;

namespace SEFAUtilServer
{
    public enum DelegateTeamGroupType
    {
        Delegate,

        Team,
    }
}
