/*
 * Holds the registration key for one application feature and SIP domain, stored encrypted as a
 * per-feature user setting. The constructor runs ValidateKey, which decrypts and decodes the
 * stored key and checks its domain, expiry, major version and application name, then sets
 * Registered, CommunityRegistered, APKey and the error message together. The key-fetching methods
 * ask the registration service on UCBotHost.reg for an existing key, or for a trial key once
 * contact details were given, and write any returned key back to the setting without calling
 * ValidateKey. GetRegKeyInfo reports the stored key together with the last validation's flags.
 */
using MilevexComputerClasses;

using Microsoft.Rtc.Signaling;

using Newtonsoft.Json;

using NLog;

using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Reflection;
using System.ServiceModel;

using LCReg = SEFAUtilServer.LCRegistration;

using Microsoft.Rtc.Collaboration;

using Microsoft.Rtc.Collaboration.Presence;

namespace SEFAUtilServer
{
    internal class AuthKey
    {
        /// <summary>
        /// Shared secret handed to Crypto.DecryptStringAES; the stored key only decrypts if it was
        /// encrypted with the same value.
        /// </summary>
        private const string sk = "SHARED_SECRET_PLACEHOLDER";
        private static NLog.Logger logger = LogManager.GetCurrentClassLogger();

        #region Nested type: AppsFeaturesEnum

        /// <summary>
        /// Each value's name is sent as the application name in key requests and must equal the
        /// decoded key's AppName.
        /// </summary>
        public enum AppsFeaturesEnum
        {
            SefautilServer
        }

        #endregion

        /// <summary>
        /// Whether the key request has to be sent by e-mail because the service could not be reached.
        /// </summary>
        public bool SendKeyRequestAsEmail { get; set; }
        public AppsFeaturesEnum AppsFeatures { get; private set; }
        public string SipDomain { get; private set; }
        public string SipAddress { get; private set; }
        public AttendantProKey APKey { get; private set; }
        /// <summary>
        /// These three read from APKey and are null when no key was decoded or validation threw.
        /// </summary>
        public DateTime? Key_ExpirationDate => APKey?.ExpireDate;
        public bool? Key_IsTrial => APKey?.IsTrial;
        public int? Key_AppMajorVersion => APKey?.AppMajorVersion; 
        public bool Registered { get; private set; }
        public bool CommunityRegistered { get; private set; }
        public bool ExpiredTrial { get; private set; }
        /// <summary>
        /// Contact details are static, so one registration call sets them for every AuthKey
        /// instance in the process.
        /// </summary>
        public static string Purchaser_ContactEmail { get; set; }
        public static string Purchaser_ContactName { get; set; }
        public static string Purchaser_ContactPhone { get; set; }
        public static string Purchaser_ContactType { get; set; }
        /// <summary>
        /// Stays true once set and lets GetAuthorizationKey request a trial key when no existing
        /// key is found.
        /// </summary>
        internal static bool gotcontactdetails = false;

        /// <summary>
        /// Whether a key is being obtained.
        /// </summary>
        public bool GettingKey { get; private set; }


        public string RegistrationErrorMessage { get; private set; }


        public AuthKey(AppsFeaturesEnum appfeat, string sipaddress) : this(appfeat, sipaddress, UcBotHostHelper.GetSipDomainFromSipAddress(sipaddress))
        {
        }

        public AuthKey(AppsFeaturesEnum appfeat, string sipaddress, string sipdomain)
        {
            AppsFeatures = appfeat;
            SipAddress = sipaddress;
            SipDomain = sipdomain;

            // The fields must be assigned first because ValidateKey reads AppsFeatures and
            // SipDomain; after construction the flags already describe the stored key.
            ValidateKey();
        }

        /// <summary>
        /// Reads and writes the user setting named by GetAuthKeyPropertyName; assigning it does not
        /// revalidate, so the flags keep their old values until ValidateKey runs again.
        /// </summary>
        public string AuthorizationKey
        {
            get
            {
                return (string)Properties.Settings.Default.GetUserSetting(GetAuthKeyPropertyName());
            }
            set
            {
                Properties.Settings.Default.SetUserSetting(GetAuthKeyPropertyName(), value);
            }
        }

        private string GetAuthKeyPropertyName()
        {
            dynamic authKeyPropertyName = string.Empty;
            switch(AppsFeatures)
            {
                case AppsFeaturesEnum.SefautilServer :
                    authKeyPropertyName = "AuthKey_SefautilServer";
                    break;
            }

            return authKeyPropertyName;
        }

