/*
 * Tests the menu scene: typed age and height, direction order toggles, the ghost order dropdown,
 * the partial test's direction selection, tooltips and the logo. Orders reads the eight order
 * labels at once. The autostart test runs the player as a separate dotnet process, feeds it
 * commands on standard input and checks its printed output.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : SceneTest
{
    /// <summary>
    /// The clockwise order, matching the OrderText indices 0 to 7.
    /// </summary>
    private static readonly string[] Directions = { "Front", "FrontRight", "Right", "BackRight", "Back", "BackLeft", "Left", "FrontLeft" };
    /// <summary>
    /// Joining with spaces makes an unchecked direction's empty label show as a double space.
    /// </summary>
    private static string Orders() => string.Join(" ", Enumerable.Range(0, 8).Select(i => TextOf("OrderText " + i)));
    private static bool On(string name) => Get<CustomToggle>(name).IsToggled;

    [Fact]
    public void TheMenuSetsTheTestUp()
    {
        Run("type Age 45", "type Taille 172");
        Assert.Equal(45, Variables.age);
        Assert.Equal(172, Variables.PatientHeight);
        Assert.Equal("1 2 3 4 5 6 7 8", Orders());

        Run("click CounterclockwiseToggle");
        Assert.False(On("ClockwiseToggle"));
        Assert.Equal(OrderMode.OrderedCCW, Variables.OrderMode);
        Assert.Equal("1 8 7 6 5 4 3 2", Orders());
        // The dropdown and toggles are kept in step: 0 is clockwise, 1 counterclockwise, 2 random.
        Assert.Equal(1, Get<Dropdown>("GhostOrderDropdown").value);

        Run("click RandomButton");
        Assert.False(On("ClockwiseToggle") || On("CounterclockwiseToggle"));
        Assert.Equal(2, Get<Dropdown>("GhostOrderDropdown").value);
        // A random order is still a permutation of 0 to 7.
        Assert.Equal(Enumerable.Range(0, 8), Variables.ObjectiveOrder.Select(o => o.Value).OrderBy(o => o));

        Get<Dropdown>("GhostOrderDropdown").value = 0;
        Assert.True(On("ClockwiseToggle"));
        Assert.Equal("1 2 3 4 5 6 7 8", Orders());
    }

    [Fact]
    public void ThePartialTestRenumbersTheCheckedDirections()
    {
        // Outside the partial test the direction toggles are disabled, and a click leaves Front
        // on.
        Assert.True(Get<CustomToggle>("Direction Front").Disabled);
        Run("click Direction Front");
        Assert.True(On("Direction Front"));

        Run("click PartialTestToggle", "click Direction Front", "click Direction Right");
        Assert.Equal(" 1  2 3 4 5 6", Orders());
        Assert.False(Get<Toggle>("GhostToggle Front").isOn);
        // Unchecked directions get a null order; the rest are numbered from 0 in clockwise order.
        Assert.Equal(new int?[] { null, 0, null, 1, 2, 3, 4, 5 }, Variables.ObjectiveOrder);

        Run("click CounterclockwiseToggle");
        Assert.Equal(" 6  5 4 3 2 1", Orders());

        // ToList takes the checked directions before the clicks change them.
        foreach (string direction in Directions.Where(d => On("Direction " + d)).ToList())
            Run("click Direction " + direction);
        // Start is disabled with no direction checked and enabled again by one.
        Assert.False(Get<Button>("StartButton").interactable);
        Run("click Direction Back");
        Assert.True(Get<Button>("StartButton").interactable);

        // Unchecking the partial test puts every direction back, and checking it again the choice.
        Run("click PartialTestToggle");
        // With the partial test off every direction is numbered again, still counterclockwise.
        Assert.Equal("1 8 7 6 5 4 3 2", Orders());
        Get<DirectionSelector>("DirectionSelector").Disabled = true;
        Run("click PartialTestToggle");
        // Turning the partial test back on restores the earlier choice, Back alone.
        Assert.Equal("Back", Directions.Single(d => On("Direction " + d)));
    }

    [Fact]
    public void WithoutAutostartNothingIsClickedAndTheImageIsHidden()
    {
        Player.Wait(0.5f);
        Assert.Equal("menu", Player.CurrentScene);
        Assert.False(Get<Image>("AutoStartImage").enabled);
    }

    [Fact]
    public void AutostartClicksTheMenuAndTheBeginButtonsWithTheLauncherSettings()
    {
        // The launcher settings file is written where the process will run, its working directory.
        string folder = Directory.CreateTempSubdirectory().FullName;
        File.WriteAllText(Path.Combine(folder, "CommunicationInput.json"),
            "{\"GhostToggle Back\": false, \"GhostToggle Left\": false, \"GhostOrderDropdown\": 1, \"Age\": \"75\", \"Taille\": \"160\"}");
        // The test assembly itself is launched as the player, with the autostart argument.
        var start = new ProcessStartInfo("dotnet", $"\"{typeof(Player).Assembly.Location}\" autostart")
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false, WorkingDirectory = folder,
        };
        using Process player = Process.Start(start);
        // The menu after its first frame, before the autostart click.
        foreach (string command in new[] { "show PartialTestToggle", "show OrderText 4", "show OrderText 7", "wait 0.5", "show BeginButton",
            "platform 7.2 7.2 12.8 12.8 7.2 7.2 12.8 12.8", "wait 2.8", "show HeightText", "show ReactionTimeNorm" })
            player.StandardInput.WriteLine(command);
        // Closing input ends the command list, so the player can finish and ReadToEnd returns.
        player.StandardInput.Close();
        string output = player.StandardOutput.ReadToEnd();
        player.WaitForExit();
        // The whole output is the failure message, to show what the player printed.
        Assert.True(output.Contains("[GPV3] Menu : AutoStart triggered"), output);
        Assert.Contains("Scene 'exercise' loaded.", output);
        Assert.Contains("[GPV3] Exercice : AutoStart triggered", output);
        Assert.Contains("BeginButton: color=#FFFFFFFF, interactable=False", output);
        // Back and Left off, the order counterclockwise (FrontLeft second), 75 years and 160 cm.
        Assert.Contains("PartialTestToggle: color=#FFFFFFFF, isOn=True", output);
        // Back, at index 4, is off and gets no label; FrontLeft, at index 7, comes second
        // counterclockwise.
        Assert.Contains("OrderText 4: text=\"\"", output);
        Assert.Contains("OrderText 7: text=\"2\"", output);
        Assert.Contains("HeightText: text=\"160 cm\"", output);
        // A 75-year-old gets norm values of 1.64.
        Assert.Contains("ReactionTimeNorm: values=[1.64 1.64", output);
    }

    [Fact]
    public void TooltipsTogglesAndTheLogoReactToThePointerAndTime()
    {
        Run("hover PartialTestInfo");
        Assert.True(Active("Tooltip"));
        Run("leave PartialTestInfo");
        Assert.False(Active("Tooltip"));

        Run("click PartialTestToggle", "wait 0.3");
        // Colors are compared as Color32, at byte precision.
        Color32 before = Get<Image>("Direction Back/ToggleBackground").color;
        Run("hover Direction Back", "wait 0.3");
        Assert.NotEqual(before, (Color32)Get<Image>("Direction Back/ToggleBackground").color);
        Run("leave Direction Back", "wait 0.3");
        Assert.Equal(before, (Color32)Get<Image>("Direction Back/ToggleBackground").color);

        Player.Load("menu");
        Player.Frame();
        Assert.True(Find("Logo").transform.localScale.x < 0.1f);
        // The logo is checked after a real 3.2 s sleep rather than a Player wait, so the growth
        // expected here follows wall-clock time.
        System.Threading.Thread.Sleep(3200);
        Player.Frame();
        Assert.InRange(Find("Logo").transform.localScale.x, 0.95f, 1f);
    }
}
