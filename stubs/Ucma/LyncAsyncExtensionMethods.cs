// Stand-in for the LyncAsyncExtensionMethods library: Task forms of the UCMA Begin/End pairs that
// SEFAUtil Server awaits.
using Microsoft.Rtc.Collaboration;
using Microsoft.Rtc.Collaboration.ContactsGroups;
using Microsoft.Rtc.Collaboration.Presence;
using Microsoft.Rtc.Signaling;

using System.Collections.Generic;
using System.Threading.Tasks;

namespace LyncAsyncExtensionMethods
{
    public static class UcmaAsyncExtensions
    {
        public static Task StartupAsync(this CollaborationPlatform platform)
        {
            return Task.Factory.FromAsync(platform.BeginStartup, platform.EndStartup, null);
        }

        public static Task EstablishAsync(this LocalEndpoint endpoint)
        {
            return Task.Factory.FromAsync(endpoint.BeginEstablish, endpoint.EndEstablish, null);
        }

        public static Task TerminateAsync(this LocalEndpoint endpoint)
        {
            return Task.Factory.FromAsync(endpoint.BeginTerminate, endpoint.EndTerminate, null);
        }

        public static Task<SipResponseData> ServiceAsync(this SipServiceRequest request)
        {
            return Task<SipResponseData>.Factory.FromAsync(request.BeginService, request.EndService, null);
        }

        public static Task SubscribeAsync(this LocalOwnerPresence presence)
        {
            return Task.Factory.FromAsync(presence.BeginSubscribe, presence.EndSubscribe, null);
        }

        public static Task PublishPresenceAsync(this LocalOwnerPresence presence, IEnumerable<PresenceCategory> categories)
        {
            return Task.Factory.FromAsync(presence.BeginPublishPresence, presence.EndPublishPresence, categories, null);
        }

        public static Task DeletePresenceAsync(this LocalOwnerPresence presence, IEnumerable<PresenceCategoryWithMetaData> categories)
        {
            return Task.Factory.FromAsync(presence.BeginDeletePresence, presence.EndDeletePresence, categories, null);
        }

        public static Task UpdateContainerMembershipAsync(this UserEndpointPresenceServices services, ICollection<ContainerUpdateOperation> operations)
        {
            return Task.Factory.FromAsync(services.BeginUpdateContainerMembership, services.EndUpdateContainerMembership, operations, null);
        }

        public static Task SubscribeAsync(this ContactGroupServices services)
        {
            return Task.Factory.FromAsync(services.BeginSubscribe, services.EndSubscribe, null);
        }

        public static Task AddGroupAsync(this ContactGroupServices services, string groupName, string groupData)
        {
            return Task.Factory.FromAsync(services.BeginAddGroup, services.EndAddGroup, groupName, groupData, null);
        }

        public static Task AddContactAsync(this ContactGroupServices services, string contactUri, ContactAddOptions options)
        {
            return Task.Factory.FromAsync(services.BeginAddContact, services.EndAddContact, contactUri, options, null);
        }

        public static Task UpdateContactAsync(this ContactGroupServices services, Contact contact)
        {
            return Task.Factory.FromAsync(services.BeginUpdateContact, services.EndUpdateContact, contact, null);
        }

        public static Task DeleteContactAsync(this ContactGroupServices services, string contactUri)
        {
            return Task.Factory.FromAsync(services.BeginDeleteContact, services.EndDeleteContact, contactUri, null);
        }

        public static Task EstablishAsync(this InstantMessagingCall call, string destinationUri, CallEstablishOptions options)
        {
            return Task.Factory.FromAsync(call.BeginEstablish, call.EndEstablish, destinationUri, options, null);
        }

        public static Task SendInstantMessageAsync(this InstantMessagingFlow flow, string textBody)
        {
            return Task.Factory.FromAsync(flow.BeginSendInstantMessage, flow.EndSendInstantMessage, textBody, null);
        }

        public static Task TerminateAsync(this Conversation conversation)
        {
            return Task.Factory.FromAsync(conversation.BeginTerminate, conversation.EndTerminate, null);
        }
    }
}
