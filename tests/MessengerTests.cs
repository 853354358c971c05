/*
 * Exercises Messenger and its one- and two-argument generic forms. It checks the order and removal
 * of listeners, and that a name's entry leaves MessengerInternal.eventTable when its last listener
 * goes. It also checks the exceptions for a required but missing listener and for mismatched
 * signatures.
 */
using System.Collections.Generic;
using Xunit;

public class MessengerTests : GameTest {
	[Fact]
	public void ListenersRunInOrderAddedUntilRemoved() {
		var heard = new List<string>();
		Callback first = () => heard.Add("first");
		Callback<string, int> pair = (s, n) => heard.Add(s + n);
		Messenger.AddListener("Ping", first);
		Messenger.AddListener("Ping", () => heard.Add("second"));
		Messenger<int>.AddListener("Count", n => heard.Add("count" + n));
		Messenger<string, int>.AddListener("Pair", pair);
		Messenger.Broadcast("Ping");
		Messenger<int>.Broadcast("Count", 3);
		Messenger<string, int>.Broadcast("Pair", "pair", 2);
		Messenger.RemoveListener("Ping", first);
		Messenger<string, int>.RemoveListener("Pair", pair);
		Messenger.Broadcast("Ping");
		Messenger<string, int>.Broadcast("Pair", "pair", 2);
		// The second Ping broadcast reaches only the lambda, and the removed Pair handler stays
		// silent.
		Assert.Equal(new[] { "first", "second", "count3", "pair2", "second" }, heard);
	}

	[Fact]
	public void AGoneHandlerCanBeRemovedAgainAndAnEmptiedNameGoes() {
		Callback c = () => { };
		Messenger.AddListener("Once", c);
		Messenger.RemoveListener("Once", c);
		// The second removal finds nothing and must not throw.
		Messenger.RemoveListener("Once", c);
		Assert.False(MessengerInternal.eventTable.ContainsKey("Once"));
		Assert.Throws<BroadcastException>(() => Messenger.Broadcast("Once", MessengerMode.REQUIRE_LISTENER));
		// Once empty, the name may take another signature.
		Messenger<int>.AddListener("Once", n => { });
		Messenger<int>.Broadcast("Once", 1, MessengerMode.REQUIRE_LISTENER);
	}

	[Fact]
	public void ListenersAreRequiredOnlyWhenAskedAndSignaturesMustMatch() {
		// Without REQUIRE_LISTENER, broadcasting a name nobody listens to is ignored.
		Messenger.Broadcast("Nobody");
		Assert.Throws<BroadcastException>(() => Messenger.Broadcast("Nobody", MessengerMode.REQUIRE_LISTENER));
		Messenger.AddListener("Ping", () => { });
		// A name is bound to the signature of its first listener. Adding, removing or broadcasting
		// with another signature throws, even in the default mode.
		Assert.Throws<ListenerException>(() => Messenger<int>.AddListener("Ping", n => { }));
		Assert.Throws<ListenerException>(() => Messenger<int>.RemoveListener("Ping", n => { }));
		Assert.Throws<BroadcastException>(() => Messenger<int>.Broadcast("Ping", 1));
		Assert.Throws<BroadcastException>(() => Messenger<int, int>.Broadcast("Ping", 1, 2));
		Messenger<int>.AddListener("Count", n => { });
		Assert.Throws<BroadcastException>(() => Messenger.Broadcast("Count"));
	}
}
