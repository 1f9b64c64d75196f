/*
 * Declares the WCF service contract and data contracts that the licence client calls to request
 * keys and log activity. Each operation comes as a synchronous method and a task-returning method
 * with the same parameters. KeyReturn carries the answer to a key request, and
 * LogInfo_AttendantPro travels with every call but declares no data members here.
 */
namespace SEFAUtilServer.LCRegistration
{
    /// <summary>
    /// The licence service's contract, as LCRegistrationClient calls it.
    /// </summary>
    [System.ServiceModel.ServiceContractAttribute()]
    public interface ILCRegistration
    {
        /// <summary>
        /// Returns a KeyReturn for an application name, SIP domain and major version. GetKeyAsync
        /// below is the task-returning form of the same operation.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        KeyReturn GetKey(string AppName, string SipDomain, int AppMajorVersion, LogInfo_AttendantPro UserInfo);

        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<KeyReturn> GetKeyAsync(string AppName, string SipDomain, int AppMajorVersion, LogInfo_AttendantPro UserInfo);

        /// <summary>
        /// Takes the same arguments as GetKey plus contact name, email, phone and contact type, and
        /// also returns a KeyReturn.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        KeyReturn GetNewTrialKey(string AppName, string SipDomain, int AppMajorVersion, string ContactName, string ContactEmail, string ContactPhone, LogInfo_AttendantPro UserInfo, string ContactType);

        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<KeyReturn> GetNewTrialKeyAsync(string AppName, string SipDomain, int AppMajorVersion, string ContactName, string ContactEmail, string ContactPhone, LogInfo_AttendantPro UserInfo, string ContactType);

        /// <summary>
        /// Takes only the installation information and returns a bool.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        bool LogActivity_AttendantPro(LogInfo_AttendantPro UserInfo);

        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<bool> LogActivity_AttendantProAsync(LogInfo_AttendantPro UserInfo);

        /// <summary>
        /// Takes an application name as well as the installation information.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        bool LogActivity(string AppName, LogInfo_AttendantPro UserInfo);

        [System.ServiceModel.OperationContractAttribute()]
        System.Threading.Tasks.Task<bool> LogActivityAsync(string AppName, LogInfo_AttendantPro UserInfo);
    }

    /// <summary>
    /// The licence service's answer to a key request.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    public class KeyReturn
    {
        /// <summary>
        /// Serialized as a data member and read together with Key.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool KeyExists { get; set; }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Key { get; set; }
    }

    /// <summary>
    /// Information about the installation that accompanies a key request.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute()]
    public class LogInfo_AttendantPro
    {
    }
}
