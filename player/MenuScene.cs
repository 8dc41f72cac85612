/*
 * Builds the menu where the practitioner chooses the test. Eight custom direction toggles, with
 * matching ghost toggles and order texts, feed a DirectionSelector. Order toggles, option toggles,
 * a random button and a hidden order dropdown report to MenuGUIBehaviour's handlers. The start
 * button asks Player to load the exercise scene, which happens once the current frame ends.
 */
using System.Collections.Generic;
using System.Linq;
using SolviraNotThatEasy;
using UnityEngine;
using UnityEngine.UI;
using static SceneBuilder;

/// <summary>The menu scene: the practitioner sets the test up.</summary>
public static class MenuScene
{
    /// <summary>
    /// Same order as the exercise scene's names. Index i of each list built below belongs to
    /// _directions[i].
    /// </summary>
    private static readonly string[] _directions = { "Front", "FrontRight", "Right", "BackRight", "Back", "BackLeft", "Left", "FrontLeft" };

    public static void Build()
    {
        Transform canvas = Node("Canvas").transform;
        Add<Canvas>(canvas.gameObject);
        GameObject logo = Node("Logo", canvas);
        Add<Image>(logo);
        Add<LogoIdleAnimation>(logo);

        GameObject menu = Node("Menu", canvas);
        // The handler node is created inactive.
        var handler = Add<CommunicationManagerHandler>(Node("CommunicationManagerHandler", canvas, active: false));

        // The direction selector: eight custom toggles, their ghost toggles (handed all on by the launcher)
        // and their order texts.
        GameObject selector = Node("DirectionSelector", menu.transform);
        var customToggles = new List<CustomToggle>();
        var ghostToggles = new List<Toggle>();
        var orderTexts = new List<Text>();
        for (int i = 0; i < 8; i++)
        {
            customToggles.Add(CustomToggle("Direction " + _directions[i], selector.transform, _directions[i]));
            // Every ghost toggle starts on.
            ghostToggles.Add(Toggle("GhostToggle " + _directions[i], selector.transform, true));
            // Order texts are named by index, for example "OrderText 0", not by direction.
            orderTexts.Add(Label("OrderText " + i, selector.transform));
        }
        var directionSelector = Add<DirectionSelector>(selector, ("_customToggles", customToggles), ("_ghostToggles", ghostToggles), ("_orderTexts", orderTexts));

        // Clockwise starts toggled. The CustomToggleGroup below holds both order toggles.
        var clockwise = CustomToggle("ClockwiseToggle", menu.transform, "Clockwise", toggled: true);
        var counterclockwise = CustomToggle("CounterclockwiseToggle", menu.transform, "Counterclockwise");
        Add<CustomToggleGroup>(Node("OrderToggleGroup", menu.transform), ("_customToggles", new List<CustomToggle> { clockwise, counterclockwise }));

        var gui = Add<MenuGUIBehaviour>(menu);
        Toggle autovalidation = Toggle("AutovalidationToggle", menu.transform, false, gui.OnAutovalidationToggled, "Autovalidation");
        Toggle("ManualReactionTimeToggle", menu.transform, false, gui.OnManualReactionTimeToggled, "Manual reaction time selection");
        // The autovalidation toggle notifies both the MenuGUIBehaviour handler passed to Toggle
        // and a Sessions.Test component added on the toggle itself.
        autovalidation.onValueChanged.AddListener(Add<Sessions.Test>(autovalidation.gameObject).ToggledOn);
        clockwise.Toggled.AddListener(gui.OnClockwiseToggled);
        counterclockwise.Toggled.AddListener(gui.OnCounterClockwiseToggled);
        Button random = Button("RandomButton", menu.transform, "Random", gui.OnRandomButtonClicked);
        Toggle partial = Toggle("PartialTestToggle", menu.transform, false, gui.OnPartialTestButtonToggled, "Partial test");
        directionSelector.DirectionChanged.AddListener(gui.OnDirectionSelectorDirectionChanged);

        GameObject dropdownObject = Node("GhostOrderDropdown", menu.transform);
        var dropdown = Add<Dropdown>(dropdownObject);
        // Options are added in index order, so values 0, 1 and 2 mean Clockwise, Counterclockwise
        // and Random.
        dropdown.options.AddRange(new[] { "Clockwise", "Counterclockwise", "Random" }.Select(o => new Dropdown.OptionData(o)));
        dropdown.onValueChanged.AddListener(gui.OnGhostOrderDropdownValueChanged);

        // RequestLoad only records the name, so Player loads the exercise scene after the frame in
        // which the click ran.
        Button start = Button("StartButton", menu.transform, "Start", () => Player.RequestLoad("exercise"));
        GameObject autoStart = Node("AutoStartImage", start.transform);
        Add<Image>(autoStart);
        // The auto-start component sits on an image child of the start button and is handed the
        // button itself.
        Add<PatientManager_AutoStart_Menu>(autoStart).startButton = start;

        // Hands the menu component its controls and handler by field name, including the "age" and
        // "taille" labels.
        Add<MenuGUIBehaviour>(menu,
            ("_autovalidation", autovalidation), ("_clockwiseToggle", clockwise), ("_counterclockwiseToggle", counterclockwise),
            ("_randomButton", random), ("_partialTestToggle", partial), ("_directionSelector", directionSelector),
            ("_startButton", start), ("_communicationManagerHandler", handler), ("_ghostOrderDropdown", dropdown),
            ("age", Label("Age", menu.transform)), ("taille", Label("Taille", menu.transform)));

        GameObject info = Node("PartialTestInfo", menu.transform);
        Add<BasicTooltip>(info, ("_tooltip", Label("Tooltip", info.transform, "Choose the directions to test.").gameObject));
    }

    /// <summary>A custom toggle with its background, tick and label, in the menu's colours.</summary>
    private static CustomToggle CustomToggle(string name, Transform parent, string label, bool toggled = false)
    {
        // Background is white when off and blue when on. The label is dark grey when off and white
        // when on. Both are mixed with grey when disabled.
        GameObject go = Node(name, parent);
        return Add<CustomToggle>(go,
            ("_toggleBackground", Add<Image>(Node("ToggleBackground", go.transform))),
            ("_tick", Add<Image>(Node("Tick", go.transform))),
            ("_graphics", new List<Graphic> { Label("Label", go.transform, label) }),
            ("_toggled", toggled),
            ("_backgroundToggledOffColor", Color.white),
            ("_backgroundToggledOnColor", new Color(0.2f, 0.5f, 0.9f)),
            ("_backgroundDisabledColorMix", new Color(0.6f, 0.6f, 0.6f)),
            ("_graphicsToggledOffColor", new Color(0.2f, 0.2f, 0.2f)),
            ("_graphicsToggledOnColor", Color.white),
            ("_graphicsDisabledColorMix", new Color(0.6f, 0.6f, 0.6f)));
    }
}
