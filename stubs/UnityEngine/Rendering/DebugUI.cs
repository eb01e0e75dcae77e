// Stand-in for UnityEngine.Rendering's DebugUI: only the target of a `using static` line; nothing of it is used.
namespace UnityEngine.Rendering
{
    public static class DebugUI
    {
    }
}
