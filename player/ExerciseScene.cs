/*
 * Builds the whole exercise scene in one pass. Build creates the canvas, a hidden holder of chart
 * templates, the LOS area with the patient, eight outer objectives and a center, and then the
 * practitioner's controls and the results tabs. It hands those references to one TrialsHandler,
 * and the render targets to a SaveManager that a LOSQuitManager drives from the Quit button. Each
 * private helper builds one part and returns the component that later parts are wired to, so it
 * must run before the objects that take that component. The direction name arrays are shared by
 * index across objectives, buttons, recorder lines and table rows.
 */
using System.Collections.Generic;
using System.Linq;
using SolviraNotThatEasy;
using UnityEngine;
using UnityEngine.UI;
using static SceneBuilder;

/// <summary>
/// The exercise scene: the setup popups, the LOS area where the patient leans toward the objectives, the
/// practitioner's controls, the results views, and saving them on quit.
/// </summary>
public static class ExerciseScene
{
    /// <summary>
    /// The eight direction names in index order. Index i names the objective built with
    /// (Direction)i, the i-th circle button, the i-th recorder line of each list and the i-th table
    /// row, so reordering this array changes all of those pairings together.
    /// </summary>
    private static readonly string[] _directions = { "Front", "FrontRight", "Right", "BackRight", "Back", "BackLeft", "Left", "FrontLeft" };
    /// <summary>
    /// Short captions that run parallel to _directions by index. They are used on the circle
    /// buttons and as the legend of the per-direction bar charts, so both arrays must keep the same
    /// length and order.
    /// </summary>
    private static readonly string[] _shortDirections = { "F", "FR", "R", "BR", "B", "BL", "L", "FL" };
    /// <summary>
    /// The five names given, one each, to the text labels in every row of composite texts.
    /// </summary>
    private static readonly string[] _sides = { "Front", "Right", "Back", "Left", "Mean" };

    /// <summary>
    /// Templates for the result charts and the graph popup. BuildPrefabs places them under the
    /// inactive Prefabs node, so the templates themselves are not shown, while charts hold
    /// references to them.
    /// </summary>
    private class Prefabs
    {
        public Graduation graduation;
        public Text legend;
        /// <summary>
        /// bar is the plain chart bar. above and below are handed to each DualBarChart as its bars
        /// for values above and below its reference chart.
        /// </summary>
        public Bar bar, above, below;
        public GameObject line;
        public Image candidate;
    }

