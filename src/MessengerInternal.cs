#region Using Statements
using System;
using System.Collections.Generic;
#endregion

/// <summary>
/// The one table behind Messenger and its one- and two-parameter forms, and the checks they run
/// around each add, remove and broadcast.
/// </summary>
static public class MessengerInternal {
    static public Dictionary<string, Delegate> eventTable = new Dictionary<string, Delegate>();
    public const MessengerMode DEFAULT_MODE = MessengerMode.DONT_REQUIRE_LISTENER;

    static public void OnListenerAdding(string eventType, Delegate listenerBeingAdded) {
        CheckListener(eventType, listenerBeingAdded, "added");
    }

    // The handler may already be gone (e.g. it removed itself): the empty entry lets the caller's
    // subtraction run, and OnListenerRemoved drops it again.
    static public void OnListenerRemoving(string eventType, Delegate listenerBeingRemoved) {
        CheckListener(eventType, listenerBeingRemoved, "removed");
    }

    // Gives the event an empty entry if it has none; throws if its listeners are of another type.
    static void CheckListener(string eventType, Delegate listener, string action) {
        Delegate d;
        if (!eventTable.TryGetValue(eventType, out d)) {
            eventTable.Add(eventType, null);
        }
        else if (d != null && d.GetType() != listener.GetType()) {
            throw new ListenerException(string.Format("Event \"{0}\" has listeners of type {1}; a listener of type {2} can't be {3}.",
                eventType, d.GetType().Name, listener.GetType().Name, action));
        }
    }

    static public void OnListenerRemoved(string eventType) {
        Delegate d;
        if (eventTable.TryGetValue(eventType, out d) && d == null) {
            eventTable.Remove(eventType);
        }
    }

    static public void OnBroadcasting(string eventType, MessengerMode mode) {
        if (mode == MessengerMode.REQUIRE_LISTENER && !eventTable.ContainsKey(eventType)) {
            throw new BroadcastException(string.Format("Event \"{0}\" was broadcast with no listener.", eventType));
        }
    }

    static public BroadcastException CreateBroadcastSignatureException(string eventType) {
        return new BroadcastException(string.Format("Event \"{0}\" was broadcast with arguments that don't match its listeners' type {1}.",
            eventType, eventTable[eventType].GetType().Name));
    }
}

public class BroadcastException : Exception {
    public BroadcastException(string msg) : base(msg) {
    }
}

public class ListenerException : Exception {
    public ListenerException(string msg) : base(msg) {
    }
}