        /// <summary>
        /// For SefautilServer the answer is Registered; any other value counts as valid.
        /// </summary>
        internal bool IsFeatureValid()
        {
            dynamic retVal = true;

            switch(AppsFeatures)
            {
                case AppsFeaturesEnum.SefautilServer :
                    retVal = Registered;
                    break;
            }

            return retVal;
        }

        /// <summary>
        /// Returns true for every feature value without reading CommunityRegistered.
        /// </summary>
        internal bool IsCommunityValid()
        {
            dynamic retVal = true;

            switch(AppsFeatures)
            {
                case AppsFeaturesEnum.SefautilServer :
                    retVal = true;
                    break;
            }

            return retVal;
        }


        /// <summary>
        /// All four checks run and each can clear the flags; the message from the last failing
        /// check that sets one wins, so an expired trial key with a wrong domain reports the trial
        /// message. Expiry alone leaves isCommunity true, so an expired key that otherwise matches
        /// is CommunityRegistered but not Registered.
        /// </summary>
        internal void ValidateKey()
        {
            bool isCommunity = true;
            bool valid = true;
            string err = "Invalid registration key. Please contact Milevex Technologies support.";

            try
            {
                MilevexComputerClasses.AttendantProKey key = null;
                var testname = SipDomain;

                // Without a domain or a stored key nothing is decrypted and the product is
                // reported unregistered.
                if(!string.IsNullOrEmpty(testname) && !string.IsNullOrEmpty(AuthorizationKey))
                {
                    var decryptedStr = Crypto.DecryptStringAES(AuthorizationKey, sk);
                    key = MilevexComputerClasses.AttendantProKeyHelpers.DecodeKeyString(decryptedStr);
                    // Both sides are trimmed and lowercased, so "Example.COM " and "example.com"
                    // match.
                    var sipdomain = key?.SipDomain?.Trim().ToLower();
                    var tn = testname?.Trim().ToLower();

                    if(tn != sipdomain)
                    {
                        logger.Debug("Error in key: Sip Domain: ({0}) <> ({1})", tn, sipdomain);
                        err = $"Invalid registration key because of sip domain mismatch. {tn} <> {sipdomain}";
                        isCommunity = false;
                        valid = false;
                    }

                    // Compared against local time; an expired non-trial key keeps the earlier
                    // message, either the default or the domain mismatch text.
                    if(key.ExpireDate < DateTime.Now)
                    {
                        logger.Debug("Error in key: Key is expired: ({0}) > ({1})", DateTime.Now, key.ExpireDate);
                        if(key.IsTrial)
                        {
                            err = "Your trial key has expired. Contact Milevex Technologies Sales to get a new key. Run the Set-SefautilServerRegistration cmdlet to install it.";
                        }

                        valid = false;
                    }

                    // Only an older key major version fails: with entry-assembly version 4, a key
                    // for 4 or 5 passes and a key for 3 fails.
                    if(key.AppMajorVersion < CurrentAppMajorVersion())
                    {
                        logger.Debug("Error in key: App Version: ({0}) > ({1})", CurrentAppMajorVersion(), key.AppMajorVersion);
                        isCommunity = false;
                        valid = false;
                    }

                    if(key.AppName != AppsFeatures.ToString())
                    {
                        logger.Debug("Error in key: App Name: ({0}) <> ({1})", AppsFeatures.ToString(), key.AppName);
                        isCommunity = false;
                        valid = false;
                    }
                }
                else
                {
                    err = "To use SEFAUtil Server, you need to register the product. Run the Set-SefautilServerRegistration cmdlet.";
                    isCommunity = false;
                    valid = false;
                }

                logger.Info(string.Format("Community Feature registered: {0} {1}", AppsFeatures.ToString(), isCommunity));
                logger.Info(string.Format("Full Feature registered: {0} {1}", AppsFeatures.ToString(), valid));

                // Assigned only after every check, so a run that throws sets none of these here
                // and the catch block sets them instead.
                APKey = key;
                CommunityRegistered = isCommunity;
                Registered = valid;
                RegistrationErrorMessage = valid ? "Registration successful!" : err;
            }
            catch(Exception ex)
            {
                logger.Error(ex, "Error in ValidateKey.");
                // Any exception, including a decryption or decoding failure, clears the key and
                // both flags and keeps whatever message err held at that point.
                APKey = null;
                CommunityRegistered = false;
                Registered = false;
                RegistrationErrorMessage = err;
            }
        }

        private LCReg.LogInfo_AttendantPro GetUserInfo()
        {
            return null;
        }