    public static void Build()
    {
        // One blank sprite is shared by the patient, both direction indicators and every circle.
        Sprite sprite = BlankSprite();
        Transform canvas = Node("Canvas").transform;
        Add<Canvas>(canvas.gameObject);
        // The holder is created inactive, so everything built under it stays hidden.
        Prefabs prefabs = BuildPrefabs(Node("Prefabs", canvas, active: false).transform);

        // The LOS area, in its own units: 1 is Variables.MaxTheoryReachable degrees of lean.
        GameObject losArea = Node("LOSArea", canvas, ui: false);
        // The Recorder tracks this same transform, and the statokinesigram view lists this object
        // among those it disables while rendering.
        GameObject patientObject = Node("Patient", losArea.transform, ui: false);
        Add<SpriteRenderer>(patientObject).sprite = sprite;
        GameObject patientIndicator = Node("DirectionIndicator", patientObject.transform, ui: false);
        Add<SpriteRenderer>(patientIndicator).sprite = sprite;
        // The indicator is built as a child of the patient, so it moves with the patient.
        var patient = Add<Patient>(patientObject, ("_directionIndicator", patientIndicator.transform));

        var objectives = new List<GameObject>();
        // Objective i gets the enum value with index i and the name _directions[i]. For example, i
        // = 2 gives "Objective Right" with (Direction)2.
        for (int i = 0; i < 8; i++)
        {
            GameObject objective = Circle("Objective " + _directions[i], losArea.transform, sprite, (Direction)i, patientObject, out SpriteRenderer delay);
            // The colours used while waiting for the patient (green) and while the delay runs
            // (orange). The delay renderer is the child that Circle created.
            Add<ObjectiveAppearance>(objective, ("_delay", delay), ("_waitPatientColor", new Color(0.3f, 0.8f, 0.3f)), ("_waitDelayColor", new Color(1f, 0.6f, 0f)));
            objectives.Add(objective);
        }
        // The center is built like the objectives but kept out of the objectives list.
        // CirclePositioner therefore sees only the eight outer circles, and TrialsHandler receives
        // the center separately.
        GameObject center = Circle("Center", losArea.transform, sprite, Direction.Center, patientObject, out SpriteRenderer centerDelay);
        Add<CenterAppearance>(center, ("_delay", centerDelay), ("_waitPatientColor", new Color(0.3f, 0.6f, 1f)), ("_waitDelayColor", new Color(1f, 0.6f, 0f)));
        Transform target = Node("Target", losArea.transform, ui: false).transform;
        GameObject positionerIndicator = Node("Indicator", losArea.transform, active: false, ui: false);
        // The indicator colour goes from orange with alpha 0 to the same orange fully opaque; only
        // the alpha differs.
        var circlePositioner = Add<CirclePositioner>(Node("CirclePositioner", losArea.transform, ui: false),
            ("_circles", objectives), ("_indicator", Add<SpriteRenderer>(positionerIndicator)),
            ("_indicatorInitialColor", new Color(1f, 0.6f, 0f, 0f)), ("_indicatorFinalColor", new Color(1f, 0.6f, 0f)));
        GameObject recorderObject = Node("Recorder", losArea.transform, ui: false);
        // Makes eight inactive LineRenderers under the recorder, one per direction in _directions
        // order, named for example "BeforeSpawnRenderer Front".
        List<LineRenderer> Lines(string name) => _directions.Select(d => Add<LineRenderer>(Node(name + " " + d, recorderObject.transform, active: false, ui: false))).ToList();
        var recorder = Add<Recorder>(recorderObject, ("_tracked", patientObject.transform), ("_beforeSpawnRenderers", Lines("BeforeSpawnRenderer")), ("_afterSpawnRenderers", Lines("AfterSpawnRenderer")));
        GameObject directionIndicator = Node("DirectionIndicator", losArea.transform, active: false, ui: false);
        Add<SpriteRenderer>(directionIndicator).sprite = sprite;
        GameObject holdStill = Label("HoldStillIndicator", canvas, "Hold still", active: false).gameObject;

        // The practitioner's controls.
        Text stateStatus = Label("StateStatus", canvas);
        GameObject progressObject = Node("PatientTrialProgress", canvas);
        GameObject fill = Node("Fill", progressObject.transform);
        Add<Image>(fill);
        ((RectTransform)fill.transform).anchorMin = Vector2.zero;
        var progress = Add<ProgressBar>(progressObject, ("_fill", fill.transform));

        // Built inactive. The RevealEffect below gets this node as its root element, and the
        // WidthShrinker lays out its two buttons.
        GameObject validateRedo = Node("ValidateRedoReveal", canvas, active: false);
        Button validate = Button("ValidateButton", validateRedo.transform, "Validate");
        Button redo = Button("RedoButton", validateRedo.transform, "Redo");
        // The effect takes both buttons' images, and each button's label as the Text on its first
        // child. Button must keep its label as child 0 for this lookup to find it.
        var validateRedoReveal = Add<RevealEffect>(validateRedo, ("_rootElement", validateRedo.transform),
            ("_images", new List<Image> { validate.GetComponent<Image>(), redo.GetComponent<Image>() }),
            ("_texts", new[] { validate, redo }.Select(b => b.transform.GetChild(0).GetComponent<Text>()).ToList()));
        Add<WidthShrinker>(validateRedo, ("_rects", new List<RectTransform> { (RectTransform)validate.transform, (RectTransform)redo.transform }), ("_spacing", 10f));
        Button validateAndRedoAnother = Button("ValidateAndRedoAnotherButton", canvas, "Validate and redo another", active: false);
        Add<RevealEffect>(validateAndRedoAnother.gameObject, ("_rootElement", validateAndRedoAnother.transform));
        Button begin = Button("BeginButton", canvas, "");
        // The begin button starts with an empty caption, and the auto-start component is handed
        // that same button as its startButton.
        Add<PatientManager_AutoStart_Exercice>(begin.gameObject).startButton = begin;
        GameObject help = Node("HelpButton", canvas);
        Add<BasicTooltip>(help, ("_tooltip", Label("Tooltip", help.transform, "The patient leans toward each objective in turn.").gameObject));

        // Built before the results because BuildResults hands the same CircleButtons to the
        // statokinesigram view, and TrialsHandler and SaveManager receive it as well.
        var circleButtons = BuildCircleButtons(canvas, recorder);
        GameObject waitingValidation = Label("WaitingValidation", canvas, "The practitioner is validating the attempt.", active: false).gameObject;
        Popup popup = BuildPopup(canvas);
        GraphPopup graphPopup = BuildGraphPopup(canvas, prefabs);
        GameObject audioObject = Node("AudioPlayer", canvas, ui: false);
        // AudioClip.Create with 22050 samples, one channel and 44100 Hz makes a half-second mono
        // clip that is not streamed.
        var audioPlayer = Add<AudioPlayer>(audioObject, ("_objectiveReady", AudioClip.Create("ObjectiveReady", 22050, 1, 44100, false)));
        // Separate from the graph inside the graph popup; this one starts inactive.
        Graph velocityGraph = BuildGraph("VelocityGraph", canvas, active: false);
        GameObject endObject = Label("EndObject", canvas, "Test complete", active: false).gameObject;
        GameObject endTick = Node("EndTick", canvas, active: false);
        Add<Animator>(endTick);
        Button finalResults = Button("FinalResultsButton", canvas, "Results", active: false);
        var beginAnimator = Add<Animator>(Node("BeginAnimator", canvas));

        // The results.
        GameObject resultsObject = Node("Results", canvas);
        // BuildResults returns the ResultsSetter. Through its out parameters it also returns the
        // Ellipses tab's lock and the five tab panels keyed by tab name. The panels are looked up
        // by name below, so those keys must match the tabs array in BuildResults.
        var results = BuildResults(resultsObject.transform, prefabs, circleButtons, patientObject, out ToggleLock ellipsesLock, out Dictionary<string, GameObject> panels);
        Button showResults = Button("ShowResultsButton", canvas, "Show results");
        // The button is created after BuildResults, so it reaches the ResultsSetter through Set
        // rather than as a build argument. It starts not interactable.
        showResults.interactable = false;
        var statokinesigram = panels["Statokinesigram"].GetComponent<StatokinesigramView>();
        // Both results buttons run the same statokinesigram check when clicked.
        showResults.onClick.AddListener(statokinesigram.CheckIfNeedToBeUpdated);
        finalResults.onClick.AddListener(statokinesigram.CheckIfNeedToBeUpdated);
        Set(results, "_showResultsButton", showResults);

        // TrialsHandler receives the objectives, center, patient, recorder, popups, graph, audio
        // player and every practitioner control built above. Each pair gives the field name first.
        Add<TrialsHandler>(Node("TrialsHandler", canvas),
            ("_outerObjectives", objectives), ("_center", center), ("_patient", patient), ("_patientTrialProgress", progress),
            ("_validateButton", validate), ("_redoButton", redo), ("_validateAndRedoAnotherButton", validateAndRedoAnother), ("_beginButton", begin),
            ("_stateStatus", stateStatus), ("_recorder", recorder), ("_circleButtons", circleButtons), ("_waitingValidation", waitingValidation),
            ("_resultsSetter", results), ("_popup", popup), ("_graphPopup", graphPopup), ("_circlePositioner", circlePositioner),
            ("_audioPlayer", audioPlayer), ("_target", target), ("_velocityGraph", velocityGraph), ("_endObject", endObject), ("_endTick", endTick),
            ("_validateRedoReveal", validateRedoReveal), ("_directionIndicator", directionIndicator), ("_finalResultsButton", finalResults),
            ("_holdStillIndicator", holdStill), ("_beginAnimator", beginAnimator));

        // Saving the results on quit.
        var handler = Add<CommunicationManagerHandler>(Node("CommunicationManagerHandler", canvas, ui: false));
        Transform renderCanvases = Node("RenderCanvases", canvas).transform;
        // Each render info gets its own canvas under RenderCanvases and an 800×600 render texture
        // with a 24-bit depth buffer. It also carries the object to clone, the background choice
        // and the English and French names.
        ImageRenderInfo Render(string name, GameObject toClone, bool whiteBackground, string english, string french) => new ImageRenderInfo
        {
            Container = Add<Canvas>(Node(name + "RenderCanvas", renderCanvases)), ObjectToClone = toClone,
            RenderTexture = new RenderTexture(800, 600, 24), WhiteBackground = whiteBackground, EnglishName = english, FrenchName = french
        };
        // Four result panels and the LOS area itself are handed over, all but the table with a
        // white background. The popup and graph popup are listed as elements to hide.
        var saveManager = Add<SaveManager>(Node("SaveManager", canvas, ui: false),
            ("_ellipsesRenderInfo", Render("Ellipses", panels["Ellipses"], true, "Ellipses", "Ellipses")),
            ("_ellipsesToggleLock", ellipsesLock),
            ("_tabularRenderInfo", Render("Tabular", panels["Table"], false, "Tabular", "Tableau")),
            ("_graphRenderInfo", Render("Graph", panels["Graphs"], true, "Graphs", "Graphiques")),
            ("_compositeGraphRenderInfo", Render("CompositeGraph", panels["Composites"], true, "Composite graphs", "Graphiques composites")),
            ("_LOSAreaRenderInfo", Render("LOSArea", losArea, true, "LOS area", "Zone LOS")),
            ("_circleButtons", circleButtons), ("_elementsToHide", new List<GameObject> { popup.gameObject, graphPopup.gameObject }),
            ("communicationManagerOutput", handler));
        // The quit manager holds the save manager and the same CommunicationManagerHandler that
        // SaveManager gets as its output.
        var quitManager = Add<LOSQuitManager>(Node("LOSQuitManager", canvas, ui: false), ("_saveManager", saveManager), ("_communicationManagerHandler", handler));
        Button("QuitButton", canvas, "Quit", quitManager.Quit);

        // Built last, so the setup popups follow every other child of the canvas in hierarchy
        // order. That is also the order in which Player.Find searches, which matters because names
        // like "Root" and "ConfirmButton" repeat in several parts.
        BuildSetupPopups(canvas);
    }

