// Stand-in for the maker's licence-key library. It decodes no key: every key is refused.
using System;

namespace MilevexComputerClasses
{
    /// <summary>
    /// The fields of a decoded licence key, as AuthKey reads them.
    /// </summary>
    public class AttendantProKey
    {
        public string SipDomain { get; set; }
        public DateTime ExpireDate { get; set; }
        public bool IsTrial { get; set; }
        public int AppMajorVersion { get; set; }
        public string AppName { get; set; }
    }

    public static class AttendantProKeyHelpers
    {
        /// <summary>
        /// Refuses every key string: the key format is the maker's and is not reproduced here.
        /// </summary>
        public static AttendantProKey DecodeKeyString(string keyString)
        {
            throw new FormatException("The licence key cannot be decoded.");
        }
    }
}
