using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using NLog;
using Newtonsoft.Json;

namespace SEFAUtilServer
{
    /// <summary>
    /// SecurityControlEngine (SCE) is designed for evaluation of admin 
    /// permissions at run time.  The SSAdminPermissions text file is 
    /// read in at startup and stored in memory.  Changes made to the 
    /// text file require a reboot of the server in order to take
    /// effect. Evaluate admin permissions with the 
    /// CheckPermissions() method.
    /// </summary>
    public class SecurityControlEngine
    {
        #region Member Variables

        private string filename = "SSAdminPermissions.txt";

        private static SecurityControlEngine _sce;

        private ImmutableList<SSAdminPermissions> SSPermissions;

        private Logger logger = LogManager.GetCurrentClassLogger();

        #endregion Member Variables

        #region Properties

        public static SecurityControlEngine Current
        {
            get 
            {   if (_sce == null)
                {
                    // The instance is built on first access, so the permissions file is read then
                    // and not when the program starts. If loading throws, _sce stays null and the
                    // next access tries again.
                    _sce = new SecurityControlEngine();
                }
                return _sce;
            }
            
        }

        #endregion Properties

        #region Constructor

        private SecurityControlEngine()
        {
            logger.Debug("Initializing security engine.");
            // This empty list is replaced by the result of the load below, unless the file holds no list.
            SSPermissions = ImmutableList.Create<SSAdminPermissions>();
            LoadPermissionsFromTextFile();
        }

        #endregion Constructor

        #region Public Methods

        /// <summary>
        /// AddTestAdmins is used during unit and integration tests 
        /// to control whether a given admin has permission to change
        /// data for a given user or all other activities requiring 
        /// admin rights.
        /// </summary>
        /// <param name="testAdmins"></param>
        public void AddTestAdmins(List<SSAdminPermissions> testAdmins)
        {
            if (testAdmins != null)
            {
                // Entries are added after those from the file. GetAdminPerms returns the first
                // entry that matches, so an entry from the file wins over a test entry for the
                // same admin.
                SSPermissions = SSPermissions.AddRange(testAdmins);
            }
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// LoadPermissionsFromTextFile loads a list of administrative 
        /// permissions from a deserialized json text file.  The 
        /// LoadPermissionsFromTextFile method is currently called on 
        /// application start-up.  
        /// Changed to private for security and to ensure permissions
        /// are loaded properly on startup.  A call to 
        /// LoadPermissionsFromTextFile after startup will not produce
        /// the expected results.  AddTestAdmins() enables unit tests
        /// to modify permissions during tests.
        /// </summary>
        private void LoadPermissionsFromTextFile()
        {
            logger.Trace("   Loading permissions from text file.");
            string path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, filename);
            logger.Trace("     Permissions text file path: " + path);

            try
            {
                // If the file is missing, an empty file is created. On that first start nothing is
                // deserialized, so no administrators exist until the file is filled in and the
                // server restarts.
                CreatePermissionsFileIfMissing(path);

                string jsonText = System.IO.File.ReadAllText(path);
                // An empty file is only logged here and loading goes on. Deserializing blank text
                // yields null.
                if (string.IsNullOrWhiteSpace(jsonText))
                {
                    logger.Error("Security file is empty. Add permissions to the file located here: " + path + ". The SSAdminPermissions_Example.txt file contains permissions examples.");
                }

                var users = JsonConvert.DeserializeObject<List<SSAdminPermissions>>(jsonText);
                // If the file deserializes to null, SSPermissions stays empty. GetAdminPerms then
                // finds no admin, so only the same-user rule can grant permission.
                SSPermissions = users?.ToImmutableList() ?? SSPermissions;
            }
            catch (Exception e)
            {
                logger.Error(e, "Error loading permissions from text file at {0}", path);
                // The exception is rethrown, so the constructor fails and Current propagates the
                // error instead of handing out an engine without its permissions.
                throw;
            }
        }

        private void CreatePermissionsFileIfMissing(string path)
        {
            if (!System.IO.File.Exists(path))
            {
                System.IO.File.CreateText(path).Close();
            }
        }