    /// <summary>
    /// Makes a circle at local scale 0.3 with a "Delay" child renderer, and gives it its direction
    /// and the patient through CircleArea. The delay renderer is passed out so the caller can hand
    /// it to the appearance component.
    /// </summary>
    private static GameObject Circle(string name, Transform parent, Sprite sprite, Direction direction, GameObject patient, out SpriteRenderer delay)
    {
        GameObject circle = Node(name, parent, ui: false);
        circle.transform.localScale = Vector3.one * 0.3f;
        Add<SpriteRenderer>(circle).sprite = sprite;
        delay = Add<SpriteRenderer>(Node("Delay", circle.transform, ui: false));
        delay.sprite = sprite;
        Add<CircleArea>(circle, ("_direction", direction), ("_patient", patient));
        return circle;
    }

    /// <summary>
    /// Every template is built under the given holder. Each bar gets a coloured Fill child and a
    /// 60×20 Value label: blue for the plain bar, green for above the norm and red for below. The
    /// line template is light grey.
    /// </summary>
    private static Prefabs BuildPrefabs(Transform holder)
    {
        GameObject graduation = Node("GraduationPrefab", holder);
        Bar MakeBar(string name, Color color)
        {
            GameObject bar = Node(name, holder);
            GameObject barFill = Node("Fill", bar.transform);
            Add<Image>(barFill).color = color;
            Text value = Label("Value", bar.transform);
            ((RectTransform)value.transform).sizeDelta = new Vector2(60, 20);
            return Add<Bar>(bar, ("_fill", Fill(barFill)), ("_textValue", value.transform));
        }
        GameObject line = Node("LinePrefab", holder);
        Add<Image>(line).color = new Color(0.8f, 0.8f, 0.8f);
        return new Prefabs
        {
            graduation = Add<Graduation>(graduation, ("_text", Add<Text>(graduation))),
            legend = Label("LegendPrefab", holder),
            bar = MakeBar("BarPrefab", new Color(0.2f, 0.5f, 0.9f)),
            above = MakeBar("AboveNormBarPrefab", new Color(0.3f, 0.8f, 0.3f)),
            below = MakeBar("BelowNormBarPrefab", new Color(0.9f, 0.3f, 0.3f)),
            line = line,
            candidate = Add<Image>(Node("CandidatePrefab", holder)),
        };
    }

