/*
 * Runs whole exercises and checks the results views: table, bar charts with norms, composites,
 * ellipses, statokinesigram, saved images and launcher output. The constructor points
 * UNITY_DATA_PATH, HOME and the current directory at a temporary folder, and Dispose restores HOME
 * and the directory. Any files the run saves therefore land in that folder, where the tests look
 * for them.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ResultsTests : SceneTest, IDisposable
{
    private readonly string _folder = Directory.CreateTempSubdirectory().FullName;
    private readonly string _home = Environment.GetEnvironmentVariable("HOME");
    private readonly string _directory = Directory.GetCurrentDirectory();

    public ResultsTests()
    {
        // A Pictures folder is created under the new HOME; the saved images are later found below
        // it.
        Environment.SetEnvironmentVariable("UNITY_DATA_PATH", Path.Combine(_folder, "Data"));
        Environment.SetEnvironmentVariable("HOME", _folder);
        Directory.CreateDirectory(Path.Combine(_folder, "Pictures"));
        Directory.SetCurrentDirectory(_folder);
    }

    public void Dispose()
    {
        // UNITY_DATA_PATH is unset rather than restored.
        Environment.SetEnvironmentVariable("UNITY_DATA_PATH", null);
        Environment.SetEnvironmentVariable("HOME", _home);
        Directory.SetCurrentDirectory(_directory);
    }

    /// <summary>
    /// Reads the first five bars of a chart.
    /// </summary>
    private static float[] Values(string chart) => Enumerable.Range(0, 5).Select(Get<BarChart>(chart).GetValueAt).ToArray();
    private static string[] Children(string name) => Find(name).transform.Cast<Transform>().Select(t => t.name).ToArray();
    /// <summary>
    /// An axis reads as its labels joined by spaces.
    /// </summary>
    private static string Axis(string chart) => string.Join(" ", Find(chart + "/LeftArea").transform.Cast<Transform>().Select(t => t.GetComponent<Text>().text));

    [Fact]
    public void EachDirectionFillsTheTableChartsCompositesAndFinallyTheEllipses()
    {
        // With the launcher: every image, the ellipses too once unlocked, goes to its folder as a hidden result.
        File.WriteAllText(Path.Combine(_folder, "gp.lock"), "");
        // From 80 up, the 70–79 norms.
        StartExercise("type Age 85", "click AutovalidationToggle");
        // The 85-year-old's reaction time norms are all 1.64.
        Assert.Equal(new[] { 1.64f, 1.64f, 1.64f, 1.64f, 1.64f }, Values("ReactionTimeNorm"));
        Assert.False(Get<Button>("ShowResultsButton").interactable);
        Run("click BeginButton");
        float[] fractions = { 0.8f, 0.9f, 0.8f, 0.9f, 0.8f, 0.9f, 0.8f, 0.9f };
        // The first four clockwise directions alternate 80 % and 90 %: Front, FrontRight, Right,
        // BackRight.
        for (int i = 0; i < 4; i++) Attempt(fractions[i]);
        Assert.Equal("80", TextOf("Row Right/Column MaxExcursion"));
        Assert.Matches(@"^\d+\.\d\d$", TextOf("Row Right/Column MeanVelocity"));
        // Bar index 2 is Right.
        Assert.Equal(80f, Get<BarChart>("MaxPointExcursion").GetValueAt(2), 0);
        // The chart's maximum is set to 90, the largest value so far.
        Assert.Equal(90f, Get<BarChart>("EndPointExcursion").maximumOverrideVal, 0);
        Assert.Matches(@"^\d+$", TextOf("CompositeMaxExcursionText Right"));
        // Right's composite weighs its diagonals sin 45° each against its own 1.
        float[] max = Enumerable.Range(1, 3).Select(Get<BarChart>("MaxPointExcursion").GetValueAt).ToArray();
        float w = MathF.Sin(MathF.PI / 4);
        // Here FrontRight and BackRight are 90 and Right 80. That gives (0.707 × 90 + 80 + 0.707 ×
        // 90) / 2.414 ≈ 85.86.
        Assert.Equal((w * max[0] + max[1] + w * max[2]) / (2 * w + 1), Get<BarChart>("MaxPointExcursionComposite").GetValueAt(2), 2);
        // Front has no composite yet.
        Assert.Equal("-", TextOf("CompositeMaxExcursionText Front"));
        Assert.True(Get<Button>("ShowResultsButton").interactable);
        // The ellipses tab stays locked until all eight directions are done.
        Assert.True(Get<ToggleLock>("EllipsesTab").Toggled);

        for (int i = 4; i < 8; i++) Attempt(fractions[i]);
        Assert.True(WaitFor(() => TextOf("StateStatus") == "TEST COMPLETE", 1));
        Assert.Matches(@"^\d+$", TextOf("CompositeMaxExcursionText Mean"));
        Assert.Equal(361, Get<LineRenderer>("PatientEllipse").positionCount);
        Assert.False(Get<ToggleLock>("EllipsesTab").Toggled);
        Assert.True(Get<Toggle>("EllipsesTab").interactable);
        // Reaction times under the norm, excursions over it.
        Run("click CompositesTab");
        Assert.True(Active("Composites") && !Active("Graphs"));
        Assert.All(Children("ReactionTimeComposite/CenterArea").Where(n => n.Contains("Norm")), n => Assert.Equal("BelowNormBarPrefab(Clone)", n));
        Assert.All(Children("MaxPointExcursionComposite/CenterArea").Where(n => n.Contains("Norm")), n => Assert.Equal("AboveNormBarPrefab(Clone)", n));
        // A composite axis of 0 to 100 in steps of 20.
        Assert.Equal("0.0 20.0 40.0 60.0 80.0 100.0", Axis("DirectionalControlComposite"));

        Run("click Button Back");
        // Choosing Back shows only Back's traces; AllButton shows every direction.
        Assert.True(Active("BeforeSpawnRenderer Back") && Active("AfterSpawnRenderer Back") && !Active("AfterSpawnRenderer Front"));
        Assert.True(Get<LineRenderer>("AfterSpawnRenderer Back").positionCount > 100);
        Run("click AllButton");
        Assert.True(Active("AfterSpawnRenderer Front") && Active("AfterSpawnRenderer Back"));

        // Leaving the tab before its render ends puts the patient back, and the next showing renders.
        Run("click StatokinesigramTab", "click TableTab");
        Assert.True(Active("Patient"));
        Run("click StatokinesigramTab", "wait 0.1");
        Texture snapshot = Get<RawImage>("TextureContainer").texture;
        Assert.Equal(512, snapshot.width);
        // Redoing Left changes the results, so showing them again gives a new snapshot texture.
        Run("click Button Left", "click RedoButton");
        Attempt(0.5f);
        Run("click ShowResultsButton", "wait 0.1");
        Assert.NotSame(snapshot, Get<RawImage>("TextureContainer").texture);

        Run("quit");
        Assert.True(Application.hasQuit);
        string[] images = Directory.GetFiles(Path.Combine(_folder, "C:", "Users", Environment.UserName, "AppData", "LocalLow", "Solvira", "GPData", "Images"));
        // Five images are expected, and the launcher output lists exactly their file names, with
        // the ellipses image marked hidden.
        Assert.Equal(5, images.Length);
        JToken results = JArray.Parse(File.ReadAllText(CommunicationManagerHandler.OutputFile))[0]["Parameters"];
        Assert.Equal(images.Select(Path.GetFileName).OrderBy(f => f), results.Select(p => (string)p["Value"]).OrderBy(f => f));
        Assert.Contains(results, p => (string)p["Name"]["English"] == "Ellipses" && !(bool)p["Visible"]);
    }

    [Fact]
    public void TheChartAxisRoundsUpToWholeSteps()
    {
        Player.Load("exercise");
        // A bar of 8.5 rounds the axis up to 10 in steps of 2.
        Get<BarChart>("MaxPointExcursion").SetValueAt(3, 8.5f);
        Assert.Equal("0.0 2.0 4.0 6.0 8.0 10.0", Axis("MaxPointExcursion"));
    }

    [Fact]
    public void QuittingSavesTheResultImagesOnceAndPutsTheMovesViewBack()
    {
        StartExercise();
        Run("click BeginButton");
        Attempt();
        Run("click ValidateButton", "click Button Front");
        var output = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(output);
        // Output is captured across Escape and quit to check that the save message is printed
        // once.
        Run("key Escape", "quit");
        Console.SetOut(console);
        Assert.True(Application.hasQuit);
        Assert.Single(output.ToString().Split('\n'), l => l.StartsWith("Results images saved"));

        string[] files = Directory.GetFiles(Path.Combine(_folder, "Pictures", "Solvira", "Images LOS"), "*.png", SearchOption.AllDirectories).Select(Path.GetFileName).ToArray();
        // The third '_'-separated part of each file name is the view it shows.
        Assert.Equal(new[] { "Composite graphs", "Graphs", "LOS area", "Tabular" }, files.Select(f => Path.GetFileNameWithoutExtension(f).Split('_')[2]).OrderBy(f => f));
        // After quitting, the circle buttons are back on direction 0.
        Assert.Equal(0, Get<CircleButtons>("CircleButtons").direction);
    }
}
