/*
 * Covers product registration and the exported settings. HostFixture is shared by the whole class,
 * but xUnit builds a new instance for each test, so the constructor resets the registration with
 * an empty manual key before every test. Registration goes through a UCUserEndpointService made on
 * the fixture's host; user operations and the settings calls go through the WCF client against the
 * running web application.
 */
using SEFAUtilServer.Properties;

using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;

using Xunit;

namespace SEFAUtilServer.Tests
{
    public class RegistrationAndSettingsTests : IClassFixture<HostFixture>
    {
        private const string NotRegistered = "To use SEFAUtil Server, you need to register the product. Run the Set-SefautilServerRegistration cmdlet.";
        private readonly HostFixture fixture;
        private readonly UCUserEndpointService service;

        public RegistrationAndSettingsTests(HostFixture fixture)
        {
            this.fixture = fixture;
            service = new UCUserEndpointService(fixture.Host);
            // An empty key undoes any key an earlier test stored, so each test starts
            // unregistered.
            service.RegisterSefautilServerManual("");
        }

        [Fact]
        public void RegisterSefautilServer_LicenceServiceRefuses_NotRegistered()
        {
            var info = service.RegisterSefautilServer("IT Contact", "it@example.com", "555 0100", ImplementationType.SelfImplement);

            Assert.False(fixture.Host.AuthKey.SendKeyRequestAsEmail);
            Assert.False(info.IsRegistered);
            Assert.Equal(NotRegistered, info.RegistrationError);
        }

        [Fact]
        public void RegisterSefautilServerManual_KeyRefused_StoredButNotRegistered()
        {
            var info = service.RegisterSefautilServerManual("U25zTKGbaCfkjfBhYSp=");

            // The refused key is still stored and reported by GetSefautilServerRegistration.
            Assert.Equal("U25zTKGbaCfkjfBhYSp=", service.GetSefautilServerRegistration().AuthorizationKey);
            Assert.False(info.IsRegistered);
            Assert.StartsWith("Invalid registration key", info.RegistrationError);
        }

        [Fact]
        public void RegisterSefautilServerManual_EmptyKey_AsksForRegistration()
        {
            service.RegisterSefautilServerManual("U25zTKGbaCfkjfBhYSp=");

            // Clearing a refused key gives the not-registered message rather than the invalid-key
            // error.
            var info = service.RegisterSefautilServerManual("");

            Assert.False(info.IsRegistered);
            Assert.Equal(NotRegistered, info.RegistrationError);
        }

        [Fact]
        public async Task UserOperation_NotRegistered_FaultsWithRegistrationMessage()
        {
            // While unregistered, a user operation faults with UserEndpointNotCreatedError
            // carrying the registration message and the user's address.
            var fault = await Assert.ThrowsAsync<FaultException<UserEndpointNotCreatedError>>(() => fixture.CreateClient().SetUserContactList("sip:alice@example.com", new[] { "sip:bob@example.com" }, new[] { "Team" }, null));

            Assert.Equal(NotRegistered, fault.Detail.Message);
            Assert.Equal("sip:alice@example.com", fault.Detail.SipAddress);
        }

        [Fact]
        public void GetSefautilServerSettings_ExportsTheUserSettingsNotMarkedDoNotExport()
        {
            var settings = fixture.CreateClient().GetSefautilServerSettings();

            // Exactly these three keys are exported, sorted because dictionary order is not fixed;
            // AuthKey_SefautilServer and UpgradeSettings are left out.
            Assert.Equal(new[] { "AllowIMBotNotifyUserWhenDND", "IMBotNotifyUserOfChange", "MultiDelegatePublishDelay" }, settings.Keys.OrderBy(k => k));
            Assert.Equal(Settings.Default.MultiDelegatePublishDelay, settings["MultiDelegatePublishDelay"]);
        }

        [Fact]
        public void SetSefautilServerSettings_PersistsExportedSettingsOnly()
        {
            try
            {
                fixture.CreateClient().SetSefautilServerSettings(new Dictionary<string, object>
                {
                    ["MultiDelegatePublishDelay"] = 25,
                    ["AllowIMBotNotifyUserWhenDND"] = true,
                    ["AuthKey_SefautilServer"] = "U25zTKGbaCfkjfBhYSp=",
                    ["UpgradeSettings"] = true,
                });
                // Reload rereads the persisted values, so the assertions check what was saved
                // rather than what is in memory.
                Settings.Default.Reload();

                Assert.Equal(25, Settings.Default.MultiDelegatePublishDelay);
                Assert.True(Settings.Default.AllowIMBotNotifyUserWhenDND);
                // Keys that are not exported are ignored: the key stays "" as the fixture and
                // constructor left it, and UpgradeSettings stays false.
                Assert.Equal("", Settings.Default.AuthKey_SefautilServer);
                Assert.False(Settings.Default.UpgradeSettings);
            }
            finally
            {
                // Puts back the values the other tests assume; these lines change them in memory
                // only.
                Settings.Default.MultiDelegatePublishDelay = 0;
                Settings.Default.AllowIMBotNotifyUserWhenDND = false;
            }
        }
    }
}
