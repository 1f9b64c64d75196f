/*
 * Get-CsUserPresence cmdlet: for each pipeline record it asks the service for the user's presence
 * over PSchannel and writes the returned UCPresence to the pipeline. The call blocks until the
 * task ends. An AggregateException is flattened, and the loop throws its first inner exception.
 */
#pragma warning disable 1591

namespace SEFAUtilServer.SEFAUtilServerPowershell
{
    using System;
    using System.ServiceModel;
    using System.Management.Automation;
    using System.Threading.Tasks;

    /// <summary>
    /// Gets User Presence
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "CsUserPresence")]
    public class GetUserPresence : SefautilServerUserCmdlet
    {
        protected override void ProcessRecord()
        {
            try
            {
                base.ProcessRecord();

                // Get Presence
                Task<UCPresence> userPresence = PSchannel?.GetPresence(SipAddress, Server);
                // Wait blocks the pipeline thread, and a faulted task throws AggregateException
                // here, which the handler below unwraps.
                userPresence.Wait();

                if (userPresence.IsCompleted)
                {
                    WriteObject(userPresence.Result);
                }
            }
            catch(AggregateException agEx)
            {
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
