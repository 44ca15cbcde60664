// Replacement for ootii's Message Dispatcher (com.ootii.Messages), which no registry serves: written from
// its callers in src/. A delay of 0 delivers at once to every listener of the type; a later one on the
// first frame after it.
using System.Collections.Generic;
using UnityEngine;

namespace com.ootii.Messages
{
    public interface IMessage
    {
        object Sender { get; }
        string Type { get; }
        object Data { get; }
    }

    public delegate void MessageHandler(IMessage rMessage);

    public static class MessageDispatcher
    {
        class Message : IMessage
        {
            public object Sender { get; set; }
            public string Type { get; set; }
            public object Data { get; set; }
        }

        static readonly Dictionary<string, List<MessageHandler>> listeners = new Dictionary<string, List<MessageHandler>>();

        public static void AddListener(string rMessageType, MessageHandler rHandler) => AddListener(rMessageType, rHandler, false);

        public static void AddListener(string rMessageType, MessageHandler rHandler, bool rImmediate)
        {
            if (!listeners.TryGetValue(rMessageType, out var handlers)) listeners[rMessageType] = handlers = new List<MessageHandler>();
            handlers.Add(rHandler);
        }

        public static void RemoveListener(string rMessageType, MessageHandler rHandler) => RemoveListener(rMessageType, rHandler, false);

        public static void RemoveListener(string rMessageType, MessageHandler rHandler, bool rImmediate)
        {
            if (listeners.TryGetValue(rMessageType, out var handlers)) handlers.Remove(rHandler);
        }

        public static void SendMessage(object rSender, string rType, object rData, float rDelay)
        {
            var message = new Message { Sender = rSender, Type = rType, Data = rData };
            if (rDelay > 0) EngineHost.Later(rDelay, () => Deliver(message));
            else Deliver(message);
        }

        // Handlers may add or remove listeners meanwhile: one removed before its turn is not called
        static void Deliver(Message message)
        {
            if (!listeners.TryGetValue(message.Type, out var handlers)) return;
            foreach (var handler in handlers.ToArray())
                if (handlers.Contains(handler)) EngineHost.Guard(() => handler(message));
        }
    }
}
