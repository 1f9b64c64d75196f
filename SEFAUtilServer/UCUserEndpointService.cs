/*
 * Serves the contract for callers and has three groups of operations. User operations pass a
 * delegate to ForUser. The registration operations call host.AuthKey directly, with no feature
 * check, so they can still be reached while the server is unregistered. The settings operations
 * read and write the Settings.Default entries that lack DoNotExportSettingAttribute. The helpers
 * get host.BotEndpoint as it is when this service is constructed, so the host's StartAsync must
 * have finished by then for them to hold the established bot endpoint.
 */
using LyncAsyncExtensionMethods;

using Microsoft.Rtc.Collaboration;

using NLog;

using SEFAUtilServer.Properties;

using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Threading.Tasks;

namespace SEFAUtilServer
{
    /// <summary>
    /// The service behind UCUserEndpointContract. Every operation on a user first checks the product
    /// registration, then establishes the user's endpoint on the host's platform, runs the operation
    /// through the helper of its area, and terminates the endpoint.
    /// </summary>
    internal class UCUserEndpointService : UCUserEndpointContract
    {
        private static NLog.Logger logger = LogManager.GetCurrentClassLogger();
        private readonly UCBotHost host;
        private readonly PresenceHelper presenceHelper;
        private readonly RoutingHelper routingHelper;
        private readonly ContactListHelper contactListHelper;

        /// <summary>
        /// The three helpers are built once and share the bot endpoint.
        /// AppConfigSettings.GetAppConfigSettings is called only here, so the contact-list helper
        /// keeps the settings returned at construction.
        /// </summary>
        public UCUserEndpointService(UCBotHost host)
        {
            this.host = host;
            presenceHelper = new PresenceHelper(host.BotEndpoint);
            routingHelper = new RoutingHelper(host.BotEndpoint);
            contactListHelper = new ContactListHelper(host.BotEndpoint, AppConfigSettings.GetAppConfigSettings());
        }

        public Task<UCNote> GetNote(string sipAddress, string server = null)
        {
            // The generic ForUser hands back the helper's result, but only after the user's
            // endpoint has been terminated.
            return ForUser<UCNote>(sipAddress, server, userEndpoint => presenceHelper.GetNote(userEndpoint));
        }

        public Task SetNote(string SipAddress, string Note, string server = null)
        {
            // Operations with no result go through the non-generic ForUser, which adapts them to
            // the generic path.
            return ForUser(SipAddress, server, userEndpoint => presenceHelper.SetNote(userEndpoint, Note));
        }

        public Task<UCPresence> GetPresence(string sipAddress, string server = null)
        {
            return ForUser<UCPresence>(sipAddress, server, userEndpoint => presenceHelper.GetPresence(userEndpoint));
        }

        public Task SetPresence(string SipAddress, PresenceType presence, string server = null)
        {
            return ForUser(SipAddress, server, userEndpoint => presenceHelper.SetPresence(userEndpoint, presence));
        }

        public Task<UCRouting> GetCsUserForwarding(string SipAddress, string server = null)
        {
            return ForUser<UCRouting>(SipAddress, server, userEndpoint => routingHelper.GetRouting(userEndpoint));
        }

        public Task<UCForwarding> GetUserForwardingV2(string SipAddress, string server = null)
        {
            return ForUser<UCForwarding>(SipAddress, server, userEndpoint => routingHelper.GetForwarding(userEndpoint));
        }

        public Task SetUserForwarding_DisableForward(string sipAddress, int? unansweredCallWaitTime, UnansweredCallsAction unansweredCallsAction, string unansweredCallsToOther, string server = null)
        {
            return ForUser(sipAddress, server, userEndpoint => routingHelper.DisableForward(userEndpoint, unansweredCallWaitTime, unansweredCallsAction, unansweredCallsToOther));
        }

        public Task SetUserForwarding_EnableForward(string sipAddress, FwdDestinationType fwdDestType, string otherDestination, string[] setDelegates, string server = null)
        {
            return ForUser(sipAddress, server, userEndpoint => routingHelper.EnableForward(userEndpoint, fwdDestType, otherDestination, setDelegates));
        }

        public Task SetUserForwarding_EnableSimRing(string sipAddress, SimRingDestinationType simRingDestType, string otherDestination, int? unansweredCallWaitTime, UnansweredCallsAction unansweredCallsAction, string unansweredCallsToOther, int? delegateTeamDelayRingTime, string[] setDelegates, string[] setTeamMembers, string server = null)
        {
            return ForUser(sipAddress, server, userEndpoint => routingHelper.EnableSimRing(userEndpoint, simRingDestType, otherDestination, unansweredCallWaitTime, unansweredCallsAction, unansweredCallsToOther, delegateTeamDelayRingTime, setDelegates, setTeamMembers));
        }

        public Task<UCUserDelegates> GetUserDelegates(string sipAddress, string server = null)
        {
            return ForUser<UCUserDelegates>(sipAddress, server, userEndpoint => routingHelper.GetDelegates(userEndpoint));
        }

        public Task SetUserDelegates(string sipAddress, string[] addMembers, string[] removeMembers, bool clearMembers, int? delayRingTime, string server = null)
        {
            return ForUser(sipAddress, server, userEndpoint => routingHelper.SetDelegateMembers(userEndpoint, addMembers, removeMembers, clearMembers, delayRingTime));
        }