    /// <summary>
    /// Builds eight direction buttons captioned with the short names, all created not interactable,
    /// each with an inactive selection child. The All button has a selected child that starts
    /// inactive and an unselected one that starts active. The colours are orange for current,
    /// yellow for validation and green for done.
    /// </summary>
    private static CircleButtons BuildCircleButtons(Transform canvas, Recorder recorder)
    {
        GameObject root = Node("CircleButtons", canvas);
        var buttons = new List<GameObject>();
        var selections = new List<GameObject>();
        for (int i = 0; i < 8; i++)
        {
            Button button = Button("Button " + _directions[i], root.transform, _shortDirections[i]);
            button.interactable = false;
            buttons.Add(button.gameObject);
            selections.Add(Node("ButtonSelection " + _directions[i], button.transform, active: false));
        }
        Button all = Button("AllButton", root.transform, "All");
        return Add<CircleButtons>(root,
            ("_buttons", buttons), ("_buttonsSelection", selections), ("_allButton", all.gameObject),
            ("_allButtonSelected", Node("AllButtonSelected", all.transform, active: false)), ("_allButtonUnselected", Node("AllButtonUnselected", all.transform)),
            ("_currentColor", new Color(1f, 0.6f, 0f)), ("_validationColor", new Color(1f, 0.9f, 0.2f)), ("_doneColor", new Color(0.3f, 0.8f, 0.3f)),
            ("_recorder", recorder), ("_selectionDisabled", Node("SelectionDisabled", root.transform, active: false)));
    }

