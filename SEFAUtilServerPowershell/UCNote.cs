/*
 * GetNote's result, holding personal and out-of-office note text; internal setters leave it
 * read-only outside this assembly.
 */
#pragma warning disable 1591

namespace SEFAUtilServer
{
    using System.Runtime.Serialization;

    [DataContractAttribute()]
    public class UCNote
    {
        [DataMemberAttribute()]
        public string PersonalNote { get; internal set; }

        [DataMemberAttribute()]
        public string OutOfOfficeNote { get; internal set; }
    }
}

#pragma warning restore 1591
