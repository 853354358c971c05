/*
 * Routes string-named events to delegates kept in one dictionary, MessengerInternal.eventTable,
 * which the zero-, one- and two-argument classes all reference. Adding and removing combine or
 * strip a handler on the entry for the event name. MessengerInternal hooks run before each change
 * and after each removal. Broadcasting looks the name up, casts the stored delegate to the
 * caller's signature and invokes it. Since every arity shares the table, one event name must keep
 * one signature: a mismatched cast throws in AddListener, RemoveListener and Broadcast.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using UnityEngine;
#endregion

static public class Messenger {
    /// <summary>
    /// Holds a reference to the shared table rather than a table of its own, so Messenger,
    /// Messenger&lt;T&gt; and Messenger&lt;T, U&gt; all see the same entries.
    /// </summary>
    static Dictionary<string, Delegate> eventTable = MessengerInternal.eventTable;

    //No parameters
    static public void AddListener(string eventType, Callback handler) {
        MessengerInternal.OnListenerAdding(eventType, handler);
        // The indexer read throws if the name has no entry, so the entry must exist once the hook
        // above returns. Combining onto a null value yields just handler, and adding the same
        // handler twice makes it run twice.
        eventTable[eventType] = (Callback)eventTable[eventType] + handler;
    }

    static public void RemoveListener(string eventType, Callback handler) {
        MessengerInternal.OnListenerRemoving(eventType, handler);
        // Subtraction removes the last matching occurrence of handler. If it was the only one, the
        // stored value becomes null; a handler that is not present leaves the value unchanged.
        eventTable[eventType] = (Callback)eventTable[eventType] - handler;
        MessengerInternal.OnListenerRemoved(eventType);
    }

    static public void Broadcast(string eventType) {
        Broadcast(eventType, MessengerInternal.DEFAULT_MODE);
    }

    static public void Broadcast(string eventType, MessengerMode mode) {
        MessengerInternal.OnBroadcasting(eventType, mode);
        Delegate d;
        // A name with no entry is silently ignored, so broadcasting before anyone has subscribed
        // is not an error.
        if (eventTable.TryGetValue(eventType, out d)) {
            // A present entry whose delegate is not exactly Callback, including a null value,
            // reaches the throw below.
            Callback callback = d as Callback;

            if (callback != null) {
                // Handlers run in the order they were added, and an exception in one stops the
                // rest.
                callback();
            }
            else {
                throw MessengerInternal.CreateBroadcastSignatureException(eventType);
            }
        }
    }
}

// One parameter
static public class Messenger<T> {
    static Dictionary<string, Delegate> eventTable = MessengerInternal.eventTable;

    static public void AddListener(string eventType, Callback<T> handler) {
        MessengerInternal.OnListenerAdding(eventType, handler);
        eventTable[eventType] = (Callback<T>)eventTable[eventType] + handler;
    }

    static public void RemoveListener(string eventType, Callback<T> handler) {
        MessengerInternal.OnListenerRemoving(eventType, handler);
        eventTable[eventType] = (Callback<T>)eventTable[eventType] - handler;
        MessengerInternal.OnListenerRemoved(eventType);
    }

    static public void Broadcast(string eventType, T arg1) {
        Broadcast(eventType, arg1, MessengerInternal.DEFAULT_MODE);
    }

    static public void Broadcast(string eventType, T arg1, MessengerMode mode) {
        MessengerInternal.OnBroadcasting(eventType, mode);
        Delegate d;
        if (eventTable.TryGetValue(eventType, out d)) {
            Callback<T> callback = d as Callback<T>;

            if (callback != null) {
                callback(arg1);
            }
            else {
                throw MessengerInternal.CreateBroadcastSignatureException(eventType);
            }
        }
    }
}

// Two parameters
static public class Messenger<T, U> {
    static Dictionary<string, Delegate> eventTable = MessengerInternal.eventTable;

    static public void AddListener(string eventType, Callback<T, U> handler) {
        MessengerInternal.OnListenerAdding(eventType, handler);
        eventTable[eventType] = (Callback<T, U>)eventTable[eventType] + handler;
    }

    static public void RemoveListener(string eventType, Callback<T, U> handler) {
        MessengerInternal.OnListenerRemoving(eventType, handler);
        eventTable[eventType] = (Callback<T, U>)eventTable[eventType] - handler;
        MessengerInternal.OnListenerRemoved(eventType);
    }

    static public void Broadcast(string eventType, T arg1, U arg2) {
        Broadcast(eventType, arg1, arg2, MessengerInternal.DEFAULT_MODE);
    }

    static public void Broadcast(string eventType, T arg1, U arg2, MessengerMode mode) {
        MessengerInternal.OnBroadcasting(eventType, mode);
        Delegate d;
        if (eventTable.TryGetValue(eventType, out d)) {
            Callback<T, U> callback = d as Callback<T, U>;

            if (callback != null) {
                callback(arg1, arg2);
            }
            else {
                throw MessengerInternal.CreateBroadcastSignatureException(eventType);
            }
        }
    }
}
