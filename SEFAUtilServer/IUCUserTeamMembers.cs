/*
 * Lets UCForwarding and UCUserTeamMembers expose team member lists through one type.
 */
using System.Collections.Generic;

namespace SEFAUtilServer
{
    public interface IUCUserTeamMembers
    {
        List<string> TeamMembers { get; set; }
    }
}
