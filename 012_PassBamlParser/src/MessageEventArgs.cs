/*
 * Carries one message text and its MessageType to event handlers; both are fixed at construction.
 */
using System;

namespace Pass.BamlParser
{
    public class MessageEventArgs : EventArgs
    {
        public string Message { get; private set; }

        public MessageType Type { get; private set; }

        public MessageEventArgs(string message, MessageType type)
        {
            Message = message;
            Type = type;
        }
    }
}
