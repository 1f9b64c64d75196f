/*
 * Data contract that the service's registration operations return. It carries the authorization
 * key, the enterprise and community registration flags, and an optional trial flag, expiration
 * date and app version. The nullable members can be left unset.
 */
#pragma warning disable 1591

namespace SEFAUtilServer
{
    using System;
    using System.Runtime.Serialization;
    
    [DataContractAttribute()]
    public class RegistrationKeyInfo : object
    {
        
        [DataMemberAttribute()]
        public string AuthorizationKey {get; set;}
        
        [DataMemberAttribute()]
        public bool EnterpriseIsRegistered { get; set; }

        [DataMemberAttribute()]
        public bool? EnterpriseIsTrial { get; set; }

        [DataMemberAttribute()]
        public bool CommunityIsRegistered { get; set; }

        [DataMemberAttribute()]
        public DateTime? ExpirationDate { get; set; }
        
        [DataMemberAttribute()]
        public int? AppVersion { get; set; }
    }
}

#pragma warning restore 1591
