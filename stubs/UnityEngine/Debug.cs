// Stand-in for UnityEngine.Debug (Unity can't be had here): logs go to StandInHost.Log (Console.WriteLine by
// default), prefixed with their level; DrawLine/DrawRay draw nothing.
namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => StandInHost.Log?.Invoke(message?.ToString() ?? "Null");
        public static void LogWarning(object message) => StandInHost.Log?.Invoke("Warning: " + (message?.ToString() ?? "Null"));
        public static void LogError(object message) => StandInHost.Log?.Invoke("Error: " + (message?.ToString() ?? "Null"));
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }
}
