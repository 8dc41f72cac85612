/*
 * Opens a native file dialog filtered to PNG when the button is clicked, then loads the first
 * chosen file in a coroutine and shows it in the RawImage, releasing the texture it replaces.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;
using SFB;

[RequireComponent(typeof(Button))]
public class CanvasSampleOpenFileImage : MonoBehaviour, IPointerDownHandler
{
    public RawImage output;

    public void OnPointerDown(PointerEventData eventData) {}

    private void Start()
    {
        var btn = GetComponent<Button>();
        btn.onClick.AddListener(OnClick);
    }

    private void OnClick()
    {
        var paths = StandaloneFileBrowser.OpenFilePanel("Title", "", ".png", false);
        if (paths.Length > 0)
        {
            // The local path is turned into an absolute file URI because WWW loads by URL.
            StartCoroutine(OutputRoutine(new System.Uri(paths[0]).AbsoluteUri));
        }
    }

    private IEnumerator OutputRoutine(string url)
    {
        using (WWW loader = new WWW(url))
        {
            yield return loader;
            // The texture loaded before is replaced, so it is released.
            Destroy(output.texture);
            output.texture = loader.texture;
        }
    }
}
