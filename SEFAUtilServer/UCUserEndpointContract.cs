/*
 * Defines the WCF service: per-user operations that read or change notes, presence, forwarding,
 * delegates, team members and contact lists, plus server-wide registration and settings
 * operations. Each per-user operation takes a SIP address and an optional server that defaults to
 * null, returns a Task, and declares UserEndpointNotCreatedError. Per-user Set operations add
 * NothingChangedWarning, except SetUserContactList. Those taking delegate or team lists also add
 * MissingDelegatesTeamMembersError. Data travels as this namespace's DataContract types, and all
 * fault details derive from UCUserEndpointFaultBase.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.ServiceModel;

namespace SEFAUtilServer
{
    /// <summary>
    /// The contract namespace and the operation and parameter names form the XML messages clients
    /// exchange, so renaming any of them breaks existing clients.
    /// </summary>
    [ServiceContract(Namespace="http://SefautilServer.example")]
    public interface UCUserEndpointContract
    {
        [OperationContract]
        [FaultContract(typeof(UserEndpointNotCreatedError))]
        Task<UCNote> GetNote(string sipAddress, string server = null);

        /// <summary>
        /// SipAddress and Note are capitalized, unlike sipAddress elsewhere; as message element
        /// names they must stay as spelled.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(NothingChangedWarning))]
        [FaultContract(typeof(UserEndpointNotCreatedError))]
        Task SetNote(string SipAddress, string Note, string server = null);


        [OperationContract]
        [FaultContract(typeof(UserEndpointNotCreatedError))]
        Task<UCPresence> GetPresence(string sipAddress, string server = null);

        [OperationContract]
        [FaultContract(typeof(NothingChangedWarning))]
        [FaultContract(typeof(UserEndpointNotCreatedError))]
        Task SetPresence(string SipAddress, PresenceType presence, string server = null);

        /// <summary>
        /// Returns the UCRouting shape with TimeSpan waits, whereas GetUserForwardingV2 returns
        /// UCForwarding with nullable integer waits and DelegateInfo entries.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(UserEndpointNotCreatedError))]
        Task<UCRouting> GetCsUserForwarding(string SipAddress, string server = null);

        [OperationContract]
        [FaultContract(typeof(UserEndpointNotCreatedError))]
        Task<UCForwarding> GetUserForwardingV2(string SipAddress, string server = null);

        /// <summary>
        /// UnansweredCallsAction's zero value is DoNotChange, so a client leaving that argument at
        /// its default sends DoNotChange.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(NothingChangedWarning))]
        [FaultContract(typeof(UserEndpointNotCreatedError))]
        Task SetUserForwarding_DisableForward(string sipAddress, 
                                                    int? unansweredCallWaitTime,
                                                    UnansweredCallsAction unansweredCallsAction,
                                                    string unansweredCallsToOther,
                                                    string server = null);

        /// <summary>
        /// Unlike the disable and sim-ring variants, it takes no unanswered-call or delay
        /// arguments.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(NothingChangedWarning))]
        [FaultContract(typeof(UserEndpointNotCreatedError))]
        [FaultContract(typeof(MissingDelegatesTeamMembersError))]
        Task SetUserForwarding_EnableForward(string sipAddress,
                                                    FwdDestinationType fwdDestType,
                                                    string otherDestination,
                                                    string[] setDelegates,
                                                    string server = null);

        /// <summary>
        /// Takes every forwarding input: a sim-ring target kind, an other destination,
        /// unanswered-call settings, a nullable delegate/team delay, and both delegate and team
        /// arrays.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(NothingChangedWarning))]
        [FaultContract(typeof(UserEndpointNotCreatedError))]
        [FaultContract(typeof(MissingDelegatesTeamMembersError))]
        Task SetUserForwarding_EnableSimRing(string sipAddress,
                                                    SimRingDestinationType simRingDestType,
                                                    string otherDestination,
                                                    int? unansweredCallWaitTime,
                                                    UnansweredCallsAction unansweredCallsAction,
                                                    string unansweredCallsToOther,
                                                    int? delegateTeamDelayRingTime,
                                                    string[] setDelegates,
                                                    string[] setTeamMembers,
                                                    string server = null);


        [OperationContract]
        [FaultContract(typeof(UserEndpointNotCreatedError))]
        Task<UCUserDelegates> GetUserDelegates(string sipAddress, string server = null);
           
        /// <summary>
        /// Shares its parameter shape with SetUserTeamMembers: add and remove arrays, a clear flag
        /// and a nullable delay.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(NothingChangedWarning))]
        [FaultContract(typeof(UserEndpointNotCreatedError))]
        [FaultContract(typeof(MissingDelegatesTeamMembersError))]
        Task SetUserDelegates(string sipAddress,
                                        string[] addMembers,
                                        string[] removeMembers,
                                        bool clearMembers,
                                        int? delayRingTime,
                                        string server = null);


        [OperationContract]
        [FaultContract(typeof(UserEndpointNotCreatedError))]
        Task<UCUserTeamMembers> GetUserTeamMembers(string sipAddress, string server = null);

        [OperationContract]
        [FaultContract(typeof(NothingChangedWarning))]
        [FaultContract(typeof(UserEndpointNotCreatedError))]
        [FaultContract(typeof(MissingDelegatesTeamMembersError))]
        Task SetUserTeamMembers(string sipAddress,
                                        string[] addMembers,
                                        string[] removeMembers,
                                        bool clearMembers,
                                        int? delayRingTime,
                                        string server = null);

        /// <summary>
        /// The five flags default to false, so callers pass only those they need; this operation
        /// declares no NothingChangedWarning.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(UserEndpointNotCreatedError))]
        Task SetUserContactList(
            string sipAddress, 
            string[] contactsToAddRemove,
            string[] addToGroups, 
            string[] removeFromGroups,
            bool addToFavorites = false,
            bool addToOtherContacts = false,
            bool removeFromFavorites = false, 
            bool removeFromOtherContacts = false,
            bool removeFromAllGroups = false,
            string server = null); 

        /// <summary>
        /// Registration and settings operations are synchronous, take no SIP address and declare no
        /// fault contracts; each registration call answers with a RegistrationKeyInfo.
        /// </summary>
        [OperationContract]
        RegistrationKeyInfo RegisterSefautilServer(string name, string emailAddress, string phoneNumber,
            ImplementationType implementationType);

        [OperationContract]
        RegistrationKeyInfo RegisterSefautilServerManual(string registrationKey);

        [OperationContract]
        RegistrationKeyInfo GetSefautilServerRegistration();

        /// <summary>
        /// Settings travel as an object-valued dictionary, so each value's runtime type must be one
        /// the serializer knows.
        /// </summary>
        [OperationContract]
        IDictionary<string, object> GetSefautilServerSettings();

        [OperationContract]
        void SetSefautilServerSettings(IDictionary<string, object> settingsDictionary);

    }
}
