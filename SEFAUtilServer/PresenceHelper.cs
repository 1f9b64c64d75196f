/*
 * Reads and writes a user's own presence state and personal note. It subscribes to the user's own
 * presence categories and publishes custom category XML. GetOwnCategories is the shared entry
 * point: ReadPresence, GetNote, SetPresence and SetNote all work from the snapshot it returns, and
 * IMBotHelper uses ReadPresence to check for Do not disturb. The set methods compare the request
 * with what is published and fault with NothingChangedWarning when they match; otherwise they
 * publish, then notify the user. Each published availability number falls inside the ReadPresence
 * range for its type, so a state that is set reads back as the same type.
 */
using LyncAsyncExtensionMethods;

using Microsoft.Rtc.Collaboration;
using Microsoft.Rtc.Collaboration.Presence;

using NLog;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace SEFAUtilServer
{
    /// <summary>
    /// Reads and publishes a user's own presence state and note through the user's endpoint, the way a
    /// Skype client publishes them.
    /// </summary>
    internal class PresenceHelper
    {
        /// <summary>
        /// SetPresence publishes at this instance and container. Reset, however, deletes every
        /// userState category it finds, whatever its instance.
        /// </summary>
        const long userStateInstanceId = 0x20000000;
        const int aggregationContainerId = 2;
        /// <summary>
        /// This token alone tells OffWork from Away, because both publish availability 15500.
        /// </summary>
        const string offWorkToken = "off-work";
        /// <summary>
        /// The note is published once to each of these four containers, all with instance 0.
        /// </summary>
        static readonly int[] noteContainerIds = { 100, 200, 300, 400 };
        static readonly XNamespace stateNs = "http://schemas.microsoft.com/2006/09/sip/state";
        static readonly XNamespace noteNs = "http://schemas.microsoft.com/2006/09/sip/note";
        static readonly XNamespace xsi = "http://www.w3.org/2001/XMLSchema-instance";

        /// <summary>
        /// The availability number and activity token that a client publishes for each state.
        /// </summary>
        static readonly Dictionary<PresenceType, (long Availability, string Token)> publishedStates = new Dictionary<PresenceType, (long, string)>
        {
            // Example: 6500 lies between 6000 and 8999, so it reads back as Busy.
            // PresenceType.Reset has no entry here; SetPresence handles it before the lookup.
            [PresenceType.Available] = (3500, "Available"),
            [PresenceType.Busy] = (6500, "Busy"),
            [PresenceType.DoNotDisturb] = (9500, "DoNotDisturb"),
            [PresenceType.BeRightBack] = (12500, "BeRightBack"),
            [PresenceType.Away] = (15500, "Away"),
            [PresenceType.OffWork] = (15500, offWorkToken),
            [PresenceType.Offline] = (18500, "Offline"),
        };

        static NLog.Logger logger = LogManager.GetCurrentClassLogger();
        readonly IMBotHelper notifier;

        public PresenceHelper(ApplicationEndpoint botEndpoint)
        {
            notifier = new IMBotHelper(botEndpoint);
        }

        /// <summary>
        /// Takes a fresh snapshot on every call, and nothing is cached.
        /// </summary>
        public async Task<UCPresence> GetPresence(UserEndpoint userEndpoint)
        {
            return ReadPresence(await GetOwnCategories(userEndpoint));
        }

        /// <summary>
        /// Publishes the user's state; Reset removes the state published before.
        /// </summary>
        public async Task SetPresence(UserEndpoint userEndpoint, PresenceType presence)
        {
            string user = userEndpoint?.EndpointUri;
            LoggingHelpers.LogToNLog(LogLevel.Trace, logger, "      Start: {0}:{1}, {2}:{3}", new object[] { nameof(userEndpoint), user, nameof(presence), presence });
            // Only state categories whose root has xsi:type userState count as set by the user.
            // StateType parses each category for this filter, and ParseState parses it again
            // below.
            var userStates = (await GetOwnCategories(userEndpoint)).Where(c => c.Name == "state" && StateType(c) == "userState").ToList();
            if(presence == PresenceType.Reset)
            {
                // Resetting when no user state exists faults instead of succeeding silently.
                if(userStates.Count == 0)
                {
                    throw UcBotHostHelper.Fault<NothingChangedWarning>(user, "No presence state is set.");
                }
                // Removes every user state found, not only the one at userStateInstanceId.
                await userEndpoint.LocalOwnerPresence.DeletePresenceAsync(userStates);
            }
            else
            {
                var (availability, token) = publishedStates[presence];
                // If a user state already holds the same availability and token, for example 9500
                // with DoNotDisturb, nothing is published and the call faults.
                if(userStates.Select(ParseState).Any(s => (long?)s.Element(stateNs + "availability") == availability && ActivityToken(s) == token))
                {
                    throw UcBotHostHelper.Fault<NothingChangedWarning>(user, $"The presence is {presence} already.");
                }
                // xsi:type userState is what the filter above and ReadPresence select on, so this
                // state takes precedence over client and calendar states when read back.
                var state = new XElement(stateNs + "state", new XAttribute(XNamespace.Xmlns + "xsi", xsi), new XAttribute("manual", "true"), new XAttribute(xsi + "type", "userState"),
                    new XElement(stateNs + "availability", availability),
                    new XElement(stateNs + "activity", new XAttribute("token", token)));
                await userEndpoint.LocalOwnerPresence.PublishPresenceAsync(new[] { new PresenceCategoryWithMetaData(userStateInstanceId, aggregationContainerId, new CustomPresenceCategory("state", state.ToString())) });
            }
            // Runs after a delete or a publish completes. IMBotHelper logs a failed delivery
            // instead of throwing.
            await notifier.NotifyUserOfChange(userEndpoint, $"Your presence was set to {presence}.");
            LoggingHelpers.LogToNLog(LogLevel.Trace, logger, "      End:");
        }

        public async Task<UCNote> GetNote(UserEndpoint userEndpoint)
        {
            // Collects the body elements of every note category in every container. The first body
            // of each type wins, and a type with no body gives null.
            var bodies = (await GetOwnCategories(userEndpoint)).Where(c => c.Name == "note").SelectMany(c => XElement.Parse(c.GetCategoryDataXml()).Elements(noteNs + "body")).ToList();
            return new UCNote
            {
                PersonalNote = bodies.FirstOrDefault(b => (string)b.Attribute("type") == "personal")?.Value,
                OutOfOfficeNote = bodies.FirstOrDefault(b => (string)b.Attribute("type") == "OOF")?.Value
            };
        }

        /// <summary>
        /// Publishes the personal note to the containers that the user's contacts see.
        /// </summary>
        public async Task SetNote(UserEndpoint userEndpoint, string note)
        {
            string user = userEndpoint?.EndpointUri;
            LoggingHelpers.LogToNLog(LogLevel.Trace, logger, "      Start: {0}:{1}, {2}:{3}", new object[] { nameof(userEndpoint), user, nameof(note), note });
            // Uses ordinal string equality. A null note equals an absent personal note, so setting
            // null when no note exists faults.
            if((await GetNote(userEndpoint)).PersonalNote == note)
            {
                throw UcBotHostHelper.Fault<NothingChangedWarning>(user, "The note is set already.");
            }
            // Body type personal is what GetNote reads back as PersonalNote.
            string xml = new XElement(noteNs + "note", new XElement(noteNs + "body", new XAttribute("type", "personal"), new XAttribute("uri", ""), note)).ToString();
            // One publish call carries the same note for all four containers.
            await userEndpoint.LocalOwnerPresence.PublishPresenceAsync(noteContainerIds.Select(id => new PresenceCategoryWithMetaData(0, id, new CustomPresenceCategory("note", xml))));
            await notifier.NotifyUserOfChange(userEndpoint, $"Your note was set to \"{note}\".");
            LoggingHelpers.LogToNLog(LogLevel.Trace, logger, "      End:");
        }

        /// <summary>
        /// Subscribes to the owner's own categories and returns those of the first notification.
        /// </summary>
        internal static async Task<IList<PresenceCategoryWithMetaData>> GetOwnCategories(UserEndpoint userEndpoint)
        {
            // The handler stores AllCategories and sets the event, and the stored list is read
            // only after the wait. Because the handler is attached only for this call, later
            // notifications are ignored.
            var notified = new AsyncAutoResetEventWithTimeout(false);
            IList<PresenceCategoryWithMetaData> categories = null;
            EventHandler<LocalPresentityNotificationEventArgs> received = (sender, e) =>
            {
                categories = e.AllCategories;
                notified.Set();
            };
            userEndpoint.LocalOwnerPresence.PresenceNotificationReceived += received;
            try
            {
                // Subscribing comes after the handler is attached, so the notification it triggers
                // is caught.
                await userEndpoint.LocalOwnerPresence.SubscribeAsync();
                await UcBotHostHelper.WaitForNotification(notified, userEndpoint.EndpointUri);
                return categories;
            }
            finally
            {
                userEndpoint.LocalOwnerPresence.PresenceNotificationReceived -= received;
            }
        }

        /// <summary>
        /// Reads the presence from the user's state categories: the state the user set, else the busiest
        /// of the states that the user's clients and calendar publish; Offline when there is none.
        /// </summary>
        internal static UCPresence ReadPresence(IEnumerable<PresenceCategoryWithMetaData> categories)
        {
            var states = categories.Where(c => c.Name == "state").Select(ParseState).Where(s => s.Element(stateNs + "availability") != null).ToList();
            // A user-set state wins outright. Otherwise the highest number is chosen: a client
            // state of 3500 and a calendar state of 6500 give 6500, which reads as Busy.
            var state = states.FirstOrDefault(s => (string)s.Attribute(xsi + "type") == "userState") ?? states.OrderByDescending(s => (long)s.Element(stateNs + "availability")).FirstOrDefault();
            if(state == null)
            {
                // With no state that has an availability element, the result is Offline with 18500
                // from publishedStates.
                return new UCPresence { Availability = PresenceType.Offline, AvailabilityValue = publishedStates[PresenceType.Offline].Availability };
            }
            long availability = (long)state.Element(stateNs + "availability");
            // lastActive, device and the time-zone values come from the first state that has them,
            // which need not be the chosen state. InactiveDuration is the time from lastActive,
            // converted to UTC, until now, or zero when no state has lastActive.
            var lastActive = states.Select(s => (DateTime?)s.Attribute("lastActive")).FirstOrDefault(t => t != null);
            string device = states.Select(s => (string)s.Element(stateNs + "device")).FirstOrDefault(d => d != null);
            // The ranges are thresholds: below 6000 is Available, 6000–8999 Busy, 9000–11999
            // DoNotDisturb, 12000–14999 BeRightBack, 15000–17999 Away or OffWork, and 18000 and
            // above Offline. Example: 15500 with token off-work reads as OffWork, and with any
            // other token as Away. An unknown device string maps to Custom.
            return new UCPresence
            {
                Availability = availability < 6000 ? PresenceType.Available
                    : availability < 9000 ? PresenceType.Busy
                    : availability < 12000 ? PresenceType.DoNotDisturb
                    : availability < 15000 ? PresenceType.BeRightBack
                    : availability < 18000 ? (ActivityToken(state) == offWorkToken ? PresenceType.OffWork : PresenceType.Away)
                    : PresenceType.Offline,
                AvailabilityValue = availability,
                ActivityToken = ActivityToken(state),
                ActivityText = (string)state.Element(stateNs + "activity")?.Element(stateNs + "custom"),
                PresenceSource = device == null ? DeviceType.Undefined
                    : device == "computer" ? DeviceType.Computer
                    : device == "phone" ? DeviceType.DeskPhone
                    : device == "mobile" ? DeviceType.Mobile
                    : device == "web" ? DeviceType.Web
                    : DeviceType.Custom,
                InactiveDuration = lastActive == null ? TimeSpan.Zero : DateTime.UtcNow - lastActive.Value.ToUniversalTime(),
                TimeZoneName = states.Select(s => (string)s.Element(stateNs + "timeZoneName")).FirstOrDefault(n => n != null),
                TimeZoneBias = states.Select(s => (long?)s.Element(stateNs + "timeZoneBias")).FirstOrDefault(b => b != null) ?? 0
            };
        }

        /// <summary>
        /// Parses the category XML again on every call; nothing is cached.
        /// </summary>
        static XElement ParseState(PresenceCategoryWithMetaData category)
        {
            return XElement.Parse(category.GetCategoryDataXml());
        }

        static string StateType(PresenceCategoryWithMetaData category)
        {
            return (string)ParseState(category).Attribute(xsi + "type");
        }

        /// <summary>
        /// Null when the state has no activity element or the activity has no token.
        /// </summary>
        static string ActivityToken(XElement state)
        {
            return (string)state.Element(stateNs + "activity")?.Attribute("token");
        }
    }
}
