// Stand-in for Rewired (Guavaman's input package; can't be had here): the game only imports its namespace.
namespace Rewired
{
    internal static class NamespacePlaceholder { }
}
