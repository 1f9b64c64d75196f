#pragma warning disable 1591

namespace SEFAUtilServer.SEFAUtilServerPowershell
{
    using System;
    using System.Management.Automation;
    using System.ServiceModel;

    /// <summary>
    /// Base of the cmdlets that work on one user through SEFAUtil Server. The channel to the server is
    /// opened in BeginProcessing and closed when the cmdlet is disposed.
    /// </summary>
    public abstract class SefautilServerUserCmdlet : Cmdlet, IDisposable
    {
        /// <summary>
        /// The address at which SEFAUtil Server serves its contract.
        /// </summary>
        public const string ServiceAddress = "http://localhost:8733/SefautilServer.svc";

        private ChannelFactory<UCUserEndpointContract> channelFactory;

        /// <summary>
        /// SIP address of the user
        /// </summary>
        [Parameter(Mandatory = true, ValueFromPipelineByPropertyName = true)]
        public string SipAddress { get; set; }

        /// <summary>
        /// Skype for Business server (pool FQDN) of the user; the server's own choice when not given
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string Server { get; set; }

        /// <summary>
        /// The channel to SEFAUtil Server
        /// </summary>
        protected UCUserEndpointContract PSchannel { get; private set; }

        protected override void BeginProcessing()
        {
            base.BeginProcessing();
            channelFactory = new ChannelFactory<UCUserEndpointContract>(new BasicHttpBinding(), new EndpointAddress(ServiceAddress));
            PSchannel = channelFactory.CreateChannel();
            ((IClientChannel)PSchannel).Open();
        }

        public void Dispose()
        {
            if(PSchannel is IClientChannel channel)
            {
                channel.Abort();
            }
            channelFactory?.Abort();
        }
    }
}

#pragma warning restore 1591
