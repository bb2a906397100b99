// Stand-in for Unity's editor API (UnityEditor, UnityEditor.Animations; can't be had here): the game imports
// these namespaces only inside #if UNITY_EDITOR, so they are declared and hold nothing.
namespace UnityEditor
{
    internal static class NamespacePlaceholder { }
}

namespace UnityEditor.Animations
{
    internal static class NamespacePlaceholder { }
}
