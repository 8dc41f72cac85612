/*
 * Extension methods that build changed copies of a Color by running a function over each channel
 * or over pairs of channels, setting one channel, or fixing alpha. The receiver is a struct passed
 * by value, so the caller's colour stays as it was.
 */
using System;
using System.Numerics;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using Vector2 = UnityEngine.Vector2;

public static class ColorExtensions
{
    public static Color ApplyOperationOnComponent(this Color that, Func<float, float> operation)
    {
        var resultColor = that;

        // Indices 0 to 3 are red, green, blue and alpha in Color's indexer, so alpha is
        // transformed too.
        for (var compIndex = 0; compIndex < 4; compIndex++)
        {
            resultColor[compIndex] = operation.Invoke(that[compIndex]);
        }

        return resultColor;
    }

    public static Color ApplyOperationComponentWise(this Color that, Color other, Func<float,float,float> operation)
    {
        var resultColor = that;

        for (var compIndex = 0; compIndex < 4; compIndex++)
        {
            resultColor[compIndex] = operation.Invoke(that[compIndex], other[compIndex]);
        }
        
        return resultColor;
    }
    
    public static Color MultiplyComponentWise(this Color that, Color other)
    {
        // Example: (1, 0.5, 0, 1) times (0.5, 0.5, 0.5, 1) gives (0.5, 0.25, 0, 1).
        return that.ApplyOperationComponentWise(other, (comp1, comp2) => comp1 * comp2);
    }

    public static Color SetComponent(this Color that, int compIndex, float value)
    {
        // Color's indexer throws for any index outside 0 to 3.
        that[compIndex] = value;
        return that;
    }
    
    public static Color SetComponent(this Color that, ColorComponent colorComp, float value)
    {
        that[(int) colorComp] = value;
        return that;
    }

    public static Color AsTransparent(this Color that)
    {
        that.a = 0f;
        return that;
    }

    public static Color AsOpaque(this Color that)
    {
        that.a = 1f;
        return that;
    }
}
