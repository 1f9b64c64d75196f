using LyncAsyncExtensionMethods;

using Microsoft.Rtc.Collaboration;
using Microsoft.Rtc.Signaling;

using NLog;

using System;
using System.ServiceModel;
using System.Threading.Tasks;

namespace SEFAUtilServer
{
    /// <summary>
    /// Helpers of the host: SIP addresses, user endpoints and the contract's faults.
    /// </summary>
    internal static class UcBotHostHelper
    {
        private static NLog.Logger logger = LogManager.GetCurrentClassLogger();
        private static readonly TimeSpan notificationTimeout = TimeSpan.FromSeconds(30);

        /// <summary>
        /// Returns the domain of a SIP address: "sip:bot@example.com" gives "example.com".
        /// </summary>
        internal static string GetSipDomainFromSipAddress(string sipAddress)
        {
            return sipAddress?.Substring(sipAddress.IndexOf('@') + 1);
        }

        /// <summary>
        /// Establishes a user endpoint for the address on the platform, through the given server when one
        /// is given; an endpoint that fails to establish faults with UserEndpointNotCreatedError.
        /// </summary>
        internal static async Task<UserEndpoint> EstablishUserEndpointAsync(CollaborationPlatform platform, string sipAddress, string server)
        {
            LoggingHelpers.LogToNLog(LogLevel.Trace, logger, "      Start: {0}:{1}, {2}:{3}", new object[] { nameof(sipAddress), sipAddress, nameof(server), server });
            var userEndpoint = new UserEndpoint(platform, new UserEndpointSettings(sipAddress, server));
            try
            {
                await userEndpoint.EstablishAsync();
            }
            catch(RealTimeException ex)
            {
                LoggingHelpers.LogToNLog(LogLevel.Error, logger, ex, "Could not establish the user endpoint of {0}", new object[] { sipAddress });
                var error = new UserEndpointNotCreatedError { SipAddress = sipAddress, Message = ex.Message, Source = ex.Source, DiagnosticInformation = ex.ToString() };
                throw new FaultException<UserEndpointNotCreatedError>(error, ex.Message);
            }
            LoggingHelpers.LogToNLog(LogLevel.Trace, logger, "      End:");
            return userEndpoint;
        }

        /// <summary>
        /// Builds one of the contract's faults for the user, with its message as the reason.
        /// </summary>
        internal static FaultException<T> Fault<T>(string sipAddress, string message) where T : UCUserEndpointFaultBase, new()
        {
            return new FaultException<T>(new T { SipAddress = sipAddress, Message = message }, message);
        }

        /// <summary>
        /// Waits for the notification that a subscription or a change of the user's data brings.
        /// </summary>
        internal static async Task WaitForNotification(AsyncAutoResetEventWithTimeout notified, string sipAddress)
        {
            if(!await notified.WaitAsync(notificationTimeout))
            {
                throw new TimeoutException("No notification arrived for " + sipAddress);
            }
        }
    }
}
