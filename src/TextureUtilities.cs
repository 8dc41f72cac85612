using System;

using UnityEngine;

public static class TextureUtilities
{
    /// <summary>
    /// Reads the render texture into a new Texture2D on the CPU. The previously active render
    /// texture is restored afterwards.
    /// </summary>
    public static Texture2D ExtractTexture2DFromRenderTexture(RenderTexture renderTexture)
    {
        RenderTexture lastActive = RenderTexture.active;
        RenderTexture.active = renderTexture;

        Texture2D result = new Texture2D(renderTexture.width, renderTexture.height);
        result.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
        result.Apply();

        RenderTexture.active = lastActive;

        return result;
    }

    /// <summary>
    /// The pixels are changed in place, uploaded to the GPU with Apply, and the same texture is
    /// returned.
    /// </summary>
    public static Texture2D ApplyPixelOperation(this Texture2D that, Func<Color32, Color32> pixelOperation)
    {
        Color32[] pixels32 = that.GetPixels32();
        for (int i = 0; i < pixels32.Length; i++)
        {
            pixels32[i] = pixelOperation(pixels32[i]);
        }

        that.SetPixels32(pixels32);
        that.Apply();

        return that;
    }
}
