using System;
using System.Collections.Generic;
using System.Linq;
using SolviraDevelopment.PlatformPackage.StaticVR;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Runs the scenes as the player builds them: commands and frames through the engine stand-in, with the
/// platforms fed with weights that lean the patient where a test wants it.
/// </summary>
public abstract class SceneTest
{
    protected SceneTest()
    {
        Variables.OrderMode = OrderMode.OrderedCW;
        Variables.ObjectiveOrder = new int?[] { 0, 1, 2, 3, 4, 5, 6, 7 };
        Variables.Records.Clear();
        Variables.Autovalidate = false;
        Variables.ManualReactionTimeSelection = false;
        Variables.age = -1;
        Variables.PatientHeight = 180;
        StaticVR_Manager.Input.Disconnect();
        I2.Loc.LocalizationManager.CurrentLanguage = "English";
        Application.Reset();
        Player.Load("menu");
        Player.Frame();
    }

    protected static void Run(params string[] commands)
    {
        foreach (string command in commands) Player.Execute(command);
    }

    protected static GameObject Find(string name) => Player.FindAny(name) ?? throw new ArgumentException("No object named " + name);
    protected static T Get<T>(string name) => Find(name).GetComponent<T>();
    protected static string TextOf(string name) => Get<Text>(name).text;
    protected static bool Active(string name) => Find(name).activeInHierarchy;

    /// <summary>Runs frames until the condition holds; false when it still does not after that long.</summary>
    protected static bool WaitFor(Func<bool> condition, float seconds = 10)
    {
        for (int i = 0; i < seconds * 60 && !condition(); i++) Player.Frame();
        return condition();
    }

    /// <summary>The eight weights (40 a platform) that put the patient at that position of the LOS area.</summary>
    protected static float[] Weights(Vector2 position, float total = 80)
    {
        float lever = Variables.PatientHeight * 0.5527f;
        float dx = Mathf.Sin(position.x * Variables.MaxTheoryReachable * Mathf.Deg2Rad) * lever;
        float dy = Mathf.Sin(position.y * Variables.MaxTheoryReachable * Mathf.Deg2Rad) * lever - 0.14f * PlatformDimensions.singleSensorsCenters.y;
        float share = PlatformDimensions.singleSensorsCenters.x / PlatformDimensions.sensorArea.x;
        float x = (dx / PlatformDimensions.sensorArea.x + 0.5f - (1 - share) / 2) / share;
        float y = dy / PlatformDimensions.sensorArea.y + 0.5f;
        float side = total / 2;
        float[] platform = { side * (1 - x) * y, side * x * y, side * (1 - x) * (1 - y), side * x * (1 - y) };
        return platform.Concat(platform).ToArray();
    }

    protected static void Lean(Vector2 position, float total = 80)
    {
        StaticVR_Manager.Input.Feed(Weights(position, total));
        Player.Frame();
    }

    protected static Vector2 ObjectivePosition(string direction) => Find("Objective " + direction).transform.localPosition;

    /// <summary>From the menu (after the given commands) to the exercise scene, the patient set up on the platforms.</summary>
    protected static void StartExercise(params string[] menuCommands)
    {
        Run(menuCommands);
        Run("click StartButton");
        Assert.Equal("exercise", Player.CurrentScene);
        Lean(Vector2.zero);
        Assert.True(WaitFor(() => !Active("PlacePatient/Root") && Get<Animator>("PlacePatient/Root/TickAnimator").GetBool("Ticked"), 5));
        Player.Wait(2.5f);
    }

    /// <summary>Waits for the objective, leans to the given fraction of it after the delay, holds, and waits for the attempt's end.</summary>
    protected static string Attempt(float fraction = 0.8f, float delay = 0.5f)
    {
        Assert.True(WaitFor(() => TextOf("StateStatus") == "PATIENT ATTEMPT"));
        string direction = CurrentDirection();
        Player.Wait(delay);
        Lean(ObjectivePosition(direction) * fraction);
        Assert.True(WaitFor(() => TextOf("StateStatus") != "PATIENT ATTEMPT"));
        Lean(Vector2.zero);
        return direction;
    }

    /// <summary>The direction whose circle button shows the attempt in progress.</summary>
    protected static string CurrentDirection() =>
        new[] { "Front", "FrontRight", "Right", "BackRight", "Back", "BackLeft", "Left", "FrontLeft" }
            .First(d => Get<Image>("Button " + d).color == new Color(1f, 0.6f, 0f));
}
