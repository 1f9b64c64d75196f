#pragma warning disable 1591

namespace SEFAUtilServer.SEFAUtilServerPowershell
{
    using System;
    using System.Management.Automation;
    using System.ServiceModel;
    using System.Threading.Tasks;

    /// <summary>
    /// Sets a user's presence through the local service for each pipeline record.
    /// </summary>
    [Cmdlet(VerbsCommon.Set, "CsUserPresence")]
    public class SetUserPresence : SefautilServerUserCmdlet
    {
        /// <summary>
        /// Sets the presence value of the user
        /// </summary>
        [Parameter(Mandatory = true, ValueFromPipelineByPropertyName = true)]
        public PresenceType Presence { get; set; }

        private void ValidateArguments()
        {
            // Unknown is rejected once the record is bound, before the service call. Reset and
            // the other values go to the service unchanged.
            if (Presence == PresenceType.Unknown)
                throw new ArgumentException("Setting presence to Unknown is invalid. Please choose another presence.", nameof(Presence));
        }

        /// <summary>
        /// A success message is written only after the service task completes without a fault.
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                base.ProcessRecord();
                ValidateArguments();

                // Set Presence
                Task setPresence = PSchannel?.SetPresence(SipAddress, Presence, Server);
                setPresence.Wait();

                WriteObject(String.Format("{0} Presence changed to {1}", SipAddress, Presence));
            }
            catch(AggregateException agEx)
            {
                // Only the first flattened inner fault is rethrown, with its stack trace reset.
                foreach(Exception iex in agEx.Flatten().InnerExceptions)
                {
                    throw iex;
                }
            }
            catch(Exception)
            {
                throw;
            }
        }
    }
}

#pragma warning restore 1591
