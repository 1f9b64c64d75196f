/*
 * Plain data holder for a conference's passcode, subject, description and phone and passcode
 * options; ExpiryTime may be null.
 */
using System;

namespace SEFAUtilServer
{
    public class ConferenceInformation
    {
        public string Passcode { get; set; }
        public string Subject { get; set; }
        public string Description { get; set; }
        public bool PhoneAccessEnabled { get; set; }
        public bool IsPasscodeOptional { get; set; }
        public DateTime? ExpiryTime { get; set; }
    }
}