    /// <summary>
    /// Every part of the popup hangs under RootElement, and the Popup component receives all six
    /// buttons.
    /// </summary>
    private static Popup BuildPopup(Transform canvas)
    {
        GameObject popup = Node("Popup", canvas);
        GameObject root = Node("RootElement", popup.transform);
        return Add<Popup>(popup,
            ("_rootElement", root), ("_barColor", Add<Image>(Node("BarColor", root.transform))),
            ("_titleText", Label("TitleText", root.transform)), ("_contentText", Label("ContentText", root.transform)),
            ("_yesButton", Button("YesButton", root.transform, "Yes")), ("_noButton", Button("NoButton", root.transform, "No")),
            ("_okButton", Button("OkButton", root.transform, "Ok")), ("_confirmButton", Button("ConfirmButton", root.transform, "Confirm")),
            ("_cancelButton", Button("CancelButton", root.transform, "Cancel")), ("_closeButton", Button("CloseButton", root.transform, "Close")));
    }

    /// <summary>
    /// A 600×300 graph with a Curve line renderer child. The optional active flag lets the velocity
    /// graph start hidden.
    /// </summary>
    private static Graph BuildGraph(string name, Transform parent, bool active = true)
    {
        GameObject graph = Node(name, parent, active);
        ((RectTransform)graph.transform).sizeDelta = new Vector2(600, 300);
        return Add<Graph>(graph, ("_curve", Add<LineRenderer>(Node("Curve", graph.transform))));
    }

