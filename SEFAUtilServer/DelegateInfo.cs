/*
 * Carries one delegate's SIP address and a flag for whether that delegate receives calls; its text
 * form is the address alone, or null when the address is unset.
 */
using System.Runtime.Serialization;

namespace SEFAUtilServer
{
    [DataContract]

    public class DelegateInfo
    {
        [DataMember]
        public bool ReceiveCalls
        { get; set; }

        [DataMember]
        public string SipAddress
        { get; set; }

        public override string ToString()
        {
            return SipAddress;
        }
    }
}
