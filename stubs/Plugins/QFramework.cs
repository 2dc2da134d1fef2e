// Stand-in for QFramework's logic message dispatcher (QMsgDispatcher and its receiver/sender types).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace QFramework
{
    public interface IMsgReceiver { }

    public interface IMsgSender { }

    public class QMsgReceiver : IMsgReceiver { }

    public class QMsgSender : IMsgSender
    {
        public static readonly QMsgSender Instance = new QMsgSender();
    }

    /// <summary>
    /// Message ids are strings or enum members (an enum member is keyed by its name, so both forms of
    /// one name reach the same handlers). SendLogicMsg calls every handler registered for the id, at
    /// once, in registration order, with the given parameters. Engine.Reset drops all handlers.
    /// </summary>
    public static class QMsgDispatcher
    {
        class Handler
        {
            public IMsgReceiver receiver;
            public Action<object[]> callback;
        }

        static readonly Dictionary<string, List<Handler>> handlers = new Dictionary<string, List<Handler>>();

        static QMsgDispatcher()
        {
            Engine.OnReset += () => handlers.Clear();
        }

        public static void RegisterLogicMsg(this IMsgReceiver self, Enum msgId, Action<object[]> callback)
        {
            RegisterLogicMsg(self, msgId.ToString(), callback);
        }

        public static void RegisterLogicMsg(this IMsgReceiver self, string msgName, Action<object[]> callback)
        {
            if (string.IsNullOrEmpty(msgName) || callback == null) return;
            List<Handler> list;
            if (!handlers.TryGetValue(msgName, out list))
            {
                list = new List<Handler>();
                handlers[msgName] = list;
            }
            if (list.Exists(h => h.receiver == self && h.callback.Equals(callback))) return;
            list.Add(new Handler { receiver = self, callback = callback });
        }

        public static void UnRegisterLogicMsg(this IMsgReceiver self, Enum msgId, Action<object[]> callback)
        {
            UnRegisterLogicMsg(self, msgId.ToString(), callback);
        }

        public static void UnRegisterLogicMsg(this IMsgReceiver self, string msgName, Action<object[]> callback)
        {
            List<Handler> list;
            if (msgName == null || !handlers.TryGetValue(msgName, out list)) return;
            list.RemoveAll(h => h.receiver == self && h.callback.Equals(callback));
        }

        public static void SendLogicMsg(this IMsgSender sender, Enum msgId, params object[] paramList)
        {
            SendLogicMsg(sender, msgId.ToString(), paramList);
        }

        public static void SendLogicMsg(this IMsgSender sender, string msgName, params object[] paramList)
        {
            List<Handler> list;
            if (msgName == null || !handlers.TryGetValue(msgName, out list)) return;
            foreach (Handler h in list.ToArray())
            {
                if (list.Contains(h)) h.callback(paramList);
            }
        }
    }
}
