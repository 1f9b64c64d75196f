/*
 * Tests RoutingHelper's call forwarding, simultaneous ring, unanswered-call handling, delegates
 * and team members on alice through the bot. Results are read back through GetForwarding,
 * GetRouting, GetDelegates and GetTeamMembers. Other is a tel: address used as an outside
 * destination. Routing to delegates or a team faults with MissingDelegatesTeamMembersError when no
 * members are given or none would be left, and repeating a setting already in place faults with
 * NothingChangedWarning. Two tests work below the helper: one publishes a raw routing category
 * from another endpoint, and one sends a raw setDelegates request to check the delegate version.
 */
using LyncAsyncExtensionMethods;

using Microsoft.Rtc.Collaboration;
using Microsoft.Rtc.Collaboration.Presence;
using Microsoft.Rtc.Signaling;

using System.Net.Mime;
using System.ServiceModel;
using System.Text;
using System.Threading.Tasks;

using Xunit;

namespace SEFAUtilServer.Tests
{
    public class RoutingHelperTests : StandInPlatform
    {
        private const string Bob = "sip:bob@example.com", Carol = "sip:carol@example.com", Other = "tel:+15550100";
        private RoutingHelper helper;
        private UserEndpoint alice;

        public override async Task InitializeAsync()
        {
            await base.InitializeAsync();
            helper = new RoutingHelper(Bot);
            alice = await User("sip:alice@example.com");
        }

        [Fact]
        public async Task EnableForward_Other_ReadBackThroughBothGets()
        {
            // Forwarding to Other needs only the destination; the delegate list is null.
            await helper.EnableForward(alice, FwdDestinationType.Other, Other, null);

            var forwarding = await helper.GetForwarding(alice);
            Assert.Equal(ForwardingStatus.Forward, forwarding.ForwardingStatus);
            Assert.Equal(FwdDestinationType.Other, forwarding.ForwardingDestinationType);
            Assert.Equal(Other, forwarding.OtherDestination);
            // In forward mode the unanswered-call voicemail choice is reported as null.
            Assert.Null(forwarding.UnansweredCallToVoicemail);
            var routing = await helper.GetRouting(alice);
            Assert.True(routing.CallForwardingEnabled);
            // GetRouting reports the same forward as CallForwardTo holding just the outside
            // address.
            Assert.Equal(new[] { Other }, routing.CallForwardTo);
        }

        [Fact]
        public async Task EnableForward_Voicemail_ForwardsToTheUsersVoicemail()
        {
            await helper.EnableForward(alice, FwdDestinationType.Voicemail, null, null);

            Assert.Equal(FwdDestinationType.Voicemail, (await helper.GetForwarding(alice)).ForwardingDestinationType);
            // Voicemail forwarding is expressed as the user's own URI with opaque=app:voicemail.
            Assert.Equal(new[] { "sip:alice@example.com;opaque=app:voicemail" }, (await helper.GetRouting(alice)).CallForwardTo);
        }

        [Fact]
        public async Task EnableForward_Delegates_SetsTheDelegatesFirstAndFaultsWithoutAny()
        {
            // With no delegates set and none passed, there is no one to forward to, so the call
            // faults.
            await Assert.ThrowsAsync<FaultException<MissingDelegatesTeamMembersError>>(() => helper.EnableForward(alice, FwdDestinationType.Delegates, null, null));

            // Passing Bob as delegate makes him a delegate first and then turns on forwarding to
            // the delegates.
            await helper.EnableForward(alice, FwdDestinationType.Delegates, null, new[] { Bob });

            var forwarding = await helper.GetForwarding(alice);
            Assert.Equal(FwdDestinationType.Delegates, forwarding.ForwardingDestinationType);
            Assert.Equal(new[] { Bob }, forwarding.DelegatesThatReceiveCalls);
            // The delegate added this way is marked to receive calls.
            Assert.True(forwarding.Delegates[0].ReceiveCalls);
        }

