/*
 * Checks SecurityControlEngine.CheckPermissions against the permissions file shipped with these
 * tests, through the shared Current instance. It also builds a private instance, loads an empty
 * file through reflection, and checks that an added test admin is then granted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

using Xunit;

namespace SEFAUtilServer.Tests
{
    /// <summary>
    /// Rules of CheckPermissions against the SSAdminPermissions.txt shipped with these tests.
    /// </summary>
    public class SecurityControlEngineTests
    {
        /// <summary>
        /// The first case expects a differently cased admin address to match. The last three cases
        /// expect an unknown admin, empty addresses or a null user to be refused.
        /// </summary>
        [Theory]
        [InlineData("sip:Alice@example.com", "sip:alice@example.com", SSOperations.SetPresence, true)]
        [InlineData("sip:helpdesk@example.com", "sip:carol@example.com", SSOperations.SetUserContactList, true)]
        [InlineData("sip:assistant@example.com", "sip:alice@example.com", SSOperations.SetNote, true)]
        [InlineData("sip:assistant@example.com", "sip:alice@example.com", SSOperations.SetPresence, false)]
        [InlineData("sip:assistant@example.com", "sip:bob@example.com", SSOperations.SetUserDelegates, true)]
        [InlineData("sip:assistant@example.com", "sip:carol@example.com", SSOperations.SetNote, false)]
        [InlineData("sip:nobody@example.com", "sip:alice@example.com", SSOperations.SetNote, false)]
        [InlineData("", "", SSOperations.SetNote, false)]
        [InlineData("sip:helpdesk@example.com", null, SSOperations.SetNote, false)]
        public void CheckPermissions(string admin, string user, SSOperations operation, bool allowed)
        {
            Assert.Equal(allowed, SecurityControlEngine.Current.CheckPermissions(admin, user, operation));
        }

        [Fact]
        public void AddTestAdmins_AfterAnEmptyPermissionsFile_GrantsTheAddedAdmin()
        {
            string emptyFile = Path.GetTempFileName();
            // Uses the non-public constructor to get an engine separate from Current, so the
            // shared instance the theory uses is left untouched.
            var engine = (SecurityControlEngine)Activator.CreateInstance(typeof(SecurityControlEngine), true);
            // Points the private filename field at the zero-byte temp file before loading.
            typeof(SecurityControlEngine).GetField("filename", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(engine, emptyFile);
            // Runs the private loader directly, so the engine starts with no permissions from the
            // file.
            typeof(SecurityControlEngine).GetMethod("LoadPermissionsFromTextFile", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(engine, null);
            // The load has already run, so the file is only needed until here.
            File.Delete(emptyFile);

            // Only Admin is set on the added entry.
            engine.AddTestAdmins(new List<SSAdminPermissions> { new SSAdminPermissions { Admin = "sip:tester@example.com" } });

            // Expects SetNote on an arbitrary user to be allowed for the added admin.
            Assert.True(engine.CheckPermissions("sip:tester@example.com", "sip:alice@example.com", SSOperations.SetNote));
        }
    }
}
