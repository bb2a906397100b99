// Stand-in for xNode (Siccity's node-graph package; can't be had here): the [NodeEnum] attribute the game puts
// on enum fields, and the XNode namespace the game imports without naming anything in it.
using System;

[AttributeUsage(AttributeTargets.Field)]
public class NodeEnumAttribute : Attribute { }

namespace XNode
{
    internal static class NamespacePlaceholder { }
}
