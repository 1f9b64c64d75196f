/*
 * Changes which groups of a user's contact list hold given contacts, working from a copy of the
 * list that the contact-group subscription keeps up to date. A notification handler copies every
 * published group and contact into two dictionaries and then signals an event. SetContactList
 * waits for that signal after subscribing, and again after creating each missing group, so that
 * group ids are known before they are looked up. It then works out each contact's new set of
 * groups and sends at most one delete, add or update per contact. The user gets an instant message
 * through IMBotHelper only when a request was sent, and the handler is detached in a finally
 * block.
 */
using LyncAsyncExtensionMethods;

using Microsoft.Rtc.Collaboration;
using Microsoft.Rtc.Collaboration.ContactsGroups;
using Microsoft.Rtc.Collaboration.Presence;

using NLog;

using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;

namespace SEFAUtilServer
{
    /// <summary>
    /// Adds contacts to and removes them from the groups of a user's contact list, through the user's
    /// endpoint.
    /// </summary>
    internal class ContactListHelper
    {
        /// <summary>
        /// Named appends these names when its favorites or other-contacts flag is set. They are
        /// matched against Group.Name by ordinal equality.
        /// </summary>
        const string favoritesGroup = "Favorites";
        const string otherContactsGroup = "~";
        static NLog.Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Created in the constructor over the bot endpoint, and used only after at least one
        /// contact request was sent.
        /// </summary>
        readonly IMBotHelper notifier;
        readonly AppConfigSettings appConfigSettings;

        public ContactListHelper(ApplicationEndpoint botEndpoint, AppConfigSettings appConfigSettings)
        {
            notifier = new IMBotHelper(botEndpoint);
            this.appConfigSettings = appConfigSettings;
        }