    /// <summary>
    /// The graph sits in a 600×300 area that also carries the RelativeClickObserver. Candidates use
    /// the candidate template, grey normally and red once selected.
    /// </summary>
    private static GraphPopup BuildGraphPopup(Transform canvas, Prefabs prefabs)
    {
        GameObject popup = Node("GraphPopup", canvas);
        GameObject root = Node("Root", popup.transform);
        GameObject area = Node("GraphArea", root.transform);
        ((RectTransform)area.transform).sizeDelta = new Vector2(600, 300);
        Graph graph = BuildGraph("Graph", area.transform);
        Fill(graph.gameObject);
        return Add<GraphPopup>(popup,
            ("_root", root), ("_graph", graph), ("_horizontalLine", Add<LineRenderer>(Node("HorizontalLine", graph.transform))),
            ("_graphArea", Add<RelativeClickObserver>(area)), ("_confirmButton", Button("ConfirmButton", root.transform, "Confirm")),
            ("_cancelButton", Button("CancelButton", root.transform, "Cancel")), ("_candidatePrefab", prefabs.candidate),
            ("_candidateColor", new Color(0.5f, 0.5f, 0.5f)), ("_selectedCandidateColor", new Color(0.9f, 0.3f, 0.3f)));
    }

    private static T Chart<T>(string name, Transform parent, Prefabs prefabs, string[] legend, bool maximumOverride, string format, params (string, object)[] fields) where T : BarChart
    {
        GameObject chart = Node(name, parent);
        ((RectTransform)chart.transform).sizeDelta = new Vector2(400, 300);
        // Anchors are fractions of the chart's size. LeftArea spans x 0–0.1 and y 0.1–1,
        // BottomArea spans x 0.1–1 and y 0–0.1, and CenterArea takes the remaining 0.1–1 square,
        // so the three areas do not overlap.
        GameObject Area(string areaName, Vector2 min, Vector2 max)
        {
            GameObject area = Node(areaName, chart.transform);
            var rect = Fill(area);
            rect.anchorMin = min;
            rect.anchorMax = max;
            return area;
        }
        // The minimum is always overridden to 0, while the maximum override is the caller's
        // choice. _values starts as one zero per legend entry, for example eight zeros for
        // _shortDirections. The caller's extra fields are appended after these defaults.
        return Add<T>(chart, new (string, object)[]
        {
            ("_leftArea", Area("LeftArea", new Vector2(0, 0.1f), new Vector2(0.1f, 1))),
            ("_bottomArea", Area("BottomArea", new Vector2(0.1f, 0), new Vector2(1, 0.1f))),
            ("_centerArea", Area("CenterArea", new Vector2(0.1f, 0.1f), Vector2.one)),
            ("_graduationPrefab", prefabs.graduation), ("_legendPrefab", prefabs.legend), ("_barPrefab", prefabs.bar), ("_linePrefab", prefabs.line),
            ("_minimumOverride", true), ("_minimumOverrideVal", 0f), ("_maximumOverride", maximumOverride), ("_valueFormat", format),
            ("_values", Enumerable.Repeat(0f, legend.Length).ToList()), ("_legend", legend.ToList()),
        }.Concat(fields).ToArray());
    }

