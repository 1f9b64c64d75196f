/*
 * Serializable reply of the three registration operations: the key, whether it is registered, and
 * optional trial, expiry, version and error details. The nullable members let a reply leave those
 * values out.
 */
using System;
using System.Runtime.Serialization;

namespace SEFAUtilServer
{
    [DataContract]
    public class RegistrationKeyInfo
    {
        [DataMember]
        public string AuthorizationKey
        { get; set; }

        [DataMember]
        public bool IsRegistered
        { get; set; }

        [DataMember]
        public bool? IsTrial
        { get; set; }

        [DataMember]
        public DateTime? ExpirationDate
        { get; set; }

        [DataMember]
        public int? AppVersion
        { get; set; }

        [DataMember]
        public string RegistrationError
        { get; set; }
    }
}
