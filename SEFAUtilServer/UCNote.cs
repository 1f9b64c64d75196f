/*
 * Serializable pair of personal and out-of-office notes, returned by GetNote.
 */
using System.Runtime.Serialization;

namespace SEFAUtilServer
{
    [DataContract]
    public class UCNote
    {
        [DataMember]
        public string PersonalNote
        { get; set; }

        [DataMember]
        public string OutOfOfficeNote
        { get; set; }
    }
}
