// Stand-in for BuildABot.Core: only the types that SEFAUtil Server names.
namespace BuildABot.Core.MessageHandlers
{
    /// <summary>
    /// A message received in a bot conversation.
    /// </summary>
    public class Message
    {
    }

    /// <summary>
    /// A reply that a bot sends in a conversation.
    /// </summary>
    public class Reply
    {
    }
}
