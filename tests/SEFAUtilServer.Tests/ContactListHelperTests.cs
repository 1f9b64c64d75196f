/*
 * Tests ContactListHelper.SetContactList against the in-memory platform, always acting for alice
 * through the bot endpoint. Each test reads the outcome back with GroupsOf, which opens a second
 * endpoint for the same user and takes the full contact list from its first contact-group
 * notification. The tests check four things: that groups are created, that the Favorites and "~"
 * groups follow the flags, that a contact is deleted when taken out of all groups, and that a
 * missing group to remove from is handled as the AppConfigSettings value passed to the helper
 * decides.
 */
using LyncAsyncExtensionMethods;

using Microsoft.Rtc.Collaboration;
using Microsoft.Rtc.Collaboration.ContactsGroups;

using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;

using Xunit;

namespace SEFAUtilServer.Tests
{
    public class ContactListHelperTests : StandInPlatform
    {
        private const string Bob = "sip:bob@example.com", Carol = "sip:carol@example.com";
        private ContactListHelper helper;
        private UserEndpoint alice;

        public override async Task InitializeAsync()
        {
            await base.InitializeAsync();
            // With the "false" setting, naming a group to remove from that does not exist makes
            // SetContactList fault; MissingGroupToRemoveFrom builds a second helper with "true" to
            // compare.
            helper = new ContactListHelper(Bot, new AppConfigSettings("false"));
            alice = await User("sip:alice@example.com");
        }

        [Fact]
        public async Task AddToNewGroup_CreatesTheGroupWithTheContacts()
        {
            // Project X does not exist yet, so the call must create it and place both contacts in
            // it.
            await helper.SetContactList(alice, new[] { Bob, Carol }, new[] { "Project X" }, null, false, false, false, false, false);

            Assert.Equal(new[] { "Project X" }, await GroupsOf(Bob));
            Assert.Equal(new[] { "Project X" }, await GroupsOf(Carol));
        }

        [Fact]
        public async Task FavoritesAndOtherContacts_AddedAndRemovedWithNamedGroups()
        {
            // The first two flags also put Bob in Favorites and "~". Ordinal order lists "~" last,
            // since '~' sorts after every letter.
            await helper.SetContactList(alice, new[] { Bob }, new[] { "A", "B" }, null, true, true, false, false, false);
            Assert.Equal(new[] { "A", "B", "Favorites", "~" }, await GroupsOf(Bob));

            // "A" is removed by name and the third flag takes Bob out of Favorites, leaving {A, B,
            // Favorites, ~} as {B, ~}.
            await helper.SetContactList(alice, new[] { Bob }, null, new[] { "A" }, false, false, true, false, false);
            Assert.Equal(new[] { "B", "~" }, await GroupsOf(Bob));
        }

        [Fact]
        public async Task RemoveFromAllGroups_DeletesTheContact()
        {
            await helper.SetContactList(alice, new[] { Bob, Carol }, new[] { "A" }, null, false, false, false, false, false);

            // The last flag removes Bob from every group. GroupsOf then returns null because Bob
            // is no longer in the list at all, while Carol keeps A.
            await helper.SetContactList(alice, new[] { Bob }, null, null, false, false, false, false, true);

            Assert.Null(await GroupsOf(Bob));
            Assert.Equal(new[] { "A" }, await GroupsOf(Carol));
        }

        [Fact]
        public async Task MissingGroupToRemoveFrom_FaultsUnlessIgnored()
        {
            await helper.SetContactList(alice, new[] { Bob }, new[] { "A" }, null, false, false, false, false, false);

            // "Missing" comes before "A", and the assertion after the fault shows Bob still in A,
            // so the fault leaves the list unchanged.
            await Assert.ThrowsAsync<FaultException>(() => helper.SetContactList(alice, new[] { Bob }, null, new[] { "Missing", "A" }, false, false, false, false, false));
            Assert.Equal(new[] { "A" }, await GroupsOf(Bob));

            // With "true" the missing group is skipped and A is still removed. Bob stays in the
            // list with no groups, so GroupsOf gives an empty array rather than null.
            await new ContactListHelper(Bot, new AppConfigSettings("true")).SetContactList(alice, new[] { Bob }, null, new[] { "Missing", "A" }, false, false, false, false, false);
            Assert.Empty(await GroupsOf(Bob));
        }

        /// <summary>
        /// The names of the groups that hold the contact, read through another endpoint of the user;
        /// null when the contact is not in the list.
        /// </summary>
        private async Task<string[]> GroupsOf(string contactUri)
        {
            var endpoint = await User("sip:alice@example.com");
            ContactGroupNotificationEventArgs list = null;
            // Only the first notification is kept; it carries the whole list of groups and
            // contacts that the later lookups rely on.
            endpoint.ContactGroupServices.NotificationReceived += (sender, e) => list = list ?? e;
            await endpoint.ContactGroupServices.SubscribeAsync();
            var contact = list.Contacts.Select(c => c.Item).FirstOrDefault(c => c.Uri == contactUri);
            // Group ids are mapped to names with Single, which throws if an id matches no group or
            // more than one. The ordinal sort keeps the expected arrays independent of culture.
            return contact?.GroupIds.Select(id => list.Groups.Single(g => g.Item.GroupId == id).Item.Name).OrderBy(n => n, System.StringComparer.Ordinal).ToArray();
        }
    }
}
