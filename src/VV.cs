/*
 * Every Out overload, for one to ten object arguments, has an empty body, so a call does nothing
 * beyond evaluating its arguments at the call site.
 */
using UnityEngine;

/// <summary>
/// Each parameter is typed object, so any value can be passed, and value-type arguments are boxed
/// at the call site.
/// </summary>
public static class VV
{
    public static void Out(object o)
    {
    }

    public static void Out(object o1, object o2)
    {
    }

    public static void Out(object o1, object o2, object o3)
    {
    }

    public static void Out(object o1, object o2, object o3, object o4)
    {
    }

    public static void Out(object o1, object o2, object o3, object o4, object o5)
    {
    }

    public static void Out(object o1, object o2, object o3, object o4, object o5, object o6)
    {
    }

    public static void Out(object o1, object o2, object o3, object o4, object o5, object o6, object o7)
    {
    }

    public static void Out(object o1, object o2, object o3, object o4, object o5, object o6, object o7, object o8)
    {
    }

    public static void Out(object o1, object o2, object o3, object o4, object o5, object o6, object o7, object o8, object o9)
    {
    }

    public static void Out(object o1, object o2, object o3, object o4, object o5, object o6, object o7, object o8, object o9, object o10)
    {
    }
}