        [Fact]
        public async Task EnableSimRing_Team_WithUnansweredCallsToOther()
        {
            // A team ring with no team members given faults as well.
            await Assert.ThrowsAsync<FaultException<MissingDelegatesTeamMembersError>>(() => helper.EnableSimRing(alice, SimRingDestinationType.Team, null, null, UnansweredCallsAction.DoNotChange, null, null, null, null));

            // No destination for Team; 20 is the wait before unanswered handling and 5 the delay
            // before the team rings. Unanswered calls go to Other, and the team is Bob and Carol,
            // as the assertions below map them.
            await helper.EnableSimRing(alice, SimRingDestinationType.Team, null, 20, UnansweredCallsAction.Other, Other, 5, null, new[] { Bob, Carol });

            var forwarding = await helper.GetForwarding(alice);
            Assert.Equal(ForwardingStatus.SimRing, forwarding.ForwardingStatus);
            Assert.Equal(SimRingDestinationType.Team, forwarding.SimRingDestinationType);
            Assert.Equal(new[] { Bob, Carol }, forwarding.TeamMembers);
            // The value is false, not null, because unanswered calls now go to Other instead of
            // voicemail.
            Assert.Equal(false, forwarding.UnansweredCallToVoicemail);
            Assert.Equal(Other, forwarding.UnansweredCallOtherDestination);
            Assert.Equal(20, forwarding.UnansweredCallWaitTime);
            Assert.Equal(5, forwarding.DelegateTeamDelayRingTime);
        }

        [Fact]
        public async Task DisableForward_UnansweredCalls_DoNotChangeVoicemailOther()
        {
            // Simultaneous ring to Carol, with unanswered calls going to Other.
            await helper.EnableSimRing(alice, SimRingDestinationType.Other, Carol, null, UnansweredCallsAction.Other, Other, null, null, null);

            // DoNotChange turns ringing off but keeps the unanswered-call destination set above.
            await helper.DisableForward(alice, null, UnansweredCallsAction.DoNotChange, null);
            var forwarding = await helper.GetForwarding(alice);
            Assert.Equal(ForwardingStatus.Off, forwarding.ForwardingStatus);
            Assert.Equal(Other, forwarding.UnansweredCallOtherDestination);

            // Choosing voicemail clears the other destination and sets the 30-second wait.
            await helper.DisableForward(alice, 30, UnansweredCallsAction.Voicemail, null);
            forwarding = await helper.GetForwarding(alice);
            Assert.Equal(true, forwarding.UnansweredCallToVoicemail);
            Assert.Null(forwarding.UnansweredCallOtherDestination);
            Assert.Equal(30, forwarding.UnansweredCallWaitTime);

            await helper.DisableForward(alice, null, UnansweredCallsAction.Other, Bob);
            Assert.Equal(Bob, (await helper.GetForwarding(alice)).UnansweredCallOtherDestination);
            // Repeating the same unanswered-call target changes nothing, so the call faults.
            await Assert.ThrowsAsync<FaultException<NothingChangedWarning>>(() => helper.DisableForward(alice, null, UnansweredCallsAction.Other, Bob));
        }

        [Fact]
        public async Task Gets_ReadTheRoutingThatAnotherEndpointPublished()
        {
            var client = await User("sip:alice@example.com");
            // The raw routing has the simultaneous_ring and work_hours client flags, a tel target
            // in the simultaneous_ring list, Bob in the delegates list and a 25-second total wait.
            // No unanswered-call target is given.
            await client.LocalOwnerPresence.PublishPresenceAsync(new[] { new PresenceCategoryWithMetaData(0, 0, new CustomPresenceCategory("routing",
                "<routing xmlns='http://schemas.microsoft.com/2006/09/sip/routing' name='rtcdefault' version='1'><preamble>" +
                "<flags name='clientflags' value='simultaneous_ring work_hours'/><list name='simultaneous_ring'><target uri='tel:+15550100'/></list>" +
                "<list name='delegates'><target uri='sip:bob@example.com'/></list><wait name='total' seconds='25'/></preamble></routing>")) });

            var forwarding = await helper.GetForwarding(alice);
            Assert.Equal(ForwardingStatus.SimRing, forwarding.ForwardingStatus);
            Assert.Equal(SimRingDestinationType.Other, forwarding.SimRingDestinationType);
            Assert.Equal(Other, forwarding.OtherDestination);
            // With no unanswered target in the published routing, voicemail is reported as the
            // choice.
            Assert.Equal(true, forwarding.UnansweredCallToVoicemail);
            // Bob is a delegate but receives no calls, because the ringing goes to the outside
            // number.
            Assert.Empty(forwarding.DelegatesThatReceiveCalls);
            var routing = await helper.GetRouting(alice);
            Assert.True(routing.ApplyOnlyDuringWorkHoursFromCalendar);
            Assert.Equal(new[] { Bob }, routing.Delegates);
        }

