using LyncAsyncExtensionMethods;

using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Rtc.Collaboration;

using NLog;

using SEFAUtilServer.LCRegistration;
using SEFAUtilServer.Properties;

using SoapCore;

using System;
using System.Configuration;
using System.ServiceModel;
using System.Threading.Tasks;

namespace SEFAUtilServer
{
    /// <summary>
    /// The server's host: it starts the UCMA platform and the bot's application endpoint, checks the
    /// product registration, and serves UCUserEndpointContract over SOAP.
    /// </summary>
    internal class UCBotHost
    {
        private static NLog.Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The licence service that AuthKey asks for keys.
        /// </summary>
        internal static LCRegistrationClient reg = new LCRegistrationClient(new BasicHttpBinding(), new EndpointAddress(ConfigurationManager.AppSettings["lcRegistrationAddress"]));

        internal CollaborationPlatform Platform { get; private set; }

        /// <summary>
        /// The bot's own endpoint, which sends users instant messages.
        /// </summary>
        internal ApplicationEndpoint BotEndpoint { get; private set; }

        internal AuthKey AuthKey { get; private set; }

        /// <summary>
        /// Carries the settings of an earlier version over once, starts the platform and the bot's
        /// endpoint, and validates the product registration, asking the licence service for a key when
        /// the server is not registered.
        /// </summary>
        internal async Task StartAsync()
        {
            string botSipAddress = ConfigurationManager.AppSettings["botSipAddress"];
            LoggingHelpers.LogToNLog(LogLevel.Trace, logger, "      Start: {0}:{1}", new object[] { nameof(botSipAddress), botSipAddress });
            if(Settings.Default.UpgradeSettings)
            {
                Settings.Default.Upgrade();
                Settings.Default.UpgradeSettings = false;
            }

            Platform = new CollaborationPlatform(new ServerPlatformSettings(nameof(SEFAUtilServer), "localhost", 5061, null));
            await Platform.StartupAsync();
            BotEndpoint = new ApplicationEndpoint(Platform, new ApplicationEndpointSettings(botSipAddress));
            await BotEndpoint.EstablishAsync();

            AuthKey = new AuthKey(AuthKey.AppsFeaturesEnum.SefautilServer, botSipAddress);
            if(!AuthKey.Registered)
            {
                AuthKey.GetAuthKeyBackground();
            }
            LoggingHelpers.LogToNLog(LogLevel.Trace, logger, "      End:");
        }

        /// <summary>
        /// Builds the web application that serves the contract at the address.
        /// </summary>
        internal WebApplication CreateWebApplication(string serviceAddress)
        {
            var address = new Uri(serviceAddress);
            var builder = WebApplication.CreateBuilder();
            builder.WebHost.UseUrls(address.GetLeftPart(UriPartial.Authority));
            builder.Services.AddSoapCore();
            builder.Services.AddSoapMessageInspector(new NilParameterInspector());
            builder.Services.AddSingleton(this);
            builder.Services.AddSingleton<UCUserEndpointService>();
            var app = builder.Build();
            ((IApplicationBuilder)app).UseSoapEndpoint<UCUserEndpointService>(address.AbsolutePath, new SoapEncoderOptions(), SoapSerializer.DataContractSerializer);
            return app;
        }
    }
}
