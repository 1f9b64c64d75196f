using SEFAUtilServer.SEFAUtilServerPowershell;

using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;

using Xunit;

namespace SEFAUtilServer.Tests
{
    public class CmdletTests
    {
        [Fact]
        public void SetCsUserPresence_Unknown_RefusedBeforeAnyCall()
        {
            using var cmdlet = new SetUserPresence { SipAddress = "sip:alice@example.com", Presence = PresenceType.Unknown };

            var error = Assert.Throws<ArgumentException>(() => cmdlet.Invoke().Cast<object>().ToList());
            Assert.Equal("Presence", error.ParamName);
        }

        [Fact]
        public void SetCsUserContactList_NoContact_RefusedBeforeAnyCall()
        {
            using var cmdlet = new CsAddContactToGroup { SipAddress = "sip:alice@example.com", ContactsSipAddress = new[] { "" }, AddToFavoritesGroup = true };

            Assert.Throws<ArgumentOutOfRangeException>(() => cmdlet.Invoke().Cast<object>().ToList());
        }

        [Fact]
        public void SetCsUserContactList_NoGroupChange_RefusedBeforeAnyCall()
        {
            using var cmdlet = new CsAddContactToGroup { SipAddress = "sip:alice@example.com", ContactsSipAddress = new[] { "sip:bob@example.com" }, GroupsToAddContactsTo = new[] { "" } };

            Assert.Throws<ArgumentException>(() => cmdlet.Invoke().Cast<object>().ToList());
        }

        [Fact]
        public void GetCsUserPresence_AgainstTheStartedServer_ReportsTheRegistrationFault()
        {
            string serverDll = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../001_SEFAUtilServer/bin", new DirectoryInfo(AppContext.BaseDirectory).Parent.Name, "net10.0/SEFAUtilServer.dll"));
            using var server = Process.Start(new ProcessStartInfo("dotnet", $"\"{serverDll}\"") { WorkingDirectory = Path.GetDirectoryName(serverDll), RedirectStandardOutput = true });
            try
            {
                WaitForServer();
                using var cmdlet = new GetUserPresence { SipAddress = "sip:alice@example.com" };

                var fault = Assert.ThrowsAny<FaultException>(() => cmdlet.Invoke().Cast<object>().ToList());
                Assert.Contains("regist", fault.Message);
            }
            finally
            {
                server.Kill();
            }
        }

        private static void WaitForServer()
        {
            var address = new Uri(SefautilServerUserCmdlet.ServiceAddress);
            for(int i = 0; i < 120; i++)
            {
                try
                {
                    using var client = new TcpClient(address.Host, address.Port);
                    return;
                }
                catch(SocketException)
                {
                    Thread.Sleep(500);
                }
            }
        }
    }
}
