using LyncAsyncExtensionMethods;

using Microsoft.Rtc.Collaboration;
using Microsoft.Rtc.Collaboration.Presence;

using NLog;

using System.Threading.Tasks;

namespace SEFAUtilServer
{
    partial class DelegateHelper
    {
        /// <summary>
        /// Publishes a change of the monitored user's container (privacy group) membership.
        /// </summary>
        /// <param name="userEndpoint">monitored user endpoint</param>
        /// <param name="containerUpdateOperation">the members to add to or remove from one container</param>
        async Task PublishContainerMembershipUpdate(UserEndpoint userEndpoint, ContainerUpdateOperation containerUpdateOperation)
        {
            LoggingHelpers.LogToNLog(LogLevel.Trace, logger, "      Start: {0}:{1}, {2}:{3}", new object[] { nameof(userEndpoint), userEndpoint?.EndpointUri, nameof(containerUpdateOperation), containerUpdateOperation.ContainerId });
            await userEndpoint.PresenceServices.UpdateContainerMembershipAsync(new[] { containerUpdateOperation });
            LoggingHelpers.LogToNLog(LogLevel.Trace, logger, "      End:");
        }
    }
}
