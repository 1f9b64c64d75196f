/*
 * Maps between a user's published routing category and the service's routing, forwarding, delegate
 * and team types. ReadRules loads the category into RoutingRules, which holds the client flags,
 * named target lists and named waits; the Get methods only read from it. The change methods pass a
 * lambda to ChangeRules. ChangeRules reads the rules, applies the lambda and faults if the
 * serialized XML is unchanged. It then syncs added and removed delegates through DelegateHelper,
 * publishes the new XML and notifies the user. ToXml writes flags, lists and waits in sorted
 * order, so equal rules give equal strings, which is what the unchanged check relies on.
 */
using LyncAsyncExtensionMethods;

using Microsoft.Rtc.Collaboration;
using Microsoft.Rtc.Collaboration.Presence;

using NLog;

using SEFAUtilServer.Properties;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace SEFAUtilServer
{
    /// <summary>
    /// Reads and publishes a user's call routing: the routing category that Skype clients publish
    /// (instance 0, container 0), with its client flags, target lists and wait times. The delegates
    /// list also follows the server's delegate set and the Workgroup membership, through DelegateHelper.
    /// </summary>
    internal class RoutingHelper
    {
        /// <summary>
        /// Flag tokens inside the clientflags value. The string simultaneous_ring also names a
        /// target list.
        /// </summary>
        const string enableForwarding = "enablecf", forwardImmediate = "forward_immediate", simultaneousRing = "simultaneous_ring",
            delegateRing = "delegate_ring", teamRing = "team_ring", skipPrimary = "skip_primary";
        /// <summary>
        /// Names of the target lists. forwardto is shared by immediate forwarding and the
        /// unanswered-call target.
        /// </summary>
        const string forwardTo = "forwardto", delegates = "delegates", team = "team";
        /// <summary>
        /// Names of waits, in seconds. These two are the only waits that the change methods write.
        /// </summary>
        const string unansweredWait = "total", delegateTeamDelay = "team1";
        static readonly XNamespace routingNs = "http://schemas.microsoft.com/2006/09/sip/routing";
        static NLog.Logger logger = LogManager.GetCurrentClassLogger();
        readonly IMBotHelper notifier;

        public RoutingHelper(ApplicationEndpoint botEndpoint)
        {
            notifier = new IMBotHelper(botEndpoint);
        }

        public async Task<UCRouting> GetRouting(UserEndpoint userEndpoint)
        {
            // A missing wait becomes TimeSpan.Zero, and a missing list an empty list. Flags such
            // as work_hours and block are only read here, and ChangeRules keeps them because the
            // changes never touch them.
            var rules = await ReadRules(userEndpoint);
            return new UCRouting
            {
                ApplyOnlyDuringWorkHoursFromCalendar = rules.Flags.Contains("work_hours"),
                BlockCallsEnabled = rules.Flags.Contains("block"),
                Breakthrough = rules.List("breakthrough"),
                CallForwardingEnabled = rules.Flags.Contains(enableForwarding),
                CallForwardTo = rules.List(forwardTo),
                CallForwardToTargetsEnabled = rules.Flags.Contains(forwardImmediate),
                CategoryName = "routing",
                ControlledDevice = rules.List("ControlledDevice"),
                DelegateRingEnabled = rules.Flags.Contains(delegateRing),
                Delegates = rules.List(delegates),
                FirstDelegate = rules.List("first_delegate").FirstOrDefault(),
                FirstDelegateWaitTime = TimeSpan.FromSeconds(rules.Wait("team2") ?? 0),
                ForwardAudioAppInvitesEnabled = rules.Flags.Contains("forward_audio_app_invites"),
                SimultaneousRing = rules.List(simultaneousRing),
                SimultaneousRingEnabled = rules.Flags.Contains(simultaneousRing),
                SkipPrimaryEnabled = rules.Flags.Contains(skipPrimary),
                Team = rules.List(team),
                TeamOrOtherDelegatesWaitTime = TimeSpan.FromSeconds(rules.Wait("team2") ?? 0),
                TeamRingEnabled = rules.Flags.Contains(teamRing),
                UserOnlyWaitTime = TimeSpan.FromSeconds(rules.Wait("user") ?? 0),
                UserWaitTimebeforeTeamOrDelegates = TimeSpan.FromSeconds(rules.Wait(delegateTeamDelay) ?? 0),
                VoiceEscalation = rules.List("add_voice")
            };
        }

        public async Task<UCForwarding> GetForwarding(UserEndpoint userEndpoint)
        {
            var rules = await ReadRules(userEndpoint);
            // Forwarding to delegates is stored as delegate_ring plus skip_primary rather than as
            // forward_immediate, as EnableForward writes it.
            bool toDelegates = rules.Flags.Contains(delegateRing) && rules.Flags.Contains(skipPrimary);
            // Forward takes precedence over SimRing. For example, forward_immediate with
            // simultaneous_ring gives Forward, delegate_ring alone gives SimRing, and none of
            // these flags gives Off.
            var status = rules.Flags.Contains(forwardImmediate) || toDelegates ? ForwardingStatus.Forward
                : rules.Flags.Overlaps(new[] { simultaneousRing, teamRing, delegateRing }) ? ForwardingStatus.SimRing
                : ForwardingStatus.Off;
            string forwardTarget = rules.List(forwardTo).FirstOrDefault();
            // Unanswered calls go elsewhere only when not forwarding immediately and enablecf is
            // set with a forwardto target. Under Forward both unanswered fields are null;
            // otherwise UnansweredCallToVoicemail is the negation of this value.
            bool unansweredToOther = status != ForwardingStatus.Forward && rules.Flags.Contains(enableForwarding) && forwardTarget != null;
            var forwarding = new UCForwarding
            {
                SipAddress = userEndpoint.EndpointUri,
                ForwardingStatus = status,
                ForwardingDestinationType = status != ForwardingStatus.Forward ? (FwdDestinationType?)null
                    : toDelegates ? FwdDestinationType.Delegates
                    : forwardTarget == Voicemail(userEndpoint) ? FwdDestinationType.Voicemail
                    : FwdDestinationType.Other,
                SimRingDestinationType = status != ForwardingStatus.SimRing ? (SimRingDestinationType?)null
                    : rules.Flags.Contains(delegateRing) ? SimRingDestinationType.Delegates
                    : rules.Flags.Contains(teamRing) ? SimRingDestinationType.Team
                    : SimRingDestinationType.Other,
                UnansweredCallToVoicemail = status == ForwardingStatus.Forward ? (bool?)null : !unansweredToOther,
                UnansweredCallOtherDestination = unansweredToOther ? forwardTarget : null,
                UnansweredCallWaitTime = rules.Wait(unansweredWait),
                DelegateTeamDelayRingTime = rules.Wait(delegateTeamDelay),
                TeamMembers = rules.List(team)
            };
            // For Forward this is the forwardto target when it is not voicemail, and for SimRing
            // to Other the first simultaneous_ring target. The voicemail test is exact,
            // case-sensitive string equality with the user's uri plus the voicemail suffix.
            forwarding.OtherDestination = forwarding.ForwardingDestinationType == FwdDestinationType.Other ? forwardTarget
                : forwarding.SimRingDestinationType == SimRingDestinationType.Other ? rules.List(simultaneousRing).FirstOrDefault()
                : null;
            SetDelegates(forwarding, rules);
            return forwarding;
        }

        public async Task<UCUserDelegates> GetDelegates(UserEndpoint userEndpoint)
        {
            var rules = await ReadRules(userEndpoint);
            // Only the delay wait and the delegate list are read; ring and forwarding flags are
            // not reported here.
            var userDelegates = new UCUserDelegates { SipAddress = userEndpoint.EndpointUri, DelegateTeamDelayRingTime = rules.Wait(delegateTeamDelay) };
            SetDelegates(userDelegates, rules);
            return userDelegates;
        }

        public async Task<UCUserTeamMembers> GetTeamMembers(UserEndpoint userEndpoint)
        {
            var rules = await ReadRules(userEndpoint);
            return new UCUserTeamMembers { SipAddress = userEndpoint.EndpointUri, TeamMembers = rules.List(team), DelegateTeamDelayRingTime = rules.Wait(delegateTeamDelay) };
        }

        /// <summary>
        /// Turns forwarding and simultaneous ring off and applies the unanswered-call rules.
        /// </summary>
        public Task DisableForward(UserEndpoint userEndpoint, int? unansweredCallWaitTime, UnansweredCallsAction unansweredCallsAction, string unansweredCallsToOther)
        {
            // StopForwarding keeps enablecf and forwardto unless forwarding was immediate, so an
            // existing unanswered-call rule survives unless the action below changes it.
            return ChangeRules(userEndpoint, rules =>
            {
                StopForwarding(rules);
                SetUnanswered(rules, unansweredCallWaitTime, unansweredCallsAction, unansweredCallsToOther);
            }, "Your call forwarding was turned off.");
        }

        /// <summary>
        /// Forwards calls immediately to the user's voicemail, to the other destination or to the
        /// delegates; given setDelegates, those become the delegates when forwarding to delegates.
        /// </summary>
        public Task EnableForward(UserEndpoint userEndpoint, FwdDestinationType fwdDestType, string otherDestination, string[] setDelegates)
        {
            return ChangeRules(userEndpoint, rules =>
            {
                // Clears any earlier forwarding or ring mode first, so only one mode is set
                // afterwards.
                StopForwarding(rules);
                if(fwdDestType == FwdDestinationType.Delegates)
                {
                    // A null setDelegates keeps the current delegates, and an empty result faults
                    // before anything is published.
                    ReplaceMembers(rules, delegates, setDelegates);
                    RequireMembers(userEndpoint, rules, delegates);
                    rules.Flags.UnionWith(new[] { delegateRing, skipPrimary });
                }
                else
                {
                    // Immediate forwarding needs both enablecf and forward_immediate, with
                    // forwardto holding the single target. This overwrites any unanswered-call
                    // target, because both use the forwardto list.
                    rules.Flags.UnionWith(new[] { enableForwarding, forwardImmediate });
                    rules.SetList(forwardTo, new[] { fwdDestType == FwdDestinationType.Voicemail ? Voicemail(userEndpoint) : otherDestination });
                }
            }, $"Your calls are forwarded to {(fwdDestType == FwdDestinationType.Other ? otherDestination : fwdDestType.ToString())}.");
        }

        /// <summary>
        /// Rings the delegates, the team or the other destination at the same time as the user; the given
        /// list of the destination becomes the delegates or the team.
        /// </summary>
        public Task EnableSimRing(UserEndpoint userEndpoint, SimRingDestinationType simRingDestType, string otherDestination, int? unansweredCallWaitTime, UnansweredCallsAction unansweredCallsAction, string unansweredCallsToOther, int? delegateTeamDelayRingTime, string[] setDelegates, string[] setTeamMembers)
        {
            return ChangeRules(userEndpoint, rules =>
            {
                // Any earlier forwarding or ring mode is cleared before the new ring flag is set.
                StopForwarding(rules);
                switch(simRingDestType)
                {
                    case SimRingDestinationType.Delegates:
                        ReplaceMembers(rules, delegates, setDelegates);
                        RequireMembers(userEndpoint, rules, delegates);
                        rules.Flags.Add(delegateRing);
                        break;
                    case SimRingDestinationType.Team:
                        ReplaceMembers(rules, team, setTeamMembers);
                        RequireMembers(userEndpoint, rules, team);
                        rules.Flags.Add(teamRing);
                        break;
                    default:
                        // Other uses one flag and one list with the same name, holding the single
                        // destination.
                        rules.Flags.Add(simultaneousRing);
                        rules.SetList(simultaneousRing, new[] { otherDestination });
                        break;
                }
                // The unanswered rules and the delegate/team delay apply whatever the destination.
                // A null delay keeps the current wait.
                SetUnanswered(rules, unansweredCallWaitTime, unansweredCallsAction, unansweredCallsToOther);
                rules.SetWait(delegateTeamDelay, delegateTeamDelayRingTime);
            }, $"Your calls ring {(simRingDestType == SimRingDestinationType.Other ? otherDestination : simRingDestType.ToString())} at the same time.");
        }

        public Task SetDelegateMembers(UserEndpoint userEndpoint, string[] addMembers, string[] removeMembers, bool clearMembers, int? delayRingTime)
        {
            return ChangeMembers(userEndpoint, delegates, delegateRing, addMembers, removeMembers, clearMembers, delayRingTime);
        }

        public Task SetTeamMembers(UserEndpoint userEndpoint, string[] addMembers, string[] removeMembers, bool clearMembers, int? delayRingTime)
        {
            return ChangeMembers(userEndpoint, team, teamRing, addMembers, removeMembers, clearMembers, delayRingTime);
        }

        Task ChangeMembers(UserEndpoint userEndpoint, string listName, string ringFlag, string[] addMembers, string[] removeMembers, bool clearMembers, int? delayRingTime)
        {
            return ChangeRules(userEndpoint, rules =>
            {
                // Removal and duplicate checks ignore case. Example: list {A,B} with remove {b}
                // and add {a,C} gives {A,C}, because B is dropped, a matches A and is skipped, and
                // C is appended. clearMembers discards the current list before anything is added.
                var members = clearMembers ? new List<string>() : rules.List(listName).Where(m => removeMembers?.Contains(m, StringComparer.OrdinalIgnoreCase) != true).ToList();
                members.AddRange((addMembers ?? new string[0]).Where(m => !members.Contains(m, StringComparer.OrdinalIgnoreCase)));
                rules.SetList(listName, members);
                rules.SetWait(delegateTeamDelay, delayRingTime);
                // An empty list faults only while its ring flag is on, so members can be cleared
                // while ringing is off.
                if(rules.Flags.Contains(ringFlag))
                {
                    RequireMembers(userEndpoint, rules, listName);
                }
            }, $"Your {listName} were changed.");
        }

        /// <summary>
        /// Applies the change to the user's routing rules and publishes them, with the delegates that it
        /// adds or removes; a change that leaves the rules as they are faults with NothingChangedWarning.
        /// </summary>
        async Task ChangeRules(UserEndpoint userEndpoint, Action<RoutingRules> change, string notice)
        {
            string user = userEndpoint.EndpointUri;
            LoggingHelpers.LogToNLog(LogLevel.Trace, logger, "      Start: {0}:{1}", new object[] { nameof(userEndpoint), user });
            var rules = await ReadRules(userEndpoint);
            // Both strings come from ToXml rather than from the published XML, so only a
            // difference in the rules themselves counts. An unpublished routing reads as empty
            // rules, and a change that leaves it empty faults.
            string before = rules.ToXml();
            var delegatesBefore = rules.List(delegates);
            change(rules);
            if(rules.ToXml() == before)
            {
                throw UcBotHostHelper.Fault<NothingChangedWarning>(user, "The call routing is set already.");
            }

            // Both differences ignore case, so changing only the case of a delegate's address adds
            // and removes nothing.
            var added = rules.List(delegates).Except(delegatesBefore, StringComparer.OrdinalIgnoreCase).ToList();
            var removed = delegatesBefore.Except(rules.List(delegates), StringComparer.OrdinalIgnoreCase).ToList();
            var delegateHelper = new DelegateHelper();
            // Added delegates are handled first, then removed ones, one call each, with
            // MultiDelegatePublishDelay between calls but not before the first. Example: 2 added
            // and 1 removed gives indexes 0 and 1 for added[0] and added[1], index 2 for
            // removed[0], and two delays.
            for(int i = 0; i < added.Count + removed.Count; i++)
            {
                if(i > 0)
                {
                    await Task.Delay(Settings.Default.MultiDelegatePublishDelay);
                }
                await (i < added.Count ? delegateHelper.AddDelegate(userEndpoint, added[i]) : delegateHelper.RemoveDelegate(userEndpoint, removed[i - added.Count]));
            }
            // Called even when a list is empty, after all the per-delegate calls.
            await delegateHelper.AddDelegateToContainerMembership(userEndpoint, added);
            await delegateHelper.RemoveDelegateFromContainerMembership(userEndpoint, removed);

            // Published only after the delegate calls return, so an exception from any of them
            // leaves the earlier routing in place.
            await userEndpoint.LocalOwnerPresence.PublishPresenceAsync(new[] { new PresenceCategoryWithMetaData(0, 0, new CustomPresenceCategory("routing", rules.ToXml())) });
            await notifier.NotifyUserOfChange(userEndpoint, notice);
            LoggingHelpers.LogToNLog(LogLevel.Trace, logger, "      End:");
        }

        static async Task<RoutingRules> ReadRules(UserEndpoint userEndpoint)
        {
            // Any routing category at another instance or container is ignored. With none,
            // RoutingRules gets null and starts empty.
            var routing = (await PresenceHelper.GetOwnCategories(userEndpoint)).FirstOrDefault(c => c.Name == "routing" && c.InstanceId == 0 && c.ContainerId == 0);
            return new RoutingRules(routing == null ? null : XElement.Parse(routing.GetCategoryDataXml()));
        }

        /// <summary>
        /// The delegates receive the user's calls while the delegates ring.
        /// </summary>
        static void SetDelegates(IUCUserDelegates target, RoutingRules rules)
        {
            // ReceiveCalls is the same for every delegate, true exactly when delegate_ring is set,
            // so DelegatesThatReceiveCalls holds either all delegates or none.
            bool receiveCalls = rules.Flags.Contains(delegateRing);
            target.Delegates = rules.List(delegates).Select(d => new DelegateInfo { SipAddress = d, ReceiveCalls = receiveCalls }).ToList();
            target.DelegatesThatReceiveCalls = target.Delegates.Where(d => d.ReceiveCalls).Select(d => d.SipAddress).ToList();
        }

        /// <summary>
        /// Ends forwarding and simultaneous ring; the unanswered-call rules stay unless calls were
        /// forwarded immediately.
        /// </summary>
        static void StopForwarding(RoutingRules rules)
        {
            // Remove reports whether forward_immediate was set. Only then are enablecf and
            // forwardto cleared, because in that mode they hold the immediate target rather than
            // an unanswered-call rule.
            if(rules.Flags.Remove(forwardImmediate))
            {
                rules.Flags.Remove(enableForwarding);
                rules.SetList(forwardTo, null);
            }
            // skip_primary goes with delegate_ring, since the two together mean forwarding to
            // delegates.
            rules.Flags.ExceptWith(new[] { simultaneousRing, delegateRing, teamRing, skipPrimary });
            rules.SetList(simultaneousRing, null);
        }

        static void SetUnanswered(RoutingRules rules, int? waitTime, UnansweredCallsAction action, string other)
        {
            // DoNotChange keeps the target and the flag. Other sets forwardto to the one
            // destination and turns enablecf on. Any other action clears both. The wait is applied
            // in every case, and a null wait keeps the current one.
            if(action != UnansweredCallsAction.DoNotChange)
            {
                bool toOther = action == UnansweredCallsAction.Other;
                rules.SetList(forwardTo, toOther ? new[] { other } : null);
                if(toOther)
                {
                    rules.Flags.Add(enableForwarding);
                }
                else
                {
                    rules.Flags.Remove(enableForwarding);
                }
            }
            rules.SetWait(unansweredWait, waitTime);
        }

        static void ReplaceMembers(RoutingRules rules, string listName, string[] members)
        {
            // A null array keeps the list. An empty array clears it, because SetList drops an
            // empty list.
            if(members != null)
            {
                rules.SetList(listName, members);
            }
        }

        static void RequireMembers(UserEndpoint userEndpoint, RoutingRules rules, string listName)
        {
            // Faults with MissingDelegatesTeamMembersError; inside ChangeRules this happens before
            // anything is published.
            if(rules.List(listName).Count == 0)
            {
                throw UcBotHostHelper.Fault<MissingDelegatesTeamMembersError>(userEndpoint.EndpointUri, $"The user's calls go to the {listName}, but there are none.");
            }
        }

        static string Voicemail(UserEndpoint userEndpoint)
        {
            // GetForwarding compares this exact string with the forwardto target to detect
            // forwarding to voicemail.
            return userEndpoint.EndpointUri + ";opaque=app:voicemail";
        }

        /// <summary>
        /// The routing document, kept in a fixed order so that equal rules give equal XML.
        /// </summary>
        internal class RoutingRules
        {
            /// <summary>
            /// Kept sorted by name so that ToXml writes lists and waits in a fixed order.
            /// </summary>
            readonly SortedDictionary<string, List<string>> lists = new SortedDictionary<string, List<string>>();
            readonly SortedDictionary<string, int> waits = new SortedDictionary<string, int>();

            /// <summary>
            /// A null routing gives empty rules. Flags from every flags element are merged whatever
            /// their name attribute, a later list with the same name replaces an earlier one, and a
            /// wait without a seconds attribute throws on the int cast.
            /// </summary>
            public RoutingRules(XElement routing)
            {
                var preamble = routing?.Element(routingNs + "preamble");
                foreach(var flags in preamble?.Elements(routingNs + "flags") ?? Enumerable.Empty<XElement>())
                {
                    // Splitting on single spaces and dropping empty entries tolerates repeated
                    // spaces.
                    Flags.UnionWith(((string)flags.Attribute("value")).Split(' ', StringSplitOptions.RemoveEmptyEntries));
                }
                foreach(var list in preamble?.Elements(routingNs + "list") ?? Enumerable.Empty<XElement>())
                {
                    SetList((string)list.Attribute("name"), list.Elements(routingNs + "target").Select(t => (string)t.Attribute("uri")));
                }
                foreach(var wait in preamble?.Elements(routingNs + "wait") ?? Enumerable.Empty<XElement>())
                {
                    waits[(string)wait.Attribute("name")] = (int)wait.Attribute("seconds");
                }
            }

            /// <summary>
            /// A sorted set keeps flags unique and stably ordered, so adding a flag that is already
            /// present leaves the XML unchanged.
            /// </summary>
            public SortedSet<string> Flags { get; } = new SortedSet<string>();

            public List<string> List(string name)
            {
                // Returns a copy, so editing the result changes nothing; lists change only through
                // SetList.
                return lists.TryGetValue(name, out var targets) ? targets.ToList() : new List<string>();
            }

            public void SetList(string name, IEnumerable<string> targets)
            {
                // A null or empty target list removes the entry, so ToXml never writes an empty
                // list.
                lists.Remove(name);
                if(targets?.Any() == true)
                {
                    lists[name] = targets.ToList();
                }
            }

            public int? Wait(string name)
            {
                // Null when the wait is absent, which the Get methods turn into zero or pass on as
                // null.
                return waits.TryGetValue(name, out int seconds) ? seconds : (int?)null;
            }

            /// <summary>
            /// Sets the wait when one is given; a null wait leaves it as it is.
            /// </summary>
            public void SetWait(string name, int? seconds)
            {
                if(seconds != null)
                {
                    waits[name] = seconds.Value;
                }
            }

            public string ToXml()
            {
                // The flags element is written even when there are no flags, followed by lists and
                // waits in key order. For example, flags {simultaneous_ring, enablecf} are written
                // as "enablecf simultaneous_ring".
                return new XElement(routingNs + "routing", new XAttribute("name", "rtcdefault"), new XAttribute("version", 1),
                    new XElement(routingNs + "preamble",
                        new XElement(routingNs + "flags", new XAttribute("name", "clientflags"), new XAttribute("value", string.Join(" ", Flags))),
                        lists.Select(l => new XElement(routingNs + "list", new XAttribute("name", l.Key), l.Value.Select(t => new XElement(routingNs + "target", new XAttribute("uri", t))))),
                        waits.Select(w => new XElement(routingNs + "wait", new XAttribute("name", w.Key), new XAttribute("seconds", w.Value))))).ToString();
            }
        }
    }
}
