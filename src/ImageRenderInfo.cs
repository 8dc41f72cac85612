using UnityEngine;

/// <summary>
/// What SaveManager needs to render one result image: the canvas that renders it, the object cloned into
/// that canvas, the render texture read back, and the file's names.
/// </summary>
[System.Serializable]
public class ImageRenderInfo
{
    [Tooltip("The canvas rendering into the render texture.")] public Canvas Container;
    [Tooltip("The object cloned into the canvas before rendering.")] public GameObject ObjectToClone;
    [Tooltip("The render texture read back as the image.")] public RenderTexture RenderTexture;
    [Tooltip("Should transparent pixels be whitened?")] public bool WhiteBackground;
    public string EnglishName;
    public string FrenchName;
}
