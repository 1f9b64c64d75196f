#pragma warning disable 1591

namespace SEFAUtilServer.SEFAUtilServerPowershell
{
    using System;
    using System.Linq;
    using System.ServiceModel;
    using System.Management.Automation;
    using System.Threading.Tasks;

    /// <summary>
    /// Set Contact - Add / Remove Contacts from User Group Lists
    /// </summary>
    [Cmdlet(VerbsCommon.Set, "CsUserContactList")]
    public class CsAddContactToGroup : SefautilServerUserCmdlet
    {
        /// <summary>
        /// These parameter set names are not used by any Parameter attribute in this class.
        /// </summary>
        private const string paramset_RemoveSpecificGroup = "RemoveSpecificGroups";
        private const string paramset_RemoveAllGroups = "RemoveAllGroups";

        /// <summary>
        /// List of Contact SIP Addresses
        /// </summary>
        [Parameter(Mandatory = true, ValueFromPipelineByPropertyName = true)]
        public string[] ContactsSipAddress { get; set; }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string[] GroupsToAddContactsTo { get; set; }

       [Parameter(ValueFromPipelineByPropertyName = true)]
        public string[] GroupsToRemoveContactsFrom { get; set; }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public SwitchParameter AddToFavoritesGroup { get; set; }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public SwitchParameter AddToOtherContactsGroup { get; set; }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public SwitchParameter RemoveFromFavoritesGroup { get; set; }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public SwitchParameter RemoveFromOtherContactsGroup { get; set; }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public SwitchParameter RemoveFromAllGroups { get; set; }

        /// <summary>
        /// Validates the arguments of each pipeline record once they are bound, so a bad call
        /// fails without contacting the service.
        /// </summary>
        private void ValidateArguments()
        {
            // Ensure at least one valid contact SIP address was given
            if(!(ContactsSipAddress?.Count(c => !String.IsNullOrEmpty(c)) > 0))
            {
                throw new ArgumentOutOfRangeException(nameof(ContactsSipAddress), "No valid contact in the list of contacts to add/remove.");
            }

            // Check whether or not all groups should be removed, which causes "ContactList" to be cleared
            if(!RemoveFromAllGroups)
            {
                // The contact was not removed from all groups.  Ensure contact will be added or removed from a group...

                // Contact not added to Favorites, Other, or specific group
                if(!(GroupsToAddContactsTo?.Count(c => !String.IsNullOrEmpty(c)) > 0) && (AddToFavoritesGroup == false && AddToOtherContactsGroup == false))
                {
                    // Contact not removed from Favorites, Other, or specific group
                    if(!(GroupsToRemoveContactsFrom?.Count(c => !String.IsNullOrEmpty(c)) > 0) && (RemoveFromFavoritesGroup == false && RemoveFromOtherContactsGroup == false))
                    {
                        // The contact was not added to any groups at all, no changes to contact list to make...
                        throw new ArgumentException("Contact List will not changed! Contact must be added or removed from at least 1 group.");
                    }
                }
            }
        }
        
        /// <summary>
        /// Sends the whole contact list change in one service call and blocks until it finishes.
        /// The SIP address is reported only after success.
        /// </summary>
        protected override void ProcessRecord()
        {
            base.ProcessRecord();
            ValidateArguments();

            try
            {
                // To be verbose...
                string contactsCommaSeperated = ContactsSipAddress != null ? String.Join(", ", ContactsSipAddress) : String.Empty;
                string addGroupsCommaSeperated = GroupsToAddContactsTo != null ? String.Join(", ", GroupsToAddContactsTo) : String.Empty;
                string removeGroupsCommaSeperated = GroupsToRemoveContactsFrom != null ? String.Join(", ", GroupsToRemoveContactsFrom) : String.Empty;

                // Print Contact List changes
                WriteVerbose(String.Format("Client Connected: {0}", PSchannel != null));
                WriteVerbose(String.Format("{0}: {1}", "SipAddress", SipAddress));
                WriteVerbose(String.Format("{0}: {1}", "ContactsSipAddress", contactsCommaSeperated));
                WriteVerbose(String.Format("{0}: {1}", "GroupsToAddContactsTo", addGroupsCommaSeperated));
                WriteVerbose(String.Format("{0}: {1}", "GroupsToRemoveContactsFrom", removeGroupsCommaSeperated));
                WriteVerbose(String.Format("{0}: {1}", "AddToFavoritesGroup", AddToFavoritesGroup));
                WriteVerbose(String.Format("{0}: {1}", "AddToOtherContactsGroup", AddToOtherContactsGroup));
                WriteVerbose(String.Format("{0}: {1}", "RemoveFromFavoritesGroup", RemoveFromFavoritesGroup));
                WriteVerbose(String.Format("{0}: {1}", "RemoveFromOtherContactsGroup", RemoveFromOtherContactsGroup));
                WriteVerbose(String.Format("{0}: {1}", "RemoveFromAllGroups", RemoveFromAllGroups));

                // Run the Contact List Add/Remove and wait for it to finish
                Task setContList = PSchannel?.SetUserContactList(SipAddress,
                                                                ContactsSipAddress,
                                                                GroupsToAddContactsTo,
                                                                GroupsToRemoveContactsFrom,
                                                                AddToFavoritesGroup,
                                                                AddToOtherContactsGroup,
                                                                RemoveFromFavoritesGroup,
                                                                RemoveFromOtherContactsGroup,
                                                                RemoveFromAllGroups,
                                                                Server);

                // Wait wraps service faults in an AggregateException, which is unwrapped below.
                setContList.Wait();

                // Report the modified user
                WriteObject(String.Format("Contact list modified for the following users: {0}", SipAddress));
            }
            catch(AggregateException agEx)
            {
                // Only the first flattened inner exception is rethrown, because throw leaves the
                // loop.
                foreach(Exception ex in agEx.Flatten().InnerExceptions)
                {
                    throw ex;
                }
            }
            catch(Exception)
            {
                throw;
            }
        }
    }
}
#pragma warning restore 1591
