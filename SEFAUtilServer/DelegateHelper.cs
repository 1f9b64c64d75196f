/*
 * Changes who acts as a delegate for a user endpoint and who sits in that user's Workgroup privacy
 * container. Delegate changes go out as a SIP SERVICE request carrying setDelegates XML through
 * PublishDelegateUpdate, which retries once after a version conflict. Container changes collect
 * URIs in one ContainerUpdateOperation and are published through PublishContainerMembershipUpdate
 * only when at least one URI was queued. The public methods log their start and end at trace
 * level.
 */
using LyncAsyncExtensionMethods;

using Microsoft.Rtc.Collaboration;
using Microsoft.Rtc.Collaboration.Presence;
using Microsoft.Rtc.Signaling;

using NLog;

using System;
using System.Net.Mime;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace SEFAUtilServer
{
    partial class DelegateHelper
    {
        /// <summary>
        /// Used both as the container to update and as the relationship level at which a delegate
        /// is left out of the add.
        /// </summary>
        const int workgroupContainerId = 300;

        NLog.Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Adds one delegate; a failed SIP request propagates to the caller.
        /// </summary>
        public async Task AddDelegate(UserEndpoint userEndpoint, string newDelegate)
        {
            LoggingHelpers.LogToNLog(LogLevel.Trace, logger, "      Start: {0}:{1}, {2}:{3}", new object[] { nameof(userEndpoint), userEndpoint?.EndpointUri, nameof(newDelegate), newDelegate});
            await PublishDelegateUpdate(userEndpoint, newDelegate, "add");
            LoggingHelpers.LogToNLog(LogLevel.Trace, logger, "      End:");
        }
        public async Task RemoveDelegate(UserEndpoint userEndpoint, string oldDelegate)
        {
            LoggingHelpers.LogToNLog(LogLevel.Trace, logger, "      Start: {0}:{1}, {2}:{3}", new object[] { nameof(userEndpoint), userEndpoint?.EndpointUri, nameof(oldDelegate), oldDelegate});
            await PublishDelegateUpdate(userEndpoint, oldDelegate, "remove");
            LoggingHelpers.LogToNLog(LogLevel.Trace, logger, "      End:");
        }


        /// <summary>
        /// Interacting with the Container (Privacy Group) Memberships allows you to seamlessly permit delegates to
        /// see the availability of monitored users.  For a delegate to see the presence of the monitored user, the 
        /// user must add the delegate to one of the container memberships.
        /// </summary>
        /// <param name="userEndpoint">monitored user endpoint </param>
        /// <param name="newDelegates">delegates to be added</param>
        /// <returns></returns>
        public async Task AddDelegateToContainerMembership(UserEndpoint userEndpoint, System.Collections.Generic.IEnumerable<string> newDelegates)
        {
            string user = userEndpoint?.EndpointUri;
            bool changed = false;
            LoggingHelpers.LogToNLog(LogLevel.Trace, logger, "      Start: {0}:{1}, {2}:{3}", new object[] { nameof(userEndpoint), user, nameof(newDelegates), newDelegates != null ? string.Join(",", newDelegates) : "" });
            var containerUpdateOperation = new ContainerUpdateOperation(workgroupContainerId);
            // newDelegates must not be null: the log line above tolerates null but this loop does
            // not.
            foreach(var d in newDelegates)
            {
                // Only delegates whose current relationship level is below the workgroup value are
                // queued; anyone already at that level or higher is skipped.
                if((int)userEndpoint.PresenceServices.GetPresenceRelationshipLevel(new RealTimeAddress(d), SourceNetwork.Local) < workgroupContainerId)
                {
                    LoggingHelpers.LogToNLog(LogLevel.Trace, logger, "        Adding {0} to the Workgroup privacy group for {1}", new object[]{d, user});
                    containerUpdateOperation.AddUri(d);
                    changed = true;
                }
            }
            // An empty list, or one in which every delegate is skipped, publishes nothing.
            if (changed)
            {
                await PublishContainerMembershipUpdate(userEndpoint, containerUpdateOperation);
            }
            LoggingHelpers.LogToNLog(LogLevel.Trace, logger, "      End:");
        }

        /// <summary>
        /// Removes delegates from the Workgroup container (privacy group) membership of the monitored user,
        /// so that they no longer see the availability granted through that membership.
        /// </summary>
        /// <param name="userEndpoint">monitored user endpoint </param>
        /// <param name="oldDelegates">delegates to be removed</param>
        /// <returns></returns>
        public async Task RemoveDelegateFromContainerMembership(UserEndpoint userEndpoint, System.Collections.Generic.IEnumerable<string> oldDelegates)
        {
            bool changed = false;
            string user = userEndpoint?.EndpointUri;
            LoggingHelpers.LogToNLog(LogLevel.Trace, logger, "      Start: {0}:{1}, {2}:{3}", new object[] { nameof(userEndpoint), user, nameof(oldDelegates), oldDelegates != null ? string.Join(",", oldDelegates) : "" });
            var containerUpdateOperation = new ContainerUpdateOperation(workgroupContainerId);
            // Every URI is queued for deletion with no level check; only an empty list skips the
            // publish.
            foreach (var d in oldDelegates)
            {
                LoggingHelpers.LogToNLog(LogLevel.Trace, logger, "        Removing {0} from the Workgroup privacy group for {1}", new object[] { d, user });
                containerUpdateOperation.DeleteUri(d);
                changed = true;
            }
            if(changed)
            {
                await PublishContainerMembershipUpdate(userEndpoint, containerUpdateOperation);
            }
            LoggingHelpers.LogToNLog(LogLevel.Trace, logger, "      End:");
        }

        /// <summary>
        /// Sends one add or remove, starting at version 1. After a 409 conflict on the first try it
        /// reads curVersion from the response and retries once with it: a body holding
        /// curVersion="7" on its operation element makes the second request use version 7. Other
        /// failure codes and exceptions other than FailureResponseException propagate at once.
        /// </summary>
        async Task PublishDelegateUpdate(UserEndpoint userEndpoint, string delegateUri, string action)
        {
            LoggingHelpers.LogToNLog(LogLevel.Trace, logger, "      Start: {0}:{1}, {2}:{3}, {4}:{5}", new object[] { nameof(userEndpoint), userEndpoint?.EndpointUri, nameof(delegateUri), delegateUri, nameof(action), action});
            int version = 1;
            for(int i = 0; i < 2; i++)
            {
                try
                {
                    // The delegate URI is XML-escaped so quotes or ampersands cannot break the
                    // attribute; action is inserted as given, and the callers here pass only add
                    // or remove.
                    string req = String.Format("<setDelegates xmlns=\"http://schemas.microsoft.com/2007/09/sip/delegate-management\" version=\"{0}\"> <delegate uri=\"{1}\" action=\"{2}\"/> </setDelegates>",
                        version, System.Security.SecurityElement.Escape(delegateUri), action);
                    var setDelegate = new SipServiceRequest(userEndpoint.InnerEndpoint, new ContentType("application/msrtc-setdelegate+xml"), Encoding.UTF8.GetBytes(req));

                    LoggingHelpers.LogToNLog(LogLevel.Trace, logger, "        Executing setDelegates Sip Request: try:{0} request:{1}", new object[] { i, req });
                    await setDelegate.ServiceAsync();
                    // Success ends the loop so the request is not sent a second time.
                    break;
                }
                catch(FailureResponseException frex)
                {
                    // A conflict on the last try is an error too: the delegate set was not changed.
                    if(frex.ResponseData.ResponseCode != 409 || i == 1)
                    {
                        LoggingHelpers.LogToNLog(LogLevel.Error, logger, frex, "Error executing setDelegates Sip Request");
                        throw;
                    }

                    // The pattern skips one character after the equals sign, normally the opening
                    // quote, and captures the digits that follow.
                    var regEx = new Regex("<operation[^>]*curVersion=[^>](?<1>[0-9]+)[^<]+>", RegexOptions.IgnoreCase);
                    var matches = regEx.Matches(frex.ResponseData.GetMessageBodyString());
                    // Exactly one match is required; if the digits fail to parse, TryParse leaves
                    // version at 0.
                    if(matches.Count == 1)
                    {
                        int.TryParse(matches[0].Groups[1].Captures[0].Value, out version);
                        LoggingHelpers.LogToNLog(LogLevel.Trace, logger, "        Retrieved next version from setDelegates Sip Request: version:{0}", new object[] { version });
                        continue;
                    }
                    else
                    {
                        // With no usable version in the body, the retry goes out again with
                        // version 1.
                        version = 1;
                    }
                }
            }
        }
    }
}
