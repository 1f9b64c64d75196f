// Stand-in for UCMA 5.0, namespace Microsoft.Rtc.Collaboration.ContactsGroups: only the members that
// SEFAUtil Server calls. The owner's groups and contacts are kept by the platform's in-memory server.
using Microsoft.Rtc.Collaboration.Presence;
using Microsoft.Rtc.Signaling;

using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Rtc.Collaboration.ContactsGroups
{
    public class Group
    {
        internal Group(int groupId, string name)
        {
            GroupId = groupId;
            Name = name;
        }

        public int GroupId { get; }

        public string Name { get; }
    }

    /// <summary>
    /// Only the URI and group ids are kept here, whereas UCMA's Contact also carries a name and
    /// contact data.
    /// </summary>
    public class Contact
    {
        internal Contact(string uri, int[] groupIds)
        {
            Uri = uri;
            GroupIds = groupIds ?? new int[0];
        }

        public string Uri { get; }

        public int[] GroupIds { get; set; }

        internal Contact Copy()
        {
            return new Contact(Uri, GroupIds.ToArray());
        }
    }

    public class ContactAddOptions
    {
        public int[] GroupIds { get; set; }
    }

    public class ContactGroupNotificationEventArgs : EventArgs
    {
        internal ContactGroupNotificationEventArgs(IEnumerable<NotificationItem<Group>> groups, IEnumerable<NotificationItem<Contact>> contacts)
        {
            Groups = groups.ToList();
            Contacts = contacts.ToList();
        }

        public ICollection<NotificationItem<Group>> Groups { get; }

        public ICollection<NotificationItem<Contact>> Contacts { get; }
    }

    /// <summary>
    /// The owner's contact list. Subscribing notifies all groups and contacts; each change then
    /// notifies the groups and contacts it touched.
    /// </summary>
    public class ContactGroupServices
    {
        private static readonly NotificationItem<Group>[] noGroups = new NotificationItem<Group>[0];
        private static readonly NotificationItem<Contact>[] noContacts = new NotificationItem<Contact>[0];
        private readonly UserEndpoint endpoint;
        private Action<ContactGroupNotificationEventArgs> subscription;

        internal ContactGroupServices(UserEndpoint endpoint)
        {
            this.endpoint = endpoint;
        }

        public event EventHandler<ContactGroupNotificationEventArgs> NotificationReceived;

        public IAsyncResult BeginSubscribe(AsyncCallback userCallback, object state)
        {
            return Apm.Begin(() =>
            {
                var owner = endpoint.Owner;
                if(subscription == null)
                {
                    subscription = notice => NotificationReceived?.Invoke(this, notice);
                    owner.ContactsChanged += subscription;
                }
                owner.ChangeContacts(() => new ContactGroupNotificationEventArgs(
                    owner.Groups.Select(g => Item(g, PublishOperation.Add)),
                    owner.Contacts.Select(c => Item(c, PublishOperation.Add))));
            }, userCallback, state);
        }

        public void EndSubscribe(IAsyncResult result)
        {
            Apm.End(result);
        }

        /// <summary>
        /// The group data is ignored in this stub, whereas UCMA stores it with the group.
        /// </summary>
        public IAsyncResult BeginAddGroup(string groupName, string groupData, AsyncCallback userCallback, object state)
        {
            return Change(owner =>
            {
                if(owner.Groups.Any(g => g.Name == groupName))
                {
                    throw new FailureResponseException(409, "The group already exists: " + groupName);
                }
                var group = new Group(owner.NextGroupId++, groupName);
                owner.Groups.Add(group);
                return new ContactGroupNotificationEventArgs(new[] { Item(group, PublishOperation.Add) }, noContacts);
            }, userCallback, state);
        }

        public void EndAddGroup(IAsyncResult result)
        {
            Apm.End(result);
        }

        public IAsyncResult BeginAddContact(string contactUri, ContactAddOptions options, AsyncCallback userCallback, object state)
        {
            return Change(owner =>
            {
                if(owner.Contacts.Any(c => c.Uri.Equals(contactUri, StringComparison.OrdinalIgnoreCase)))
                {
                    throw new FailureResponseException(409, "The contact already exists: " + contactUri);
                }
                var contact = new Contact(contactUri, options.GroupIds?.ToArray());
                owner.Contacts.Add(contact);
                return new ContactGroupNotificationEventArgs(noGroups, new[] { Item(contact, PublishOperation.Add) });
            }, userCallback, state);
        }

        public void EndAddContact(IAsyncResult result)
        {
            Apm.End(result);
        }

        public IAsyncResult BeginUpdateContact(Contact contact, AsyncCallback userCallback, object state)
        {
            return Change(owner =>
            {
                int index = owner.Contacts.FindIndex(c => c.Uri.Equals(contact.Uri, StringComparison.OrdinalIgnoreCase));
                if(index < 0)
                {
                    throw new FailureResponseException(404, "No such contact: " + contact.Uri);
                }
                owner.Contacts[index] = contact.Copy();
                return new ContactGroupNotificationEventArgs(noGroups, new[] { Item(owner.Contacts[index], PublishOperation.Update) });
            }, userCallback, state);
        }

        public void EndUpdateContact(IAsyncResult result)
        {
            Apm.End(result);
        }

        public IAsyncResult BeginDeleteContact(string contactUri, AsyncCallback userCallback, object state)
        {
            return Change(owner =>
            {
                var contact = owner.Contacts.FirstOrDefault(c => c.Uri.Equals(contactUri, StringComparison.OrdinalIgnoreCase))
                    ?? throw new FailureResponseException(404, "No such contact: " + contactUri);
                owner.Contacts.Remove(contact);
                return new ContactGroupNotificationEventArgs(noGroups, new[] { Item(contact, PublishOperation.Delete) });
            }, userCallback, state);
        }

        public void EndDeleteContact(IAsyncResult result)
        {
            Apm.End(result);
        }

        internal void Unsubscribe()
        {
            if(subscription != null)
            {
                endpoint.Owner.ContactsChanged -= subscription;
                subscription = null;
            }
        }

        private IAsyncResult Change(Func<UserData, ContactGroupNotificationEventArgs> change, AsyncCallback userCallback, object state)
        {
            return Apm.Begin(() =>
            {
                var owner = endpoint.Owner;
                owner.ChangeContacts(() => change(owner));
            }, userCallback, state);
        }

        private static NotificationItem<Group> Item(Group group, PublishOperation operation)
        {
            return new NotificationItem<Group>(group, operation);
        }

        private static NotificationItem<Contact> Item(Contact contact, PublishOperation operation)
        {
            return new NotificationItem<Contact>(contact.Copy(), operation);
        }
    }
}
