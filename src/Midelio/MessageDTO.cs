/*
 * Plain data record for a user message, holding four string properties: the message type, the
 * sender's name and id, and a request id. It has no behaviour of its own.
 */
namespace Midelio
{
    public class MessageDTO
    {
        /// <summary>
        /// Types of messages that can be sent to the user.
        /// </summary>

        public string TypeOfMessage { get; set; }

        /// <summary>
        /// The name of the user who sent the message.
        /// </summary>

        public string SenderName { get; set; }

        /// <summary>
        /// The request id of the message.
        /// </summary>

        public string RequestId { get; set; }

        /// <summary>
        /// The sender id of the message. Used to identify the user who sent the message.
        /// </summary>

        public string SenderId { get; set; }
    }
}
