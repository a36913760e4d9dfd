using System;
using System.Collections.Generic;
using Knight.Core;

namespace Game.Core
{
    /// <summary>
    /// The arguments an event was sent with.
    /// </summary>
    public class EventArg
    {
        public IList<object> Args;

        public EventArg(params object[] rArgs)
        {
            Args = rArgs;
        }

        public T Get<T>(int nIndex)
        {
            return (T)Args[nIndex];
        }
    }

    /// <summary>
    /// Marks a view controller method as the handler of an event id; ViewManager registers it while the view
    /// is open.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class EventAttribute : Attribute
    {
        public int EventID;

        public EventAttribute(int nEventID)
        {
            EventID = nEventID;
        }
    }

    public class EventManager : TSingleton<EventManager>
    {
        private Dict<int, List<Action<EventArg>>> mHandlers = new Dict<int, List<Action<EventArg>>>();

        private EventManager()
        {
        }

        public void Binding(int nEventID, Action<EventArg> rHandler)
        {
            if (!mHandlers.ContainsKey(nEventID))
            {
                mHandlers.Add(nEventID, new List<Action<EventArg>>());
            }
            mHandlers[nEventID].Add(rHandler);
        }

        public void Unbinding(int nEventID, Action<EventArg> rHandler)
        {
            if (mHandlers.ContainsKey(nEventID))
            {
                mHandlers[nEventID].Remove(rHandler);
            }
        }

        /// <summary>
        /// Calls each handler registered for the id with the arguments; an array passed alone is the argument
        /// list itself.
        /// </summary>
        public void Distribute(int nEventID, params object[] rArgs)
        {
            List<Action<EventArg>> rHandlers = null;
            if (!mHandlers.TryGetValue(nEventID, ref rHandlers))
            {
                return;
            }
            foreach (var rHandler in rHandlers.ToArray())
            {
                rHandler(new EventArg(rArgs));
            }
        }
    }
}