        public Task<UCUserTeamMembers> GetUserTeamMembers(string sipAddress, string server = null)
        {
            return ForUser<UCUserTeamMembers>(sipAddress, server, userEndpoint => routingHelper.GetTeamMembers(userEndpoint));
        }

        public Task SetUserTeamMembers(string sipAddress, string[] addMembers, string[] removeMembers, bool clearMembers, int? delayRingTime, string server = null)
        {
            return ForUser(sipAddress, server, userEndpoint => routingHelper.SetTeamMembers(userEndpoint, addMembers, removeMembers, clearMembers, delayRingTime));
        }

        public Task SetUserContactList(string sipAddress, string[] contactsToAddRemove, string[] addToGroups, string[] removeFromGroups, bool addToFavorites = false, bool addToOtherContacts = false, bool removeFromFavorites = false, bool removeFromOtherContacts = false, bool removeFromAllGroups = false, string server = null)
        {
            return ForUser(sipAddress, server, userEndpoint => contactListHelper.SetContactList(userEndpoint, contactsToAddRemove, addToGroups, removeFromGroups, addToFavorites, addToOtherContacts, removeFromFavorites, removeFromOtherContacts, removeFromAllGroups));
        }

        public RegistrationKeyInfo RegisterSefautilServer(string name, string emailAddress, string phoneNumber, ImplementationType implementationType)
        {
            // Passes the caller's contact details to the licence request and returns the key
            // information that AuthKey reports.
            return host.AuthKey.GetAuthKeyBackground(name, emailAddress, phoneNumber, implementationType);
        }

        public RegistrationKeyInfo RegisterSefautilServerManual(string registrationKey)
        {
            // The key must be stored before ValidateKey runs so that the new key is the one
            // validated. GetRegKeyInfo then reports the outcome of that validation rather than of
            // the previous key.
            host.AuthKey.AuthorizationKey = registrationKey;
            host.AuthKey.ValidateKey();
            return host.AuthKey.GetRegKeyInfo();
        }

        public RegistrationKeyInfo GetSefautilServerRegistration()
        {
            return host.AuthKey.GetRegKeyInfo();
        }

        public IDictionary<string, object> GetSefautilServerSettings()
        {
            // Each exported setting becomes one entry, keyed by its name, with the value
            // GetUserSetting gives for it. Settings marked DoNotExport never appear.
            return ExportedSettings().ToDictionary(p => p.Name, p => Settings.Default.GetUserSetting(p.Name));
        }

        /// <summary>
        /// Sets the exported settings that the dictionary names; other entries are passed over.
        /// </summary>
        public void SetSefautilServerSettings(IDictionary<string, object> settingsDictionary)
        {
            // The filter runs over the exported settings, not the dictionary's keys. For example,
            // given {"A": 1, "Z": 2} where only A is an exported setting, only A is logged and
            // set, and Z is ignored. A DoNotExport setting cannot be changed this way either.
            foreach(var setting in ExportedSettings().Where(p => settingsDictionary.ContainsKey(p.Name)))
            {
                LoggingHelpers.LogToNLog(LogLevel.Info, logger, "Setting {0} to {1}", new object[] { setting.Name, settingsDictionary[setting.Name] });
                Settings.Default.SetUserSetting(setting.Name, settingsDictionary[setting.Name]);
            }
        }

        private static IEnumerable<SettingsProperty> ExportedSettings()
        {
            // Properties is a non-generic collection, so Cast is needed before LINQ can filter on
            // each property's attributes.
            return Settings.Default.Properties.Cast<SettingsProperty>().Where(p => !p.Attributes.ContainsKey(typeof(DoNotExportSettingAttribute)));
        }

        private async Task<T> ForUser<T>(string sipAddress, string server, Func<UserEndpoint, Task<T>> operation)
        {
            // The registration is checked before any endpoint is created, so a refused call leaves
            // nothing to terminate. The refusal reuses UserEndpointNotCreatedError as its fault
            // and carries AuthKey's registration error message.
            if(!host.AuthKey.IsFeatureValid())
            {
                LoggingHelpers.LogToNLog(LogLevel.Warn, logger, "Refused an operation on {0}: {1}", new object[] { sipAddress, host.AuthKey.RegistrationErrorMessage });
                throw UcBotHostHelper.Fault<UserEndpointNotCreatedError>(sipAddress, host.AuthKey.RegistrationErrorMessage);
            }
            // This await sits outside the try. If establishing fails, EstablishUserEndpointAsync
            // throws its own fault and no termination is attempted.
            var userEndpoint = await UcBotHostHelper.EstablishUserEndpointAsync(host.Platform, sipAddress, server);
            try
            {
                // The operation's result is awaited inside the try, so the endpoint is not
                // terminated while the helper is still using it.
                return await operation(userEndpoint);
            }
            finally
            {
                // The finally terminates the endpoint whether the operation succeeds or throws. If
                // TerminateAsync itself throws, that exception replaces the operation's exception
                // or result.
                await userEndpoint.TerminateAsync();
            }
        }

        private Task ForUser(string sipAddress, string server, Func<UserEndpoint, Task> operation)
        {
            // The operation is wrapped as one that returns object, so both overloads share the
            // same check, establish and terminate path. The null it returns is discarded by the
            // Task that the caller receives.
            return ForUser<object>(sipAddress, server, async userEndpoint =>
            {
                await operation(userEndpoint);
                return null;
            });
        }
    }
}