        /// <summary>
        /// CheckPermissions accepts the SIP addresses of an admin and 
        /// a user and the type of operation the admin would like to 
        /// perform.  It then checks the data for either permission to
        /// change data or perform an operation for the given users.  If
        /// the admin has permission, CheckPermissions returns true.  Otherwise
        /// it returns false.
        /// </summary>
        /// <param name="AdminSipAddress"></param>
        /// <param name="UserSipAddress"></param>
        /// <param name="Operation"></param>
        /// <returns></returns>
        public bool CheckPermissions(string AdminSipAddress, string UserSipAddress, SSOperations Operation)
        {
            logger.Debug(string.Format("Checking Permissions: Can {0} change {1} for {2}?", AdminSipAddress, Operation, UserSipAddress));
            
            bool allowedPermission = false;
            string resultString;

            // If either address is null or empty, permission is denied, even when both values are
            // equal.
            if (!string.IsNullOrEmpty(AdminSipAddress) &&
                !string.IsNullOrEmpty(UserSipAddress))
            {
                logger.Trace("   Checking if " + AdminSipAddress + " equals " + UserSipAddress);
                
                //if its the same user always allow them to perform operations on their own data
                if (AdminSipAddress.Equals(UserSipAddress, StringComparison.OrdinalIgnoreCase))
                {
                    allowedPermission = true;
                }
                else
                {
                    logger.Trace("   Checking if " + AdminSipAddress + " is in the Admin list.");
                    SSAdminPermissions Admin = GetAdminPerms(AdminSipAddress);
                    if (Admin != null)
                    {
                        // When the admin is in the list, the admin's user list decides. When the
                        // admin is not listed, permission stays false.
                        allowedPermission = Admin.GetUserPermissions(UserSipAddress, Operation);
                    }
                }
            }

            resultString = allowedPermission ? "PERMISSION GRANTED" : "PERMISSION DENIED";
            logger.Debug(string.Format(" {0}: Admin:{1}, User:{2}, Operation:{3}, Returned:{4}", resultString, AdminSipAddress, UserSipAddress, Operation, allowedPermission));
            return allowedPermission;
        }

        private SSAdminPermissions GetAdminPerms(string AdminSipAddress)
        {
            // Admin names are matched ignoring case, and the first match wins if the same admin is
            // listed twice. An entry whose Admin is null makes Equals throw during the search.
            return SSPermissions?.Where(adminperms => adminperms.Admin.Equals(AdminSipAddress, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
        }

        #endregion Private Methods
    }

    #region Entity Objects

    public class SSAdminPermissions
    {
        public string Admin { get; set; }
        public List<User> Users { get; set; }

        #region Member Variables

        private Logger logger = LogManager.GetCurrentClassLogger();
        #endregion

        public bool GetUserPermissions(string UserSipAddress, SSOperations operation)
        {
            bool allowedPermission = false;

            logger.Trace("   Checking if " + Admin + " has any users listed.");

            //if they have no users assigned to them they are permitted to change any user
            if(Users == null || Users.Count == 0)
            {
                allowedPermission = true;
            }
            else
            {
                logger.Trace("   Checking if " + UserSipAddress + " is in users list for " + Admin + ".");
                // A user who is not listed is denied once the list has at least one entry.
                User targetUser = GetUserPerms(UserSipAddress);
                if (targetUser != null)
                {
                    allowedPermission = targetUser.GetOperationPermissions(operation);
                }
            }

            logger.Trace(string.Format("   User check for Admin {0} against user {1} and operation {2} returned {3}.", Admin, UserSipAddress, operation, allowedPermission));
            return allowedPermission;            
        }

        private User GetUserPerms(string UserSipAddress)
        {
            // Only called when Users has entries. Sip is matched ignoring case, and the first
            // match wins. An entry with a null Sip throws.
            return Users.Where(userperms => userperms.Sip.Equals(UserSipAddress, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
        }
    }

    public class User
    {
        public string Sip { get; set; }
        public List<SSOperations> Operations { get; set; }
        #region Member Variables

        private Logger logger = LogManager.GetCurrentClassLogger();
        #endregion

        public bool GetOperationPermissions(SSOperations operation)
        {
            bool hasPermission = false;

            logger.Trace("   Checking if " + Sip + " has any operations listed.");

            //if they have no operations assigned they are permitted to perform any operation
            if (Operations == null || Operations.Count == 0)
            {
                hasPermission = true;
            }
            else
            {
                logger.Trace(string.Format("   Checking if {0} is in operations list for {1}.", operation, Sip));
                hasPermission = Operations.Exists(op => op == operation);
            }

            logger.Trace(string.Format("   Operations check for user {0} and operation {1} returned {2}.", Sip, operation, hasPermission));
            return hasPermission;
        }
    }
    #endregion Entity Objects
}
