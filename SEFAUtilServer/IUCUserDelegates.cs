/*
 * Lets UCForwarding and UCUserDelegates expose their delegate lists through one type.
 */
using System.Collections.Generic;

namespace SEFAUtilServer
{
    public interface IUCUserDelegates
    {
        List<DelegateInfo> Delegates { get; set; }

        List<string> DelegatesThatReceiveCalls { get; set; }
    }
}