    private static ResultsSetter BuildResults(Transform parent, Prefabs prefabs, CircleButtons circleButtons, GameObject patient, out ToggleLock ellipsesLock, out Dictionary<string, GameObject> panels)
    {
        // This order is the order of the tab toggles. Only Graphs starts with its panel active and
        // its toggle on.
        string[] tabs = { "Graphs", "Composites", "Table", "Ellipses", "Statokinesigram" };
        GameObject tabBar = Node("Tabs", parent);
        var group = Add<ToggleGroup>(tabBar);
        // Panel keys are the tab names, which is what lookups such as panels["Table"] here and in
        // Build rely on.
        panels = tabs.ToDictionary(t => t, t => Node(t, parent, active: t == "Graphs"));
        var contents = new List<TabManager.TabContent>();
        var toggles = new Dictionary<string, Toggle>();
        foreach (string tab in tabs)
        {
            Toggle toggle = Toggle(tab + "Tab", tabBar.transform, tab == "Graphs", label: tab);
            // All five toggles share this one ToggleGroup, and TabManager pairs each toggle with
            // its panel.
            toggle.group = group;
            toggles[tab] = toggle;
            contents.Add(new TabManager.TabContent { Tab = toggle, Content = panels[tab] });
        }
        Add<TabManager>(tabBar, ("_tabContents", contents));

        Transform graphs = panels["Graphs"].transform;
        // Five per-direction charts with eight bars each. Only end point excursion overrides its
        // maximum. Reaction time and mean velocity show two decimals; the rest show none.
        BarChart reactionTime = Chart<BarChart>("ReactionTime", graphs, prefabs, _shortDirections, false, "F2");
        BarChart meanVelocity = Chart<BarChart>("MeanVelocity", graphs, prefabs, _shortDirections, false, "F2");
        BarChart endPointExcursion = Chart<BarChart>("EndPointExcursion", graphs, prefabs, _shortDirections, true, "F0");
        BarChart maxPointExcursion = Chart<BarChart>("MaxPointExcursion", graphs, prefabs, _shortDirections, false, "F0");
        BarChart directionalControl = Chart<BarChart>("DirectionalControl", graphs, prefabs, _shortDirections, false, "F0");

        Transform composites = panels["Composites"].transform;
        string[] compositeLegend = { "Front", "Back", "Right", "Left", "Mean" };
        string[] measures = { "ReactionTime", "MeanVelocity", "EndPointExcursion", "MaxPointExcursion", "DirectionalControl" };
        var fields = new List<(string, object)>();
        foreach (string measure in measures)
        {
            // ReactionTime and MeanVelocity get "F2"; the other three measures get "F0".
            string format = measure == "ReactionTime" || measure == "MeanVelocity" ? "F2" : "F0";
            // ResultsSetter sets the maxima of the other measures; directional control is a percentage.
            var maximum = measure == "DirectionalControl" ? new[] { ("_maximumOverrideVal", (object)100f) } : new (string, object)[0];
            // Each measure gets a norm chart and a DualBarChart that uses the norm as its
            // reference and the above and below templates for its bars. Both override the maximum.
            BarChart norm = Chart<BarChart>(measure + "Norm", composites, prefabs, compositeLegend, true, format, maximum);
            BarChart composite = Chart<DualBarChart>(measure + "Composite", composites, prefabs, compositeLegend, true, format,
                maximum.Concat(new (string, object)[] { ("_referenceChart", norm), ("_aboveRefererenceBar", prefabs.above), ("_belowRefererenceBar", prefabs.below) }).ToArray());
            // Only MaxPointExcursion is shortened. Its text row is named
            // "CompositeMaxExcursionTexts", while the other measures keep their full name.
            string texts = measure.Replace("MaxPointExcursion", "MaxExcursion");
            GameObject textRow = Node("Composite" + texts + "Texts", composites);
            // Field names are built from the measure: "MeanVelocity" gives "_meanVelocityNorm" and
            // "_meanVelocityComposite". The MaxPointExcursion names keep "MaxPoint", unlike its
            // texts field "_compositeMaxExcursionTexts". These strings name the ResultsSetter
            // fields they are handed to.
            fields.Add(("_" + char.ToLower(measure[0]) + measure.Substring(1) + "Norm", norm));
            fields.Add(("_" + char.ToLower(measure[0]) + measure.Substring(1) + "Composite", composite));
            // Five labels per measure, one for each _sides entry, each starting as "-".
            fields.Add(($"_composite{texts}Texts", _sides.Select(s => Label($"Composite{texts}Text {s}", textRow.transform, "-")).ToList()));
        }

        Transform tableRoot = Node("ResultTabular", panels["Table"].transform).transform;
        string[] columns = { "ReactionTime", "MeanVelocity", "EndPointExcursion", "MaxExcursion", "DirectionalControl" };
        // The header joins the column names with " | ".
        Label("Header", tableRoot, string.Join(" | ", columns));
        foreach (string direction in _directions)
        {
            GameObject row = Node("Row " + direction, tableRoot);
            // Eight rows tagged "Row", each holding five cells tagged "Column" that start as "-".
            row.tag = "Row";
            foreach (string column in columns)
                Label("Column " + column, row.transform, "-").gameObject.tag = "Column";
        }

        GameObject drawer = Node("EllipsesDrawer", panels["Ellipses"].transform, ui: false);
        var ellipses = Add<EllipsesDrawer>(drawer,
            ("_referenceEllipse", Add<LineRenderer>(Node("ReferenceEllipse", drawer.transform, ui: false))),
            ("_patientEllipse", Add<LineRenderer>(Node("PatientEllipse", drawer.transform, ui: false))));
        // The lock indicator is placed under the Ellipses tab's toggle.
        GameObject lockIndicator = Node("LockIndicator", toggles["Ellipses"].transform);
        // The scene saves the lock's state as the inspector applied it: locked, the tab not interactable.
        toggles["Ellipses"].interactable = false;
        ellipsesLock = Add<ToggleLock>(toggles["Ellipses"].gameObject, ("_lockIndicator", lockIndicator), ("_toggled", true));

        // The loading label starts inactive.
        GameObject loading = Label("LoadingObject", panels["Statokinesigram"].transform, "Loading…", active: false).gameObject;
        // Renders into a 512×512 texture shown through a RawImage. The patient is listed as the
        // object to disable on render.
        var statokinesigram = Add<StatokinesigramView>(panels["Statokinesigram"],
            ("_renderTexture", new RenderTexture(512, 512, 24)), ("_textureContainer", Add<RawImage>(Node("TextureContainer", panels["Statokinesigram"].transform))),
            ("_loadingObject", loading), ("_circleButtons", circleButtons), ("_goToDisableOnRender", new List<GameObject> { patient }));
        // Switching the Statokinesigram tab calls Display with the toggle's new value.
        toggles["Statokinesigram"].onValueChanged.AddListener(statokinesigram.Display);

        // The ResultsSetter gets the per-direction charts, the table, the ellipses drawer and its
        // lock, and the statokinesigram view. The norm, composite and text fields gathered in the
        // loop are appended after these.
        return Add<ResultsSetter>(Node("ResultsSetter", parent, ui: false), new (string, object)[]
        {
            ("_resultTabular", Add<ResultTabular>(tableRoot.gameObject)),
            ("_reactionTime", reactionTime), ("_meanVelocity", meanVelocity), ("_endPointExcursion", endPointExcursion),
            ("_maxPointExcursion", maxPointExcursion), ("_directionalControl", directionalControl),
            ("_ellipsesDrawer", ellipses), ("_ellipsesTabLock", ellipsesLock), ("_statokinesigramView", statokinesigram),
        }.Concat(fields).ToArray());
    }