        /// <summary>
        /// The async void form cannot be awaited, so exceptions are logged here and GettingKey
        /// shows that a request is in flight. The stored key is replaced only when the service
        /// reports one that differs, and ValidateKey is not rerun.
        /// </summary>
        internal async void GetAuthKeyBackground()
        {
            try
            {
                GettingKey = true;
                var ui = GetUserInfo();
                var kr = await UCBotHost.reg.GetKeyAsync(AppsFeatures.ToString(), SipDomain, CurrentAppMajorVersion(), ui);
                
                if(kr?.KeyExists == true)
                {
                    if(AuthorizationKey != kr.Key)
                    {
                        AuthorizationKey = kr.Key;
                    }
                }
            }
            catch(Exception ex)
            {
                logger.Error(ex, "Error getting key in the background.");
            }
            finally
            {
                GettingKey = false;
            }
        }

        private static int CurrentAppMajorVersion()
        {
           // Major number of the entry assembly's version, used both in key requests and in the
           // version check.
           return  Assembly.GetEntryAssembly().GetName().Version.Major;
        }

        /// <summary>
        /// Registers the server with the provided name and IT Contact information. 
        /// </summary>
        /// <param name="name">IT Contact Name</param>
        /// <param name="emailAddress">IT Contact email address</param>
        /// <param name="phoneNumber">IT Contact Phone Number</param>
        /// <param name="implementationType">Purchasing or Evaluating</param>
        /// <returns>Registration Key Information</returns>
        internal RegistrationKeyInfo GetAuthKeyBackground(string name, string emailAddress, string phoneNumber, ImplementationType implementationType)
        {
            // Overwrites the shared static contact details and enables trial requests before
            // fetching a key for this instance alone.
            Purchaser_ContactName = name;
            Purchaser_ContactEmail = emailAddress;
            Purchaser_ContactPhone = phoneNumber;
            Purchaser_ContactType = implementationType.ToString();
            gotcontactdetails = true;
            List<AuthKey> List_akvm = new List<AuthKey>()
                                     {
                                         this
                                     };
            GetAuthorizationKey(List_akvm);
          
            // Returns the stored key with the flags of the last ValidateKey; the fetch above does
            // not update those flags.
            return this.GetRegKeyInfo();
        }

        /// <summary>
        /// AuthorizationKey is read live from settings while the other values come from the last
        /// validation.
        /// </summary>
        internal RegistrationKeyInfo GetRegKeyInfo()
        {
            return new RegistrationKeyInfo
            {
                AuthorizationKey = AuthorizationKey,
                AppVersion = Key_AppMajorVersion,
                IsRegistered = Registered,
                IsTrial = Key_IsTrial,
                ExpirationDate = Key_ExpirationDate,
                RegistrationError = RegistrationErrorMessage
            };
        }

        /// <summary>
        /// Each entry is handled separately and any exception is logged, so the loop moves on. An
        /// unreachable service only marks SendKeyRequestAsEmail; a reached service either supplies
        /// an existing key or, once contact details were given, a new trial key; otherwise the
        /// stored key is left as it was.
        /// </summary>
        internal static void GetAuthorizationKey(List<AuthKey> List_akvm)
        {
            foreach(var akvm in List_akvm)
            {
                try
                {
                    LCReg.LogInfo_AttendantPro ui = akvm.GetUserInfo();
                    bool sentKeyRequest = false;
                    // This initial value is replaced by GetKey and is read only when
                    // sentKeyRequest is true.
                    LCReg.KeyReturn kr = new LCReg.KeyReturn();
                    try
                    {
                        kr = UCBotHost.reg.GetKey(akvm.AppsFeatures.ToString(), akvm.SipDomain, CurrentAppMajorVersion(), ui);
                        sentKeyRequest = true;
                    }
                    catch(EndpointNotFoundException ex)
                    {
                        // Only an unreachable endpoint is caught here; other GetKey failures fall
                        // to the outer catch without setting the e-mail flag.
                        logger.Error(ex, "Could not connect to service endpoint.");
                    }

                    if(sentKeyRequest)
                    {
                        if(kr?.KeyExists == true)
                        {
                            akvm.AuthorizationKey = kr?.Key;
                        }
                        else
                        {
                            if(gotcontactdetails)
                            {
                                var tkr = UCBotHost.reg.GetNewTrialKey(akvm.AppsFeatures.ToString(), akvm.SipDomain, CurrentAppMajorVersion(), Purchaser_ContactName, Purchaser_ContactEmail, Purchaser_ContactPhone, ui, Purchaser_ContactType);
                                if(tkr?.KeyExists == true)
                                {
                                    akvm.AuthorizationKey = tkr?.Key;
                                }
                            }
                        }
                    }
                    else
                    {
                        akvm.SendKeyRequestAsEmail = true;
                    }
                }
                catch(Exception ex)
                {
                    logger.Error(ex, "Error retrieving key.");
                }
            }
        }
    }
}
