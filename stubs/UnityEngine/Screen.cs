// Plain stand-in for the Unity engine (UnityEngine): Screen (a fixed 1280 x 720 screen). No part of the game.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width => 1280;
        public static int height => 720;
        public static bool lockCursor { get; set; }
    }
}
