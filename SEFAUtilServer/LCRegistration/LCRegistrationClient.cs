namespace SEFAUtilServer.LCRegistration {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class LCRegistrationClient : System.ServiceModel.ClientBase<ILCRegistration>, ILCRegistration {
        
        public LCRegistrationClient() {
        }
        
        public LCRegistrationClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public SEFAUtilServer.LCRegistration.KeyReturn GetKey(string AppName, string SipDomain, int AppMajorVersion, SEFAUtilServer.LCRegistration.LogInfo_AttendantPro UserInfo) {
            return base.Channel.GetKey(AppName, SipDomain, AppMajorVersion, UserInfo);
        }
        
        public System.Threading.Tasks.Task<SEFAUtilServer.LCRegistration.KeyReturn> GetKeyAsync(string AppName, string SipDomain, int AppMajorVersion, SEFAUtilServer.LCRegistration.LogInfo_AttendantPro UserInfo) {
            return base.Channel.GetKeyAsync(AppName, SipDomain, AppMajorVersion, UserInfo);
        }
        
        public SEFAUtilServer.LCRegistration.KeyReturn GetNewTrialKey(string AppName, string SipDomain, int AppMajorVersion, string ContactName, string ContactEmail, string ContactPhone, SEFAUtilServer.LCRegistration.LogInfo_AttendantPro UserInfo, string ContactType) {
            return base.Channel.GetNewTrialKey(AppName, SipDomain, AppMajorVersion, ContactName, ContactEmail, ContactPhone, UserInfo, ContactType);
        }
        
        public System.Threading.Tasks.Task<SEFAUtilServer.LCRegistration.KeyReturn> GetNewTrialKeyAsync(string AppName, string SipDomain, int AppMajorVersion, string ContactName, string ContactEmail, string ContactPhone, SEFAUtilServer.LCRegistration.LogInfo_AttendantPro UserInfo, string ContactType) {
            return base.Channel.GetNewTrialKeyAsync(AppName, SipDomain, AppMajorVersion, ContactName, ContactEmail, ContactPhone, UserInfo, ContactType);
        }
        
        public bool LogActivity_AttendantPro(SEFAUtilServer.LCRegistration.LogInfo_AttendantPro UserInfo) {
            return base.Channel.LogActivity_AttendantPro(UserInfo);
        }
        
        public System.Threading.Tasks.Task<bool> LogActivity_AttendantProAsync(SEFAUtilServer.LCRegistration.LogInfo_AttendantPro UserInfo) {
            return base.Channel.LogActivity_AttendantProAsync(UserInfo);
        }
        
        public bool LogActivity(string AppName, SEFAUtilServer.LCRegistration.LogInfo_AttendantPro UserInfo) {
            return base.Channel.LogActivity(AppName, UserInfo);
        }
        
        public System.Threading.Tasks.Task<bool> LogActivityAsync(string AppName, SEFAUtilServer.LCRegistration.LogInfo_AttendantPro UserInfo) {
            return base.Channel.LogActivityAsync(AppName, UserInfo);
        }
    }
}
