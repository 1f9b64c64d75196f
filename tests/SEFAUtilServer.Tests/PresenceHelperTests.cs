/*
 * Exercises PresenceHelper's Set and Get calls for presence and notes on alice through the bot.
 * Setting a value the user already has faults with NothingChangedWarning, which carries the user's
 * SIP address. GetPresenceAndNote publishes raw state and note categories from a second endpoint
 * of the same user to check that the helper reads what other clients publish. The State helper
 * wraps such XML in a "state" category in container 2.
 */
using LyncAsyncExtensionMethods;

using Microsoft.Rtc.Collaboration;
using Microsoft.Rtc.Collaboration.Presence;

using System;
using System.ServiceModel;
using System.Threading.Tasks;

using Xunit;

namespace SEFAUtilServer.Tests
{
    public class PresenceHelperTests : StandInPlatform
    {
        private PresenceHelper helper;
        private UserEndpoint alice;

        public override async Task InitializeAsync()
        {
            await base.InitializeAsync();
            helper = new PresenceHelper(Bot);
            alice = await User("sip:alice@example.com");
        }

        [Fact]
        public async Task SetPresence_Busy_ReadsBackBusy()
        {
            await helper.SetPresence(alice, PresenceType.Busy);

            var presence = await helper.GetPresence(alice);
            Assert.Equal(PresenceType.Busy, presence.Availability);
            // Busy reads back as availability 6500.
            Assert.Equal(6500, presence.AvailabilityValue);
        }

        [Fact]
        public async Task SetPresence_OffWork_ReadsBackOffWork()
        {
            await helper.SetPresence(alice, PresenceType.Away);
            // Away is set first so that OffWork must replace an earlier state; OffWork reads back
            // as 15500.
            await helper.SetPresence(alice, PresenceType.OffWork);

            var presence = await helper.GetPresence(alice);
            Assert.Equal(PresenceType.OffWork, presence.Availability);
            Assert.Equal(15500, presence.AvailabilityValue);
        }

        [Fact]
        public async Task SetPresence_Reset_RemovesTheSetState()
        {
            await helper.SetPresence(alice, PresenceType.DoNotDisturb);

            await helper.SetPresence(alice, PresenceType.Reset);

            // With the set state gone and nothing else published, availability reads Offline. A
            // second Reset then has nothing to remove and faults as unchanged.
            Assert.Equal(PresenceType.Offline, (await helper.GetPresence(alice)).Availability);
            await Assert.ThrowsAsync<FaultException<NothingChangedWarning>>(() => helper.SetPresence(alice, PresenceType.Reset));
        }

        [Fact]
        public async Task SetPresence_SameStateTwice_NothingChanged()
        {
            await helper.SetPresence(alice, PresenceType.BeRightBack);

            var fault = await Assert.ThrowsAsync<FaultException<NothingChangedWarning>>(() => helper.SetPresence(alice, PresenceType.BeRightBack));
            Assert.Equal("sip:alice@example.com", fault.Detail.SipAddress);
        }

        [Fact]
        public async Task SetNote_ReadsBackAndTheSameNoteTwiceChangesNothing()
        {
            await helper.SetNote(alice, "In the lab today");

            var note = await helper.GetNote(alice);
            Assert.Equal("In the lab today", note.PersonalNote);
            // Only the personal note was set, so the out-of-office note stays null.
            Assert.Null(note.OutOfOfficeNote);
            await Assert.ThrowsAsync<FaultException<NothingChangedWarning>>(() => helper.SetNote(alice, "In the lab today"));
        }

        [Fact]
        public async Task UnknownAddress_UserEndpointNotCreated()
        {
            // An address the platform does not know makes endpoint creation fault with
            // UserEndpointNotCreatedError, which carries the address and diagnostic text.
            var fault = await Assert.ThrowsAsync<FaultException<UserEndpointNotCreatedError>>(() => User("sip:nobody@example.com"));

            Assert.Equal("sip:nobody@example.com", fault.Detail.SipAddress);
            Assert.NotNull(fault.Detail.DiagnosticInformation);
        }

        [Fact]
        public async Task GetPresenceAndNote_ReadWhatTheUsersOtherClientsPublish()
        {
            var client = await User("sip:alice@example.com");
            // Round-trip ("o") format, ten minutes back. InactiveDuration is then accepted
            // anywhere from 9 to 11 minutes, to allow for the time the test takes.
            string lastActive = DateTime.UtcNow.AddMinutes(-10).ToString("o");
            // Instance 1 is a machine state (3500, computer, time zone) and instance 2 a calendar
            // state (6500, in-a-meeting). The note goes in container 400 with body type OOF, so it
            // should read back as the out-of-office note.
            await client.LocalOwnerPresence.PublishPresenceAsync(new[]
            {
                State(1, $"<state xmlns='http://schemas.microsoft.com/2006/09/sip/state' xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' xsi:type='machineState' lastActive='{lastActive}'><availability>3500</availability><timeZoneBias>-60</timeZoneBias><timeZoneName>W. Europe Standard Time</timeZoneName><device>computer</device></state>"),
                State(2, "<state xmlns='http://schemas.microsoft.com/2006/09/sip/state' xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' xsi:type='calendarState'><availability>6500</availability><activity token='in-a-meeting'><custom>Design review</custom></activity></state>"),
                new PresenceCategoryWithMetaData(1, 400, new CustomPresenceCategory("note", "<note xmlns='http://schemas.microsoft.com/2006/09/sip/note'><body type='OOF' uri=''>Back on Monday</body></note>")),
            });

            var presence = await helper.GetPresence(alice);
            // Busy matches the calendar state's 6500, not the machine state's 3500. Device, time
            // zone and lastActive are expected from the machine state.
            Assert.Equal(PresenceType.Busy, presence.Availability);
            Assert.Equal("in-a-meeting", presence.ActivityToken);
            Assert.Equal("Design review", presence.ActivityText);
            Assert.Equal(DeviceType.Computer, presence.PresenceSource);
            Assert.Equal("W. Europe Standard Time", presence.TimeZoneName);
            Assert.Equal(-60, presence.TimeZoneBias);
            Assert.InRange(presence.InactiveDuration, TimeSpan.FromMinutes(9), TimeSpan.FromMinutes(11));
            Assert.Equal("Back on Monday", (await helper.GetNote(alice)).OutOfOfficeNote);
        }

        private static PresenceCategoryWithMetaData State(long instanceId, string xml)
        {
            // The constructor takes the instance id, then the container id (here 2), then the
            // category.
            return new PresenceCategoryWithMetaData(instanceId, 2, new CustomPresenceCategory("state", xml));
        }
    }
}
