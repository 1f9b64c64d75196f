/*
 * Groups the destination URI, incoming message, outgoing reply and instant messaging call of one
 * conversation so they travel together; the constructor sets all four and each property stays
 * settable.
 */
using BuildABot.Core.MessageHandlers;

using Microsoft.Rtc.Collaboration;

namespace SEFAUtilServer
{
    internal class ConversationProperties
    {
        public ConversationProperties(string destinationUri, Message message,
            Reply outgoingMessage, InstantMessagingCall instantMessagingCall)
        {
            DestinationUri = destinationUri;
            Message = message;
            OutgoingMessage = outgoingMessage;
            InstantMessagingCall = instantMessagingCall;
        }

        public string DestinationUri { get; set; }
        public Message Message { get; set; }
        public Reply OutgoingMessage { get; set; }
        public InstantMessagingCall InstantMessagingCall { get; set; }
    }
}
