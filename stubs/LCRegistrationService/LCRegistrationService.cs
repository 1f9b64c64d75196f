// Stand-in for the maker's licence service, at http://localhost:8734/LCRegistration.svc (or the address
// given as the first argument). No key exists and no trial key is given: every request is refused.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;

using SEFAUtilServer.LCRegistration;

using SoapCore;

using System;
using System.ServiceModel;

namespace LCRegistrationService
{
    /// <summary>
    /// The operations of ILCRegistration that SEFAUtil Server calls.
    /// </summary>
    [ServiceContract(Name = "ILCRegistration")]
    public interface ILCRegistrationService
    {
        [OperationContract]
        KeyReturn GetKey(string AppName, string SipDomain, int AppMajorVersion, LogInfo_AttendantPro UserInfo);

        [OperationContract]
        KeyReturn GetNewTrialKey(string AppName, string SipDomain, int AppMajorVersion, string ContactName, string ContactEmail, string ContactPhone, LogInfo_AttendantPro UserInfo, string ContactType);
    }

    public class RefusingLCRegistrationService : ILCRegistrationService
    {
        public KeyReturn GetKey(string AppName, string SipDomain, int AppMajorVersion, LogInfo_AttendantPro UserInfo)
        {
            Console.WriteLine("Licence stand-in: refused a key for {0} {1} on {2}", AppName, AppMajorVersion, SipDomain);
            return new KeyReturn { KeyExists = false };
        }

        public KeyReturn GetNewTrialKey(string AppName, string SipDomain, int AppMajorVersion, string ContactName, string ContactEmail, string ContactPhone, LogInfo_AttendantPro UserInfo, string ContactType)
        {
            Console.WriteLine("Licence stand-in: refused a trial key for {0} {1} on {2}", AppName, AppMajorVersion, SipDomain);
            return new KeyReturn { KeyExists = false };
        }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            Create(args.Length > 0 ? args[0] : "http://localhost:8734/LCRegistration.svc").Run();
        }

        /// <summary>
        /// Builds the web application that serves the stand-in at the address.
        /// </summary>
        public static WebApplication Create(string serviceAddress)
        {
            var address = new Uri(serviceAddress);
            var builder = WebApplication.CreateBuilder();
            builder.WebHost.UseUrls(address.GetLeftPart(UriPartial.Authority));
            builder.Services.AddSoapCore();
            builder.Services.AddSingleton<RefusingLCRegistrationService>();
            var app = builder.Build();
            ((IApplicationBuilder)app).UseSoapEndpoint<RefusingLCRegistrationService>(address.AbsolutePath, new SoapEncoderOptions(), SoapSerializer.DataContractSerializer);
            return app;
        }
    }
}
