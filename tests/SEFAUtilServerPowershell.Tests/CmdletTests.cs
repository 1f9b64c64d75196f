/*
 * Exercises the PowerShell cmdlets in two ways. Some tests check argument rules that throw as the
 * cmdlet is enumerated, with no server running. Others start the built server process, wait for
 * its service port to accept TCP connections, and expect a fault whose message mentions
 * registration. The server is killed in finally blocks so it does not outlive a test.
 */
using SEFAUtilServer.SEFAUtilServerPowershell;

using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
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

            // Cmdlet.Invoke runs lazily, so the result must be enumerated (ToList) for the cmdlet
            // to execute and throw.
            var error = Assert.Throws<ArgumentException>(() => cmdlet.Invoke().Cast<object>().ToList());
            Assert.Equal("Presence", error.ParamName);
        }

        [Fact]
        public void SetCsUserContactList_NoContact_RefusedBeforeAnyCall()
        {
            // A single empty contact address is expected to fail with an out-of-range error.
            using var cmdlet = new CsAddContactToGroup { SipAddress = "sip:alice@example.com", ContactsSipAddress = new[] { "" }, AddToFavoritesGroup = true };

            Assert.Throws<ArgumentOutOfRangeException>(() => cmdlet.Invoke().Cast<object>().ToList());
        }

        [Fact]
        public void SetCsUserContactList_NoGroupChange_RefusedBeforeAnyCall()
        {
            // Here the only group name is empty and favorites is not set, so no group change is
            // requested.
            using var cmdlet = new CsAddContactToGroup { SipAddress = "sip:alice@example.com", ContactsSipAddress = new[] { "sip:bob@example.com" }, GroupsToAddContactsTo = new[] { "" } };

            Assert.Throws<ArgumentException>(() => cmdlet.Invoke().Cast<object>().ToList());
        }

        [Fact]
        public void GetCsUserPresence_AgainstTheStartedServer_ReportsTheRegistrationFault()
        {
            using var server = StartServer();
            try
            {
                using var cmdlet = new GetUserPresence { SipAddress = "sip:alice@example.com" };

                var fault = Assert.ThrowsAny<FaultException>(() => cmdlet.Invoke().Cast<object>().ToList());
                // Checks for a fragment of the message rather than the full text.
                Assert.Contains("regist", fault.Message);
            }
            finally
            {
                server.Kill();
            }
        }

        [Fact]
        public void SetCsUserContactList_ContactsPipedByPropertyName_ReachTheStartedServer()
        {
            using var server = StartServer();
            try
            {
                // Registers the cmdlet under a name in a fresh session, so a PSObject can be piped
                // and its note properties bound to parameters by property name.
                var session = InitialSessionState.Create();
                session.Commands.Add(new SessionStateCmdletEntry("Set-CsUserContactList", typeof(CsAddContactToGroup), null));
                using var powershell = PowerShell.Create(session);
                var record = new PSObject();
                record.Properties.Add(new PSNoteProperty("SipAddress", "sip:alice@example.com"));
                record.Properties.Add(new PSNoteProperty("ContactsSipAddress", new[] { "sip:bob@example.com" }));
                record.Properties.Add(new PSNoteProperty("AddToFavoritesGroup", true));

                // In a pipeline, the cmdlet's fault arrives wrapped as the inner exception.
                var error = Assert.ThrowsAny<CmdletInvocationException>(() => powershell.AddCommand("Set-CsUserContactList").Invoke(new[] { record }));
                Assert.IsAssignableFrom<FaultException>(error.InnerException);
                Assert.Contains("regist", error.InnerException.Message);
            }
            finally
            {
                server.Kill();
            }
        }

        private static Process StartServer()
        {
            // Climbs five levels from the test output folder and reuses its configuration folder
            // name. For example, a base directory ending
            // tests/SEFAUtilServerPowershell.Tests/bin/Debug/net10.0 resolves to
            // SEFAUtilServer/bin/Debug/net10.0/SEFAUtilServer.dll under the same root.
            string serverDll = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../SEFAUtilServer/bin", new DirectoryInfo(AppContext.BaseDirectory).Parent.Name, "net10.0/SEFAUtilServer.dll"));
            // The path is quoted so that spaces survive. The working directory is set to the dll's
            // folder.
            var server = Process.Start(new ProcessStartInfo("dotnet", $"\"{serverDll}\"") { WorkingDirectory = Path.GetDirectoryName(serverDll), RedirectStandardOutput = true });
            WaitForServer();
            return server;
        }

        private static void WaitForServer()
        {
            var address = new Uri(SefautilServerUserCmdlet.ServiceAddress);
            // Makes up to 120 tries at 500 ms apart, about a minute in all. If the port never
            // opens, the loop returns silently and the test goes on anyway.
            for(int i = 0; i < 120; i++)
            {
                try
                {
                    // A completed connect shows the port is listening, and the client is closed
                    // straight away.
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
