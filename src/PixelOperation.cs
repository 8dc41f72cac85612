/*
 * Per-pixel Color32 transforms: a predicate-based replace, opaque white in place of fully
 * transparent pixels, a blend toward white in proportion to transparency, and forced full opacity.
 */
using System;
using UnityEngine;

public static class PixelOperation {

    public static Color32 Replace(Color32 src, Func<Color32, bool> search, Color32 replacement) 
    {
        return search(src) ? replacement : src;
    }

    public static Color32 ReplaceTransparentsPixelsByWhite(Color32 src)
    {
        return Replace(src, (pixel) => pixel.a == 0, Color.white);
    }

    public static Color32 WhitenTransparency(Color32 src)
    {
        float alpha = src.a / 255.0f;
        // Example: alpha 64 gives about 0.25, so the colour moves about 75% of the way to white
        // before alpha is set to 255.
        src = Color32.Lerp(src, new Color32(255, 255, 255, 255), 1f - alpha);
        src.a = 255;
        return src;
    }

    public static Color32 RemoveTransparency(Color32 src)
    {
        src.a = 255;
        return src;
    }
}