    private static void BuildSetupPopups(Transform canvas)
    {
        // Creates a popup node that starts active unless active is false. Its Root child is active
        // only when shown is true, and the root holds a tick animator used by the
        // WaitingActionPopup.
        WaitingActionPopup WaitingPopup(string name, bool shown, out GameObject popup, bool active = true)
        {
            popup = Node(name, canvas, active);
            GameObject root = Node("Root", popup.transform, shown);
            return Add<WaitingActionPopup>(popup, ("_root", root), ("_tickAnimator", Add<Animator>(Node("TickAnimator", root.transform))));
        }
        WaitingPopup("HeightPopup", false, out GameObject height);
        // GetChild(0) is the Root made by WaitingPopup, the popup's first child. The height text
        // therefore sits under the root and shows or hides with it.
        var heightPopup = Add<HeightPopup>(height, ("_heightText", Label("HeightText", height.transform.GetChild(0))));
        WaitingActionPopup placePatientPopup = WaitingPopup("PlacePatient", false, out GameObject placePatientObject);
        var placePatient = Add<PlacePatient>(placePatientObject, ("_heightPopup", heightPopup));
        // This node starts inactive but with its root shown, so it appears as soon as a Tare
        // button activates it.
        WaitingPopup("ScalePlatformToZero", true, out GameObject scale, active: false);
        Add<ScalePlatformToZero>(scale, ("_placePatientPopup", placePatientPopup), ("_placePatient", placePatient));
        WaitingPopup("WaitingPlatforms", true, out GameObject waiting);
        Transform tareButtons = Node("TareButtons", canvas).transform;
        // Both tare buttons, "TareButton 0" and "TareButton 1", do the same thing: they activate
        // the scale-to-zero popup.
        var tares = new List<Button> { Button("TareButton 0", tareButtons, "Tare", () => scale.SetActive(true)), Button("TareButton 1", tareButtons, "Tare", () => scale.SetActive(true)) };
        Add<WaitingPlatforms>(waiting, ("_tareButtons", tares), ("_placePatientPopup", placePatientPopup));
    }
}
