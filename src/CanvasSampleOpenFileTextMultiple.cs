/*
 * Opens a native dialog that allows several files when the button is clicked, turns every chosen
 * path into a file URI, and loads the files one after another in a coroutine. Their texts are
 * joined in selection order with no separator and shown only after the last file has loaded.
 */
using SFB;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class CanvasSampleOpenFileTextMultiple : MonoBehaviour, IPointerDownHandler
{
    public Text output;

    public void OnPointerDown(PointerEventData eventData) { }

    private void Start()
    {
        var btn = GetComponent<Button>();
        btn.onClick.AddListener(OnClick);
    }

    private void OnClick()
    {
        // The final true enables picking more than one file.
        var paths = StandaloneFileBrowser.OpenFilePanel("Open File", "", "", true);
        if (paths.Length > 0)
        {
            List<String> urlList = new List<string>(paths.Length);
            for (int i = 0; i < paths.Length; ++i)
            {
                urlList.Add(new System.Uri(paths[i]).AbsoluteUri);
            }

            StartCoroutine(OutputRoutine(urlList.ToArray()));
        }
    }

    private IEnumerator OutputRoutine(string[] urlArr)
    {
        string outputText = "";
        for (int i = 0; i < urlArr.Length; ++i)
        {
            WWW loader = new WWW(urlArr[i]);
            yield return loader;

            // Picking two files holding "ab" and "cd" shows "abcd".
            outputText += loader.text;
        }

        output.text = outputText;
    }
}
