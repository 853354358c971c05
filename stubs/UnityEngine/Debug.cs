// Plain stand-in for the Unity engine (UnityEngine): Debug (log lines go to Engine.log; drawing is a no-op). No part of the game.
namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Engine.log.Add(message == null ? "Null" : message.ToString());
        public static void LogError(object message) => Log(message);

        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }
}
