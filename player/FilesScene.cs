/*
 * Builds a canvas with five sample buttons. Each button gets its sample component and, through the
 * output field, the object where that sample shows its result: a RawImage for the opened image and
 * a text label for the other four.
 */
using UnityEngine;
using UnityEngine.UI;
using static SceneBuilder;

/// <summary>The file-dialog samples: five buttons, each with its output.</summary>
public static class FilesScene
{
    public static void Build()
    {
        Transform canvas = Node("Canvas").transform;
        Add<Canvas>(canvas.gameObject);
        Add<CanvasSampleOpenFileImage>(Button("OpenFileImage", canvas, "Open image").gameObject).output = Add<RawImage>(Node("OpenFileImage Output", canvas));
        Add<CanvasSampleOpenFileText>(Button("OpenFileText", canvas, "Open text").gameObject).output = Label("OpenFileText Output", canvas);
        Add<CanvasSampleOpenFileTextMultiple>(Button("OpenFileTextMultiple", canvas, "Open texts").gameObject).output = Label("OpenFileTextMultiple Output", canvas);
        Add<CanvasSampleSaveFileImage>(Button("SaveFileImage", canvas, "Save image").gameObject).output = Label("SaveFileImage Output", canvas);
        Add<CanvasSampleSaveFileText>(Button("SaveFileText", canvas, "Save text").gameObject).output = Label("SaveFileText Output", canvas);
    }
}
