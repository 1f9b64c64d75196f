#pragma warning disable 1591

namespace SEFAUtilServer
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using System.ServiceModel;

    /// <summary>
    /// Service contract for the local endpoint. The namespace and operation signatures must match
    /// the service exactly, or calls fail.
    /// </summary>
    [ServiceContractAttribute(Namespace = "http://SefautilServer.example")]
    public interface UCUserEndpointContract
    {
        /// <summary>
        /// Get User String Note (personal/ooo note)
        /// </summary>
        /// <param name="sipAddress">User SIP Address</param>
        /// <returns>UCNote=User Note object</returns>
        [OperationContractAttribute()]
        Task<UCNote> GetNote(string sipAddress, string server = null);

        /// <summary>
        /// Set the User Personal/ooo Note
        /// </summary>
        /// <param name="SipAddress">User SIP Address</param>
        /// <param name="Note">Note to set</param>
        [OperationContractAttribute()]
        Task SetNote(string SipAddress, string Note, string server = null);

        /// <summary>
        /// Calls CsUWA to get presence
        /// </summary>
        /// <param name="sipAddress">User SIP Address</param>
        [OperationContractAttribute()]
        Task<UCPresence> GetPresence(string sipAddress, string server = null);

        /// <summary>
        /// Calls CsUWA to set presence
        /// </summary>
        /// <param name="SipAddress">User SIP Address</param>
        /// <param name="presence">Presence Value to set</param>
        [OperationContractAttribute()]
        Task SetPresence(string SipAddress, PresenceType presence, string server = null);

        /// <summary>
        ///Gets a collection of URLs that refer to Call Forwarding Resources
        /// </summary>
        [OperationContractAttribute()]
        Task<UCRouting> GetCsUserForwarding(string SipAddress, string server = null);

        /// <summary>
        /// A null unansweredCallWaitTime means no wait time is given. DoNotChange leaves the
        /// unanswered call handling unchanged.
        /// </summary>
        [OperationContractAttribute()]
        Task SetUserForwarding_DisableForward(string sipAddress, int? unansweredCallWaitTime, UnansweredCallsAction unansweredCallsAction, string unansweredCallsToOther, string server = null);

        /// <summary>
        /// otherDestination is passed alongside fwdDestType, and setDelegates is passed with it as
        /// well.
        /// </summary>
        [OperationContractAttribute()]
        Task SetUserForwarding_EnableForward(string sipAddress, FwdDestinationType fwdDestType, string otherDestination, string[] setDelegates, string server = null);

        /// <summary>
        /// Nullable wait and delay values can be omitted. The unanswered call arguments follow the
        /// same rules as in DisableForward.
        /// </summary>
        [OperationContractAttribute()]
        Task SetUserForwarding_EnableSimRing(string sipAddress, SimRingDestinationType simRingDestType, string otherDestination, int? unansweredCallWaitTime, UnansweredCallsAction unansweredCallsAction, string unansweredCallsToOther, int? delegateTeamDelayRingTime, string[] setDelegates, string[] setTeamMembers, string server = null);

        /// <summary>
        /// A single call carries additions, removals and a clear flag, and delayRingTime may be
        /// null.
        /// </summary>
        [OperationContractAttribute()]
        Task SetUserDelegates(string sipAddress, string[] addMembers, string[] removeMembers, bool clearMembers, int? delayRingTime, string server = null);

        /// <summary>
        /// Same shape as SetUserDelegates, but it applies to team members.
        /// </summary>
        [OperationContractAttribute()]
        Task SetUserTeamMembers(string sipAddress, string[] addMembers, string[] removeMembers, bool clearMembers, int? delayRingTime, string server = null);

        /// <param name="removeFromAllGroups">Remove contacts from all categories/groups and remove the contacts</param>
        [OperationContractAttribute()]
        Task SetUserContactList(string sipAddress, string[] contactsToAddRemove, string[] addToGroups, string[] removeFromGroups, bool addToFavorites = false, bool addToOtherContacts = false, bool removeFromFavorites = false, bool removeFromOtherContacts = false, bool removeFromAllGroups = false, string server = null);

        /// <summary>
        /// Automatically register this AdminSipAddress with SyvoVo Cloud Server API, and get authorization key
        /// </summary>
        /// <param name="name">Name of Partner or Organization</param>
        /// <param name="emailAddress">Email Address to AdminSipAddress</param>
        /// <param name="phoneNumber">PhoneNumber to contact Admin</param>
        /// <param name="implementationType">Type of implementation</param>
        /// <returns>RegistrationKeyInfo</returns>
        [OperationContractAttribute()]
        RegistrationKeyInfo RegisterSefautilServer(string name, string emailAddress, string phoneNumber, ImplementationType implementationType);

        /// <summary>
        /// Manually set the registration key in database
        /// </summary>
        /// <param name="registrationKey">Auto or Manually supplied registration key</param>
        /// <returns>RegistrationKeyInfo object</returns>
        [OperationContractAttribute()]
        RegistrationKeyInfo RegisterSefautilServerManual(string registrationKey);

        /// <summary>
        ///  Queries database for the current registration key info
        /// </summary>
        /// <returns>RegistrationKeyInfo</returns>
        [OperationContractAttribute()]
        RegistrationKeyInfo GetSefautilServerRegistration();

        /// <summary>
        /// The settings travel as an untyped dictionary, so the value types must be serializable by
        /// the service.
        /// </summary>
        [OperationContractAttribute()]
        IDictionary<string, object> GetSefautilServerSettings();

        /// <summary>
        /// Sends the entire settings dictionary in one call.
        /// </summary>
        [OperationContractAttribute()]
        void SetSefautilServerSettings(IDictionary<string, object> settingsDictionary);
    }
}

#pragma warning restore 1591
