using LyncAsyncExtensionMethods;

using Microsoft.Rtc.Collaboration;

using NLog;

using SEFAUtilServer.Properties;

using System;
using System.Threading.Tasks;

namespace SEFAUtilServer
{
    /// <summary>
    /// Tells a user by instant message, from the bot's endpoint, that the user's settings were changed.
    /// </summary>
    internal class IMBotHelper
    {
        static NLog.Logger logger = LogManager.GetCurrentClassLogger();
        readonly ApplicationEndpoint botEndpoint;

        public IMBotHelper(ApplicationEndpoint botEndpoint)
        {
            this.botEndpoint = botEndpoint;
        }

        /// <summary>
        /// Sends the user the change when IMBotNotifyUserOfChange is set; to a user in Do not disturb only
        /// when AllowIMBotNotifyUserWhenDND is set too. A notice that cannot be delivered is logged.
        /// </summary>
        public async Task NotifyUserOfChange(UserEndpoint userEndpoint, string change)
        {
            string user = userEndpoint.EndpointUri;
            LoggingHelpers.LogToNLog(LogLevel.Trace, logger, "      Start: {0}:{1}, {2}:{3}", new object[] { nameof(userEndpoint), user, nameof(change), change });
            try
            {
                if(!Settings.Default.IMBotNotifyUserOfChange
                    || (!Settings.Default.AllowIMBotNotifyUserWhenDND && PresenceHelper.ReadPresence(await PresenceHelper.GetOwnCategories(userEndpoint)).Availability == PresenceType.DoNotDisturb))
                {
                    LoggingHelpers.LogToNLog(LogLevel.Trace, logger, "        Not notifying {0}", new object[] { user });
                    return;
                }
                var conversationProperties = new ConversationProperties(user, null, null, new InstantMessagingCall(new Conversation(botEndpoint)));
                await conversationProperties.InstantMessagingCall.EstablishAsync(conversationProperties.DestinationUri, new CallEstablishOptions());
                await conversationProperties.InstantMessagingCall.Flow.SendInstantMessageAsync(change);
                await conversationProperties.InstantMessagingCall.Conversation.TerminateAsync();
            }
            catch(Exception ex)
            {
                LoggingHelpers.LogToNLog(LogLevel.Warn, logger, ex, "Could not notify {0} of a change", new object[] { user });
            }
            LoggingHelpers.LogToNLog(LogLevel.Trace, logger, "      End:");
        }
    }
}
