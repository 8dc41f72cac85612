/*
 * Extension methods for Color32: an exact four-channel equality test, and helpers that run one
 * byte function over the channels and return a changed copy, since Color32 is a struct passed by
 * value.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public static class Color32Utilities
{
    public static bool IsEquals(this Color32 that, Color32 other)
    {
        return that.r == other.r && that.g == other.g && that.b == other.b && that.a == other.a;
    }

    public static Color32 ApplyToRGB(this Color32 that, Func<byte, byte> byteOperation)
    {
        // Alpha is left as it was; ApplyToRGBA adds it.
        that.r = byteOperation.Invoke(that.r);
        that.g = byteOperation.Invoke(that.g);
        that.b = byteOperation.Invoke(that.b);
        return that;
    }

    public static Color32 ApplyToRGBA(this Color32 that, Func<byte, byte> byteOperation)
    {
        that = that.ApplyToRGB(byteOperation);
        that.a = byteOperation.Invoke(that.a);
        return that;
    }
}
