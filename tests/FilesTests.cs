/*
 * Tests the file dialog scene, with each dialog reading its answer from standard input. Files are
 * written to and read from a temporary folder created per test instance.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FilesTests : SceneTest
{
    /// <summary>
    /// xUnit creates a new instance for each test, so each test gets its own empty folder.
    /// </summary>
    private readonly string _folder = Directory.CreateTempSubdirectory().FullName;

    /// <summary>Clicks the button, answering its file dialog with that line.</summary>
    private static void Choose(string button, string answer)
    {
        // The saved reader is put back after one frame, which lets the click's dialog read the
        // answer line first.
        TextReader input = Console.In;
        Console.SetIn(new StringReader(answer + "\n"));
        Run("click " + button);
        Player.Frame();
        Console.SetIn(input);
    }

    [Fact]
    public void TheDialogsOpenAndSaveTheChosenFiles()
    {
        Run("load files");
        string a = Path.Combine(_folder, "a.txt"), b = Path.Combine(_folder, "b.txt");
        File.WriteAllText(a, "first ");
        File.WriteAllText(b, "second");
        Choose("OpenFileText", a);
        Assert.Equal("first ", TextOf("OpenFileText Output"));
        // Several files are given on one line separated by ';'.
        Choose("OpenFileTextMultiple", a + ";" + b);
        Assert.Equal("first second", TextOf("OpenFileTextMultiple Output"));

        string image = Path.Combine(_folder, "red.png");
        Choose("SaveFileImage", image);
        Choose("OpenFileImage", image);
        Texture texture = Get<RawImage>("OpenFileImage Output").texture;
        Assert.Equal((100, 100), (texture.width, texture.height));
        Assert.Equal(Color.red, ((Texture2D)texture).GetPixel(10, 10));

        string text = Path.Combine(_folder, "saved.txt");
        Choose("SaveFileText", text);
        Assert.Equal("Example text created by StandaloneFileBrowser", File.ReadAllText(text));
    }

    [Fact]
    public void ACancelledDialogChangesNothing()
    {
        Run("load files");
        // An empty line cancels: no output text and no file written.
        Choose("OpenFileText", "");
        Choose("SaveFileText", "");
        Assert.Equal("", TextOf("OpenFileText Output"));
        Assert.Empty(Directory.GetFiles(_folder));
    }
}
