/*
 * Gives derived xunit test classes a started collaboration platform and an established application
 * endpoint before each test. The address for that endpoint comes from app settings. User endpoints
 * for a given SIP address are established on the same platform.
 */
using LyncAsyncExtensionMethods;

using Microsoft.Rtc.Collaboration;

using System.Configuration;
using System.Threading.Tasks;

using Xunit;

namespace SEFAUtilServer.Tests
{
    /// <summary>
    /// A fresh stand-in platform with the bot's endpoint, for tests that begin behind the licence check.
    /// </summary>
    public abstract class StandInPlatform : IAsyncLifetime
    {
        internal CollaborationPlatform Platform { get; private set; }

        internal ApplicationEndpoint Bot { get; private set; }

        /// <summary>
        /// Depends on InitializeAsync having set Platform first.
        /// </summary>
        internal Task<UserEndpoint> User(string sipAddress)
        {
            return UcBotHostHelper.EstablishUserEndpointAsync(Platform, sipAddress, null);
        }

        public virtual async Task InitializeAsync()
        {
            // The platform must finish starting before any endpoint is built on it.
            Platform = new CollaborationPlatform(new ServerPlatformSettings("tests", "localhost", 5061, null));
            await Platform.StartupAsync();
            // Reads the endpoint address from the botSipAddress app setting.
            Bot = new ApplicationEndpoint(Platform, new ApplicationEndpointSettings(ConfigurationManager.AppSettings["botSipAddress"]));
            await Bot.EstablishAsync();
        }

        /// <summary>
        /// Finishes at once without shutting down the platform or the endpoints.
        /// </summary>
        public Task DisposeAsync()
        {
            return Task.CompletedTask;
        }
    }
}