        [Fact]
        public async Task SetDelegateMembers_AddRemoveClear()
        {
            // Bob and Carol are added in that order with a delegate ring delay of 8, and
            // GetDelegates keeps the order.
            await helper.SetDelegateMembers(alice, new[] { Bob, Carol }, null, false, 8);
            var userDelegates = await helper.GetDelegates(alice);
            Assert.Equal(new[] { Bob, Carol }, userDelegates.Delegates.ConvertAll(d => d.SipAddress));
            Assert.Equal(8, userDelegates.DelegateTeamDelayRingTime);

            await helper.SetDelegateMembers(alice, null, new[] { Bob }, false, null);
            Assert.Equal(new[] { Carol }, (await helper.GetDelegates(alice)).Delegates.ConvertAll(d => d.SipAddress));

            // The clear flag removes every delegate; clearing an empty set again faults as
            // unchanged.
            await helper.SetDelegateMembers(alice, null, null, true, null);
            Assert.Empty((await helper.GetDelegates(alice)).Delegates);
            await Assert.ThrowsAsync<FaultException<NothingChangedWarning>>(() => helper.SetDelegateMembers(alice, null, null, true, null));
        }

        [Fact]
        public async Task SetDelegateMembers_SecondAddMeetsANewerVersion_AppliedOnRetry()
        {
            await helper.SetDelegateMembers(alice, new[] { Bob }, null, false, null);
            await helper.SetDelegateMembers(alice, new[] { Carol }, null, false, null);

            // Two applied requests raise the server's delegate version from 1 to 3.
            string request = "<setDelegates xmlns=\"http://schemas.microsoft.com/2007/09/sip/delegate-management\" version=\"3\"><delegate uri=\"sip:dave@example.com\" action=\"add\"/></setDelegates>";
            // The server applies a setDelegates request only when its version equals the current
            // one, and each applied request adds one. This raw request with version 3 therefore
            // succeeds only if each helper call above was applied exactly once; any other version
            // gives a 409 conflict.
            await new SipServiceRequest(alice.InnerEndpoint, new ContentType("application/msrtc-setdelegate+xml"), Encoding.UTF8.GetBytes(request)).ServiceAsync();
        }

        [Fact]
        public async Task SetDelegateMembers_WorkgroupMembershipFollowsTheDelegates()
        {
            await helper.SetDelegateMembers(alice, new[] { Bob }, null, false, null);
            // Adding a delegate puts Bob at the Workgroup relationship level, and removing him
            // brings him back to Everyone.
            Assert.Equal(PresenceRelationshipLevel.Workgroup, alice.PresenceServices.GetPresenceRelationshipLevel(new RealTimeAddress(Bob), SourceNetwork.Local));

            await helper.SetDelegateMembers(alice, null, new[] { Bob }, false, null);
            Assert.Equal(PresenceRelationshipLevel.Everyone, alice.PresenceServices.GetPresenceRelationshipLevel(new RealTimeAddress(Bob), SourceNetwork.Local));
        }

        [Fact]
        public async Task SetDelegateMembers_LeavingNoneWhileCallsGoToDelegates_Faults()
        {
            // Calls ring the delegates, with Bob as the only delegate.
            await helper.EnableSimRing(alice, SimRingDestinationType.Delegates, null, null, UnansweredCallsAction.DoNotChange, null, null, new[] { Bob }, null);

            // Removing the last delegate while calls still go to delegates faults, and Bob remains
            // a delegate who receives calls.
            await Assert.ThrowsAsync<FaultException<MissingDelegatesTeamMembersError>>(() => helper.SetDelegateMembers(alice, null, new[] { Bob }, false, null));
            Assert.Equal(new[] { Bob }, (await helper.GetDelegates(alice)).DelegatesThatReceiveCalls);
        }

        [Fact]
        public async Task SetTeamMembers_AddRemoveClear()
        {
            // Team members are added with a ring delay of 12, which GetTeamMembers reports back.
            await helper.SetTeamMembers(alice, new[] { Bob, Carol }, null, false, 12);
            var teamMembers = await helper.GetTeamMembers(alice);
            Assert.Equal(new[] { Bob, Carol }, teamMembers.TeamMembers);
            Assert.Equal(12, teamMembers.DelegateTeamDelayRingTime);

            // Removing Carol leaves only Bob.
            await helper.SetTeamMembers(alice, null, new[] { Carol }, false, null);
            Assert.Equal(new[] { Bob }, (await helper.GetTeamMembers(alice)).TeamMembers);

            // The clear flag empties the team.
            await helper.SetTeamMembers(alice, null, null, true, null);
            Assert.Empty((await helper.GetTeamMembers(alice)).TeamMembers);
        }
    }
}
