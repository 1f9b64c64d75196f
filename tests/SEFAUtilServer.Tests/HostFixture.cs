/*
 * Gives the tests a running service: the licence registration app at the address read from the
 * lcRegistrationAddress app setting, then the started UCBotHost and its web application at
 * ServiceAddress. CreateClient opens a plain BasicHttpBinding channel to that web application, and
 * DisposeAsync stops both apps. Test parallelization is turned off for the whole assembly because
 * the tests share Settings.Default and fixed addresses.
 */
using Microsoft.AspNetCore.Builder;

using SEFAUtilServer;
using SEFAUtilServer.Properties;

using System.Configuration;
using System.IO;
using System.ServiceModel;
using System.Threading.Tasks;

using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SEFAUtilServer.Tests
{
    /// <summary>
    /// The licence stand-in at its configured address and a started host serving the contract at a
    /// test address.
    /// </summary>
    public class HostFixture : IAsyncLifetime
    {
        internal const string ServiceAddress = "http://localhost:8743/SefautilServer.svc";
        private WebApplication licenceService;
        private WebApplication service;

        internal UCBotHost Host { get; } = new UCBotHost();

        internal UCUserEndpointContract CreateClient()
        {
            return new ChannelFactory<UCUserEndpointContract>(new BasicHttpBinding(), new EndpointAddress(ServiceAddress)).CreateChannel();
        }

        public async Task InitializeAsync()
        {
            // Clearing the stored key makes the host start unregistered, which
            // RegistrationAndSettingsTests expects.
            Settings.Default.AuthKey_SefautilServer = "";
            licenceService = LCRegistrationService.Program.Create(ConfigurationManager.AppSettings["lcRegistrationAddress"]);
            try
            {
                // An IOException here is taken to mean the address is already served, and setup
                // goes on without starting the app.
                await licenceService.StartAsync();
            }
            catch(IOException)
            {
                // The licence stand-in of the README already serves that address.
            }
            await Host.StartAsync();
            // The web application is created only after the host has started.
            service = Host.CreateWebApplication(ServiceAddress);
            await service.StartAsync();
        }

        public async Task DisposeAsync()
        {
            await service.StopAsync();
            await licenceService.StopAsync();
        }
    }
}
