/*
 * Declares a single-use class attribute with a settable Name, and a static, shared name-to-Type
 * dictionary that starts empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
public class ComponentIdentifierAttribute : System.Attribute
{
    public string Name { get; set; }

    public ComponentIdentifierAttribute()
    { }
}

public static class ComponentCache
{
    public static Dictionary<string, Type> Registrations = new Dictionary<string, Type>();
}
