/*
 * Holds the event-name strings shared by Messenger listeners and broadcasters, and a listener only
 * fires when both sides pass the same string, such as KEY_FOUND.
 */
using UnityEngine;
//holds the names for each Callback to be used to call specific members

public class ListenerNames{
	/// <summary>
	/// These are static but not const or readonly, so assigning one at runtime changes the name
	/// used by every later AddListener or Broadcast.
	/// </summary>
	public static string CINEMATIC_STARTING = "CinematicStarting";
	public static string CINEMATIC_ENDING = "CinematicEnding";
	public static string KEY_FOUND = "KeyFound";

	public static string PAGEFLIP_RIGHT = "RightFlippedUp";
	public static string PAGEFLIP_LEFT = "LeftFlippedUp";
	public static string PAGEFLIP_RIGHTDOWN = "RightFlippedDown";
	public static string PAGEFLIP_LEFTDOWN = "LeftFlippedDown";
	public static string TRANSITION_IN = "TransitionIn";
	public static string TRANSITION_COMPLETE = "TransitionComplete";
	public static string TRANSITION_OUT = "TransitionOut";
	public static string USING_INTERACTIVE = "UsingInteractive";
}
