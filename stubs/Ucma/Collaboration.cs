// Stand-in for UCMA 5.0, namespace Microsoft.Rtc.Collaboration: only the members that SEFAUtil Server calls.
// Each CollaborationPlatform holds its own in-memory server; endpoints of one platform share it.
using Microsoft.Rtc.Collaboration.ContactsGroups;
using Microsoft.Rtc.Collaboration.Presence;
using Microsoft.Rtc.Signaling;

using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Rtc.Collaboration
{
    public class ServerPlatformSettings
    {
        /// <summary>
        /// All four settings are ignored in this stub, unlike UCMA, where they set the platform's
        /// user agent, listening host, port and GRUU.
        /// </summary>
        public ServerPlatformSettings(string applicationUserAgent, string localhost, int port, string gruu)
        {
        }
    }

    public class CollaborationPlatform
    {
        internal SimulatedServer Server { get; } = new SimulatedServer();

        public CollaborationPlatform(ServerPlatformSettings settings)
        {
        }

        public IAsyncResult BeginStartup(AsyncCallback userCallback, object state)
        {
            // Startup here only marks the in-memory server as started, whereas UCMA starts the
            // platform's SIP transport.
            return Apm.Begin(() => { Server.IsStarted = true; }, userCallback, state);
        }

        public void EndStartup(IAsyncResult result)
        {
            Apm.End(result);
        }

        /// <summary>
        /// Stand-in only: the instant messages that the server delivered to a user, oldest first.
        /// </summary>
        public IReadOnlyList<string> ReceivedInstantMessages(string userUri)
        {
            var user = Server.User(userUri);
            lock(user)
            {
                return user.InstantMessages.ToList();
            }
        }
    }

    public enum SourceNetwork
    {
        Local,
        Federated,
        PublicCloud
    }

    public class UserEndpointSettings
    {
        /// <summary>
        /// The server FQDN is ignored in this stub, whereas UCMA registers the endpoint with that
        /// server.
        /// </summary>
        public UserEndpointSettings(string ownerUri, string serverFqdn)
        {
            OwnerUri = ownerUri;
        }

        public string OwnerUri { get; }
    }

    public class ApplicationEndpointSettings
    {
        public ApplicationEndpointSettings(string ownerUri)
        {
            OwnerUri = ownerUri;
        }

        public string OwnerUri { get; }
    }

    /// <summary>
    /// An endpoint registered with the server for its owner's SIP address.
    /// </summary>
    public abstract class LocalEndpoint
    {
        protected LocalEndpoint(CollaborationPlatform platform, string ownerUri)
        {
            Platform = platform;
            EndpointUri = ownerUri;
            InnerEndpoint = new RealTimeEndpoint(platform.Server, ownerUri);
            LocalOwnerPresence = new LocalOwnerPresence(this);
        }

        public CollaborationPlatform Platform { get; }

        public string EndpointUri { get; }

        public RealTimeEndpoint InnerEndpoint { get; }

        public LocalOwnerPresence LocalOwnerPresence { get; }

        internal UserData Owner => Platform.Server.User(EndpointUri);

        public IAsyncResult BeginEstablish(AsyncCallback userCallback, object state)
        {
            return Apm.Begin(() =>
            {
                if(!Platform.Server.IsStarted)
                {
                    throw new InvalidOperationException("The platform has not been started.");
                }
                try
                {
                    Platform.Server.User(EndpointUri);
                }
                catch(FailureResponseException ex)
                {
                    throw new RegisterException("The endpoint could not register: " + ex.Message);
                }
            }, userCallback, state);
        }

        public void EndEstablish(IAsyncResult result)
        {
            Apm.End(result);
        }

        public IAsyncResult BeginTerminate(AsyncCallback userCallback, object state)
        {
            // Terminating here only drops the presence and contact subscriptions, whereas UCMA
            // also unregisters the endpoint from its server.
            return Apm.Begin(Unsubscribe, userCallback, state);
        }

        public void EndTerminate(IAsyncResult result)
        {
            Apm.End(result);
        }

        internal virtual void Unsubscribe()
        {
            LocalOwnerPresence.Unsubscribe();
        }
    }

    public class ApplicationEndpoint : LocalEndpoint
    {
        public ApplicationEndpoint(CollaborationPlatform platform, ApplicationEndpointSettings settings) : base(platform, settings.OwnerUri)
        {
        }
    }

    public class UserEndpoint : LocalEndpoint
    {
        public UserEndpoint(CollaborationPlatform platform, UserEndpointSettings settings) : base(platform, settings.OwnerUri)
        {
            PresenceServices = new UserEndpointPresenceServices(this);
            ContactGroupServices = new ContactGroupServices(this);
        }

        public UserEndpointPresenceServices PresenceServices { get; }

        public ContactGroupServices ContactGroupServices { get; }

        internal override void Unsubscribe()
        {
            base.Unsubscribe();
            ContactGroupServices.Unsubscribe();
        }
    }

    /// <summary>
    /// Presence services of a user endpoint: the owner's container memberships.
    /// </summary>
    public class UserEndpointPresenceServices
    {
        private readonly UserEndpoint endpoint;

        internal UserEndpointPresenceServices(UserEndpoint endpoint)
        {
            this.endpoint = endpoint;
        }

        /// <summary>
        /// The highest container of the owner that lists the address; Everyone when none does.
        /// </summary>
        public PresenceRelationshipLevel GetPresenceRelationshipLevel(RealTimeAddress uri, SourceNetwork sourceNetwork)
        {
            var owner = endpoint.Owner;
            lock(owner)
            {
                var ids = owner.Containers.Where(c => c.Value.Contains(uri.Uri)).Select(c => c.Key).ToList();
                return ids.Count == 0 ? PresenceRelationshipLevel.Everyone : (PresenceRelationshipLevel)ids.Max();
            }
        }

        public IAsyncResult BeginUpdateContainerMembership(ICollection<ContainerUpdateOperation> operations, AsyncCallback userCallback, object state)
        {
            return Apm.Begin(() =>
            {
                var owner = endpoint.Owner;
                lock(owner)
                {
                    foreach(var operation in operations)
                    {
                        if(!owner.Containers.TryGetValue(operation.ContainerId, out var members))
                        {
                            owner.Containers[operation.ContainerId] = members = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                        }
                        members.UnionWith(operation.Added);
                        members.ExceptWith(operation.Deleted);
                    }
                }
            }, userCallback, state);
        }

        public void EndUpdateContainerMembership(IAsyncResult result)
        {
            Apm.End(result);
        }
    }

    public class CallEstablishOptions
    {
    }

    public class Conversation
    {
        public Conversation(LocalEndpoint endpoint)
        {
            Endpoint = endpoint;
        }

        public LocalEndpoint Endpoint { get; }

        public IAsyncResult BeginTerminate(AsyncCallback userCallback, object state)
        {
            // Terminating a conversation does nothing in this stub, whereas UCMA terminates the
            // conversation and its calls.
            return Apm.Begin(() => { }, userCallback, state);
        }

        public void EndTerminate(IAsyncResult result)
        {
            Apm.End(result);
        }
    }

    /// <summary>
    /// An instant-messaging call of a conversation; the server delivers its messages to the callee.
    /// </summary>
    public class InstantMessagingCall
    {
        public InstantMessagingCall(Conversation conversation)
        {
            Conversation = conversation;
            Flow = new InstantMessagingFlow(this);
        }

        public Conversation Conversation { get; }

        public InstantMessagingFlow Flow { get; }

        internal string RemoteUri { get; private set; }

        /// <summary>
        /// Establishing here only looks up the destination user and records the address, and the
        /// options are ignored; UCMA sends an INVITE to set up the call.
        /// </summary>
        public IAsyncResult BeginEstablish(string destinationUri, CallEstablishOptions options, AsyncCallback userCallback, object state)
        {
            return Apm.Begin(() =>
            {
                Conversation.Endpoint.Platform.Server.User(destinationUri);
                RemoteUri = destinationUri;
            }, userCallback, state);
        }

        public void EndEstablish(IAsyncResult result)
        {
            Apm.End(result);
        }
    }

    public class InstantMessagingFlow
    {
        private readonly InstantMessagingCall call;

        internal InstantMessagingFlow(InstantMessagingCall call)
        {
            this.call = call;
        }

        public IAsyncResult BeginSendInstantMessage(string textBody, AsyncCallback userCallback, object state)
        {
            return Apm.Begin(() =>
            {
                if(call.RemoteUri == null)
                {
                    throw new InvalidOperationException("The call is not established.");
                }
                var user = call.Conversation.Endpoint.Platform.Server.User(call.RemoteUri);
                lock(user)
                {
                    user.InstantMessages.Add(textBody);
                }
                // The stub also writes each message to the console, which UCMA does not do.
                Console.WriteLine("UCMA stand-in: instant message from {0} to {1}: {2}", call.Conversation.Endpoint.EndpointUri, call.RemoteUri, textBody);
            }, userCallback, state);
        }

        public void EndSendInstantMessage(IAsyncResult result)
        {
            Apm.End(result);
        }
    }
}
