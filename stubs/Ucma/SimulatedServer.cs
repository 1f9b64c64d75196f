// Part of the UCMA 5.0 stand-in: the Skype for Business server that a CollaborationPlatform talks to,
// kept in memory. It knows the users of UcmaUsers.txt (one SIP address a line) and keeps, per user,
// the published presence categories, container memberships, the delegate set with its version,
// contact groups and contacts, and the instant messages received.
using Microsoft.Rtc.Collaboration.ContactsGroups;
using Microsoft.Rtc.Collaboration.Presence;
using Microsoft.Rtc.Signaling;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Rtc.Collaboration
{
    internal class SimulatedServer
    {
        private static readonly XNamespace delegateNs = "http://schemas.microsoft.com/2007/09/sip/delegate-management";
        private readonly HashSet<string> users;
        private readonly Dictionary<string, UserData> data = new Dictionary<string, UserData>(StringComparer.OrdinalIgnoreCase);

        internal SimulatedServer()
        {
            var lines = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "UcmaUsers.txt"));
            users = new HashSet<string>(lines.Select(l => l.Trim()).Where(l => l.Length > 0), StringComparer.OrdinalIgnoreCase);
        }

        internal bool IsStarted { get; set; }

        internal UserData User(string uri)
        {
            lock(data)
            {
                if(!users.Contains(uri ?? ""))
                {
                    throw new FailureResponseException(404, "Not Found: " + uri);
                }
                if(!data.TryGetValue(uri, out var user))
                {
                    data[uri] = user = new UserData();
                }
                return user;
            }
        }

        internal SipResponseData Service(string ownerUri, string mediaType, string body)
        {
            if(mediaType != "application/msrtc-setdelegate+xml")
            {
                throw new FailureResponseException(415, "Unsupported Media Type");
            }
            var request = XElement.Parse(body);
            var user = User(ownerUri);
            lock(user)
            {
                int version = (int)request.Attribute("version");
                if(version != user.DelegatesVersion)
                {
                    throw new FailureResponseException(409, "Conflict",
                        $"<setDelegatesResponse><operation name=\"setDelegates\" curVersion=\"{user.DelegatesVersion}\" reason=\"versionMismatch\"/></setDelegatesResponse>");
                }
                foreach(var d in request.Elements(delegateNs + "delegate"))
                {
                    string uri = (string)d.Attribute("uri");
                    User(uri);
                    if((string)d.Attribute("action") == "remove")
                    {
                        user.Delegates.Remove(uri);
                    }
                    else
                    {
                        user.Delegates.Add(uri);
                    }
                }
                user.DelegatesVersion++;
            }
            return new SipResponseData(200, "");
        }
    }

    internal class UserData
    {
        internal readonly List<PresenceCategoryWithMetaData> Categories = new List<PresenceCategoryWithMetaData>();
        internal readonly Dictionary<int, HashSet<string>> Containers = new Dictionary<int, HashSet<string>>();
        internal readonly HashSet<string> Delegates = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        internal int DelegatesVersion = 1;
        internal readonly List<Group> Groups = new List<Group>();
        internal readonly List<Contact> Contacts = new List<Contact>();
        internal int NextGroupId = 1;
        internal readonly List<string> InstantMessages = new List<string>();

        /// <summary>
        /// Raised after the user's published categories changed; subscribers read them again.
        /// </summary>
        internal event Action CategoriesChanged;

        internal event Action<ContactGroupNotificationEventArgs> ContactsChanged;

        internal List<PresenceCategoryWithMetaData> CategoriesSnapshot()
        {
            lock(this)
            {
                return Categories.ToList();
            }
        }

        internal void ChangeCategories(Action change)
        {
            lock(this)
            {
                change();
            }
            CategoriesChanged?.Invoke();
        }

        internal void ChangeContacts(Func<ContactGroupNotificationEventArgs> change)
        {
            ContactGroupNotificationEventArgs notice;
            lock(this)
            {
                notice = change();
            }
            ContactsChanged?.Invoke(notice);
        }
    }
}
