/*
 * Abstract serializable base giving a display name and SIP address to the user-scoped reply and
 * fault types.
 */
using System.Runtime.Serialization;

namespace SEFAUtilServer
{
    [DataContract]
    public abstract class SSUserBase
    {
        [DataMember]
        public string DisplayName
        { get; set; }

        [DataMember]
        public string SipAddress
        { get; set; }
    }
}
