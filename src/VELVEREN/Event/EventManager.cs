/*
 * Static publish–subscribe hub. Listeners are stored per integer event code in registration order,
 * and DispachEvent calls those registered for a code with one payload. Removal works by delegate
 * equality, so a method group from the same instance matches the one registered earlier. The table
 * is shared by the whole program until ClearEventListener empties it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VELVEREN.Event
{
    public delegate void SFListenerSelector(IEventData eventData);

    public class EventManager
    {
        /// <summary>
        /// Code to listeners, kept in the order they were added; a code with no entry has no
        /// listeners.
        /// </summary>
        public static Dictionary<int, List<SFListenerSelector>> dicHandler = new Dictionary<int, List<SFListenerSelector>>();

        public static void AddEventListener(int eventCode, SFListenerSelector listener)
        {
            List<SFListenerSelector> handlers = null;
            if (!dicHandler.ContainsKey(eventCode))
            {
                handlers = new List<SFListenerSelector>() { listener };
                dicHandler.Add(eventCode, handlers);
            }
            else
            {
                handlers = dicHandler[eventCode];
                // Duplicates are allowed: a listener added twice is kept twice and called twice
                // per dispatch.
                handlers.Add(listener);
            }
        }

        public static void RemoveEventTypeListener(int eventCode, SFListenerSelector listener)
        {
            if (!dicHandler.ContainsKey(eventCode))
            {
                return;
            }

            List<SFListenerSelector> handlers = dicHandler[eventCode];

            // When the given handler is the only one left the whole entry is dropped.
            if (handlers.Count == 1 && handlers[0] == listener)
            {
                dicHandler.Remove(eventCode);
            }
            else
            {
                // List.Remove drops only the first matching entry, leaving any duplicate in place.
                handlers.Remove(listener);
            }
        }

        public static void RemoveEventListener(SFListenerSelector listener)
        {
            // Removes one occurrence from each code's list; lists that become empty stay in the
            // table and simply dispatch to nobody.
            foreach (var item in dicHandler)
            {
                if (item.Value.Contains(listener))
                {
                    item.Value.Remove(listener);
                }
            }
        }


        /// <summary>
        /// 清除事件通知列表
        /// </summary>
        public static void ClearEventListener()
        {
            if (dicHandler != null)
            {
                dicHandler.Clear();
            }
        }

        /// <summary>
        /// 分发事件
        /// </summary>
        public static void DispachEvent(int eventCode, IEventData eventData)
        {
            // An event with no registered listeners is dropped silently.
            if (!dicHandler.ContainsKey(eventCode))
            {
                return;
            }

            // A copy, so a handler that removes or adds one during the dispatch skips none; those
            // added are called from the next dispatch on.
            List<SFListenerSelector> handlers = new List<SFListenerSelector>(dicHandler[eventCode]);
            for (int i = 0; i < handlers.Count; i++)
            {
                handlers[i](eventData);
            }
        }
    }
}
