/*
 * Serializable presence reading returned by GetPresence, with a ToString that lists its set
 * fields.
 */
using System;
using System.Text;
using System.Runtime.Serialization;

namespace SEFAUtilServer
{
    [DataContract]
    public class UCPresence
    {
        [DataMember]
        public PresenceType Availability
        { get; set; }

        [DataMember]
        public Int64 AvailabilityValue
        { get; set; }

        [DataMember]
        public String ActivityToken
        { get; set; }

        [DataMember]
        public String ActivityText
        { get; set; }

        [DataMember]
        public DeviceType PresenceSource
        { get; set; }

        [DataMember]
        public TimeSpan InactiveDuration
        { get; set; }

        [DataMember]
        public string TimeZoneName
        { get; set; }

        [DataMember]
        public Int64 TimeZoneBias
        { get; set; }


        /// <summary>
        /// Builds "Name:value, " pairs in fixed order; Availability, AvailabilityValue,
        /// PresenceSource and TimeZoneBias always appear, while ActivityToken, ActivityText and
        /// TimeZoneName are skipped when null or empty, and InactiveDuration when zero. Every pair,
        /// the last included, ends with ", ". Example: Busy, value 0, no token or text, source
        /// Computer, zero duration, no zone name, bias 0 gives "Availability:Busy,
        /// AvailabilityValue:0, PresenceSource:Computer, TimeZoneBias:0, ".
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("{0}:{1}, ", nameof(Availability), Availability);
            sb.AppendFormat("{0}:{1}, ", nameof(AvailabilityValue), AvailabilityValue );

            if( !string.IsNullOrEmpty(ActivityToken))
            {
                sb.AppendFormat("{0}:{1}, ", nameof(ActivityToken), ActivityToken );
            }

            if( ! string.IsNullOrEmpty(ActivityText))
            {
                sb.AppendFormat("{0}:{1}, ", nameof(ActivityText), ActivityText );
            }

            sb.AppendFormat("{0}:{1}, ", nameof(PresenceSource), PresenceSource );

            if( InactiveDuration != TimeSpan.Zero)
            {
                sb.AppendFormat("{0}:{1}, ", nameof(InactiveDuration), InactiveDuration );
            }

            if( !string.IsNullOrEmpty(TimeZoneName))
            {
                sb.AppendFormat("{0}:{1}, ", nameof(TimeZoneName), TimeZoneName);
            }

            sb.AppendFormat("{0}:{1}, ", nameof(TimeZoneBias), TimeZoneBias);

            return sb.ToString();
        }
    }
}
