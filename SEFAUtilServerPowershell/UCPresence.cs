/*
 * Data contract for a user's presence, returned by GetPresence and written to the pipeline by
 * Get-CsUserPresence. Its setters are internal, so code outside this assembly only reads the
 * values. ToString builds one line of name:value pairs, each followed by a comma and a space, and
 * leaves out empty text fields and a zero inactive duration.
 */
#pragma warning disable 1591

namespace SEFAUtilServer
{
    using System;
    using System.Text;
    using System.Runtime.Serialization;

    [DataContractAttribute()]
    public class UCPresence : object
    {
        [DataMemberAttribute()]
        public PresenceType Availability { get; internal set; }

        [DataMemberAttribute()]
        public long AvailabilityValue { get; internal set; }

        [DataMemberAttribute()]
        public string ActivityToken { get; internal set; }

        [DataMemberAttribute()]
        public string ActivityText { get; internal set; }

        [DataMemberAttribute()]
        public DeviceType PresenceSource { get; internal set; }

        [DataMemberAttribute()]
        public TimeSpan InactiveDuration { get; internal set; }

        [DataMemberAttribute()]
        public string TimeZoneName { get; internal set; }

        [DataMemberAttribute()]
        public long TimeZoneBias { get; internal set; }

        public override string ToString()
        {
            StringBuilder presenceBuilder = new StringBuilder();
            // Example: Available, value 3500, source Computer, no optional fields and bias 0 gives
            // "Availability:Available, AvailabilityValue:3500, PresenceSource:Computer,
            // TimeZoneBias:0, ".
            presenceBuilder.AppendFormat("{0}:{1}, ", "Availability", Availability);
            presenceBuilder.AppendFormat("{0}:{1}, ", "AvailabilityValue", AvailabilityValue);
            // Text fields are skipped when null or empty. Availability, AvailabilityValue,
            // PresenceSource and TimeZoneBias are always written.
            if(!String.IsNullOrEmpty(ActivityToken))
                presenceBuilder.AppendFormat("{0}:{1}, ", "ActivityToken", ActivityToken);
            if(!String.IsNullOrEmpty(ActivityText))
                presenceBuilder.AppendFormat("{0}:{1}, ", "ActivityText", ActivityText);
            presenceBuilder.AppendFormat("{0}:{1}, ", "PresenceSource", PresenceSource);
            if(InactiveDuration != TimeSpan.Zero)
                presenceBuilder.AppendFormat("{0}:{1}, ", "InactiveDuration", InactiveDuration);
            if(!String.IsNullOrEmpty(TimeZoneName))
                presenceBuilder.AppendFormat("{0}:{1}, ", "TimeZoneName", TimeZoneName);
            presenceBuilder.AppendFormat("{0}:{1}, ", "TimeZoneBias", TimeZoneBias);

            // The result keeps the trailing comma and space from the last pair.
            return presenceBuilder.ToString();
        }
    }
}

#pragma warning restore 1591
