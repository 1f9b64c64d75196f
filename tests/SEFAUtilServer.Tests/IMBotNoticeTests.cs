/*
 * Checks the instant message the bot sends to a user after PresenceHelper changes that user's
 * settings, read back from Platform.ReceivedInstantMessages. Tests that switch Settings.Default
 * flags restore them in finally blocks to the values the other tests assume:
 * IMBotNotifyUserOfChange true and AllowIMBotNotifyUserWhenDND false.
 */
using Microsoft.Rtc.Collaboration;

using SEFAUtilServer.Properties;

using System.ServiceModel;
using System.Threading.Tasks;

using Xunit;

namespace SEFAUtilServer.Tests
{
    /// <summary>
    /// The bot's instant message to a user whose settings a Set operation changed.
    /// </summary>
    public class IMBotNoticeTests : StandInPlatform
    {
        private const string Alice = "sip:alice@example.com";
        private PresenceHelper helper;
        private UserEndpoint alice;

        public override async Task InitializeAsync()
        {
            await base.InitializeAsync();
            helper = new PresenceHelper(Bot);
            alice = await User(Alice);
        }

        [Fact]
        public async Task Change_DeliversOneMessage_AndNoneWhenNothingChanged()
        {
            await helper.SetNote(alice, "Working from home");
            // The repeated note faults as unchanged, and the test requires that it sends no second
            // message; hence exactly one message below.
            await Assert.ThrowsAsync<FaultException<NothingChangedWarning>>(() => helper.SetNote(alice, "Working from home"));

            var message = Assert.Single(Platform.ReceivedInstantMessages(Alice));
            Assert.Contains("Working from home", message);
        }

        [Fact]
        public async Task NotifyUserOfChangeOff_NoMessage()
        {
            Settings.Default.IMBotNotifyUserOfChange = false;
            try
            {
                await helper.SetNote(alice, "Working from home");
            }
            finally
            {
                // Restored even if SetNote throws, because the settings are shared by every test
                // in the run.
                Settings.Default.IMBotNotifyUserOfChange = true;
            }

            Assert.Empty(Platform.ReceivedInstantMessages(Alice));
        }

        [Fact]
        public async Task DoNotDisturb_MessageOnlyWhenAllowed()
        {
            // Once alice is in Do Not Disturb and the allow flag is off, this change brings no
            // message.
            await helper.SetPresence(alice, PresenceType.DoNotDisturb);
            Assert.Empty(Platform.ReceivedInstantMessages(Alice));

            Settings.Default.AllowIMBotNotifyUserWhenDND = true;
            try
            {
                await helper.SetNote(alice, "Focus time");
            }
            finally
            {
                Settings.Default.AllowIMBotNotifyUserWhenDND = false;
            }

            // Exactly one message: none from the DND change, and one from the note set while the
            // flag was on.
            Assert.Single(Platform.ReceivedInstantMessages(Alice));
        }
    }
}
