/*
 * Builds a 100 by 100 solid red PNG once in Awake and, when the button is clicked, writes those
 * bytes to the path chosen in a native save dialog that suggests sample.png.
 */
using System.IO;
using SFB;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class CanvasSampleSaveFileImage : MonoBehaviour, IPointerDownHandler
{
    public Text output;
    private byte[] _textureBytes;

    private void Awake()
    {
        var texWidth = 100;
        var texHeight = 100;
        var texture = new Texture2D(texWidth, texHeight, TextureFormat.RGB24, false);
        for (var i = 0; i < texWidth; i++)
        {
            for (var j = 0; j < texHeight; j++)
            {
                texture.SetPixel(i, j, Color.red);
            }
        }
        texture.Apply();

        _textureBytes = texture.EncodeToPNG();
        // Only the encoded bytes are needed afterwards, so the texture is destroyed at once to
        // free it.
        Destroy(texture);
    }

    public void OnPointerDown(PointerEventData eventData) { }

    private void Start()
    {
        var btn = GetComponent<Button>();
        btn.onClick.AddListener(OnClick);
    }

    public void OnClick()
    {
        var path = StandaloneFileBrowser.SaveFilePanel("Title", "", "sample", "png");
        // When the dialog returns a null or empty path, nothing is written.
        if (!string.IsNullOrEmpty(path))
        {
            File.WriteAllBytes(path, _textureBytes);
        }
    }
}
