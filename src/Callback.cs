/*
 * Void delegate types taking zero to three generic arguments, plus a two-value listener-mode enum.
 */
using UnityEngine;

public delegate void Callback();
public delegate void Callback<T>(T arg1);
public delegate void Callback<T, U>(T arg1, U arg2);
public delegate void Callback<T, U, V>(T arg1, U arg2, V arg3);

public enum MessengerMode {
	DONT_REQUIRE_LISTENER, REQUIRE_LISTENER,
}
