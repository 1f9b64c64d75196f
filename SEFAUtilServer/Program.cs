using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Hosting;

using NLog;

using System.Configuration;

namespace SEFAUtilServer
{
    internal static class Program
    {
        private static NLog.Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Starts the host and serves the contract at the configured address until the process stops.
        /// </summary>
        private static void Main()
        {
            var host = new UCBotHost();
            host.StartAsync().GetAwaiter().GetResult();
            string serviceAddress = ConfigurationManager.AppSettings["serviceAddress"];
            var app = host.CreateWebApplication(serviceAddress);
            app.Start();
            logger.Info("SEFAUtil Server listens at {0}", serviceAddress);
            app.WaitForShutdown();
        }
    }
}