        /// <summary>
        /// Adds the contacts to the named groups (creating those that don't exist), to Favorites and to
        /// Other Contacts, and removes them from the named groups, Favorites and Other Contacts, as asked;
        /// removeFromAllGroups deletes the contacts from the list. A group to remove from that does not
        /// exist faults, unless ignoreGroupDoesNotExistError is set.
        /// </summary>
        public async Task SetContactList(UserEndpoint userEndpoint, string[] contactsToAddRemove, string[] addToGroups, string[] removeFromGroups, bool addToFavorites, bool addToOtherContacts, bool removeFromFavorites, bool removeFromOtherContacts, bool removeFromAllGroups)
        {
            string user = userEndpoint.EndpointUri;
            LoggingHelpers.LogToNLog(LogLevel.Trace, logger, "      Start: {0}:{1}, {2}:{3}", new object[] { nameof(userEndpoint), user, nameof(contactsToAddRemove), string.Join(",", contactsToAddRemove ?? new string[0]) });
            var services = userEndpoint.ContactGroupServices;
            // Groups are keyed by GroupId. Contacts are keyed by Uri without regard to case, so
            // "sip:A@x" and "sip:a@x" are one entry and TryGetValue finds it in either case.
            var groups = new Dictionary<int, Group>();
            var contacts = new Dictionary<string, Contact>(StringComparer.OrdinalIgnoreCase);
            var notified = new AsyncAutoResetEventWithTimeout(false);
            // Each notified item replaces any earlier entry for the same id or uri, and a Delete
            // only removes it. The event is set last, so a waiter always sees every change from
            // the notification.
            EventHandler<ContactGroupNotificationEventArgs> received = (sender, e) =>
            {
                foreach(var item in e.Groups)
                {
                    groups.Remove(item.Item.GroupId);
                    if(item.Operation != PublishOperation.Delete)
                    {
                        groups[item.Item.GroupId] = item.Item;
                    }
                }
                foreach(var item in e.Contacts)
                {
                    contacts.Remove(item.Item.Uri);
                    if(item.Operation != PublishOperation.Delete)
                    {
                        contacts[item.Item.Uri] = item.Item;
                    }
                }
                notified.Set();
            };
            services.NotificationReceived += received;
            try
            {
                // The wait returns only after the handler has filled the dictionaries from the
                // first notification, so the name lookups below see the current list.
                await services.SubscribeAsync();
                await UcBotHostHelper.WaitForNotification(notified, user);

                var addNames = Named(addToGroups, addToFavorites, addToOtherContacts);
                // The filter runs again for each name, and each AddGroupAsync is followed by a
                // wait, so the new group is recorded before the next check and before addIds is
                // built.
                foreach(var name in addNames.Where(n => !groups.Values.Any(g => g.Name == n)))
                {
                    LoggingHelpers.LogToNLog(LogLevel.Trace, logger, "        Creating group {0} for {1}", new object[] { name, user });
                    await services.AddGroupAsync(name, null);
                    await UcBotHostHelper.WaitForNotification(notified, user);
                }
                // First throws if no group has the name, so every add name must be in the
                // dictionary by this point.
                var addIds = addNames.Select(n => groups.Values.First(g => g.Name == n).GroupId).ToList();
                var removeIds = new List<int>();
                // A remove name with no group is skipped when IgnoreGroupDoesNotExistError is set.
                // Otherwise the call faults before any contact is touched, although groups created
                // above remain.
                foreach(var name in Named(removeFromGroups, removeFromFavorites, removeFromOtherContacts))
                {
                    var group = groups.Values.FirstOrDefault(g => g.Name == name);
                    if(group != null)
                    {
                        removeIds.Add(group.GroupId);
                    }
                    else if(!appConfigSettings.IgnoreGroupDoesNotExistError)
                    {
                        throw new FaultException($"The group {name} does not exist in the contact list of {user}.");
                    }
                }

                bool changed = false;
                // Null or empty uris are skipped.
                foreach(var uri in contactsToAddRemove.Where(c => !string.IsNullOrEmpty(c)))
                {
                    contacts.TryGetValue(uri, out var contact);
                    // Example: a contact in groups {1,2}, with removeIds {2} and addIds {3}, gives
                    // {1,2} minus {2} = {1}, then union {3} = {1,3}. An unknown contact starts
                    // from the empty set, so it gets exactly addIds.
                    var groupIds = (contact?.GroupIds ?? new int[0]).Except(removeIds).Union(addIds).ToArray();
                    // removeFromAllGroups overrides both group lists, and deletes only contacts
                    // that are already present.
                    if(removeFromAllGroups)
                    {
                        if(contact != null)
                        {
                            await services.DeleteContactAsync(uri);
                            changed = true;
                        }
                    }
                    else if(contact == null)
                    {
                        // An absent contact is added only if it would land in at least one group,
                        // so with no add groups nothing is sent.
                        if(groupIds.Length > 0)
                        {
                            await services.AddContactAsync(uri, new ContactAddOptions { GroupIds = groupIds });
                            changed = true;
                        }
                    }
                    else if(!groupIds.OrderBy(id => id).SequenceEqual(contact.GroupIds.OrderBy(id => id)))
                    {
                        // Reached only when the new set differs in membership from the current
                        // one. Both sets are sorted before the comparison, so order alone never
                        // causes an update.
                        contact.GroupIds = groupIds;
                        await services.UpdateContactAsync(contact);
                        changed = true;
                    }
                }
                // A request that changes nothing sends no notice.
                if(changed)
                {
                    await notifier.NotifyUserOfChange(userEndpoint, "Your contact list was changed.");
                }
            }
            finally
            {
                // Detaching here means later notifications do not write into this call's
                // dictionaries.
                services.NotificationReceived -= received;
            }
            LoggingHelpers.LogToNLog(LogLevel.Trace, logger, "      End:");
        }

        /// <summary>
        /// Returns the non-empty given names, then the favorites and other-contacts names when
        /// their flags are set, without repeats; a null array counts as empty. Example:
        /// {"A","","A"} with favorites gives {"A", favoritesGroup}.
        /// </summary>
        static List<string> Named(string[] groupNames, bool favorites, bool otherContacts)
        {
            var names = (groupNames ?? new string[0]).Where(n => !string.IsNullOrEmpty(n)).ToList();
            if(favorites)
            {
                names.Add(favoritesGroup);
            }
            if(otherContacts)
            {
                names.Add(otherContactsGroup);
            }
            return names.Distinct().ToList();
        }
    }
}
