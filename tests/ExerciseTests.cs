/*
 * Drives the exercise scene through the SceneTest helpers (Run commands, Lean platform weights,
 * Attempt, WaitFor) and checks what is shown. The first test covers the setup popups: platforms,
 * tare, patient placement and height. The others cover a trial's states: HOLD STILL IN THE CENTRE,
 * DIRECTION INDICATION, PATIENT ATTEMPT, then VALIDATION or REACTION TIME SELECTION, and the
 * validate, redo, autovalidation and failure paths. Recorded attempts are read back through the
 * static Variables.Records.
 */
using System.Linq;
using SolviraDevelopment.PlatformPackage.StaticVR;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ExerciseTests : SceneTest
{
    /// <summary>
    /// A popup counts as done when its TickAnimator has the Ticked bool set.
    /// </summary>
    private static bool Ticked(string popup) => Get<Animator>(popup + "/Root/TickAnimator").GetBool("Ticked");

    [Fact]
    public void ThePopupsSetThePlatformsAndThePatientUp()
    {
        Run("click StartButton");
        Assert.True(Active("WaitingPlatforms/Root"));
        // The tare button stays off until platform data has arrived; a second without any data
        // does not tick the popup.
        Assert.False(Get<Button>("TareButton 0").interactable);
        Run("wait 1");
        Assert.False(Ticked("WaitingPlatforms"));

        // Platform data with no weight on it is enough to tick the waiting popup and enable the
        // tare buttons.
        Lean(Vector2.zero, total: 0);
        Assert.True(Ticked("WaitingPlatforms"));
        Assert.True(Get<Button>("TareButton 1").interactable);
        // A ticked popup closes 0.85 s after its tick.
        Run("wait 0.85");
        Assert.False(Active("WaitingPlatforms/Root"));
        Assert.True(Active("PlacePatient/Root"));

        Run("click TareButton 0", "wait 0.9");
        Assert.False(Ticked("ScalePlatformToZero"));
        // The tare ticks between 0.9 s and 1.1 s after its click.
        Run("wait 0.2");
        Assert.True(Ticked("ScalePlatformToZero"));
        Run("wait 0.85");
        Assert.False(Active("ScalePlatformToZero/Root"));

        // One foot only does not count; both feet for 1 s do.
        StaticVR_Manager.Input.Feed(20, 20, 20, 20, 0, 0, 0, 0);
        Run("wait 1.5");
        Assert.False(Ticked("PlacePatient"));
        // Weight on both feet held for 1.1 s passes the one second this popup needs.
        Lean(Vector2.zero);
        Run("wait 1.1");
        Assert.True(Ticked("PlacePatient"));
        Run("wait 0.85");
        Assert.False(Active("PlacePatient/Root"));
        Assert.True(Active("HeightPopup/Root"));
        // The height popup shows 165 cm here, where no height was typed.
        Assert.Equal("165 cm", TextOf("HeightText"));
        Run("wait 0.85");
        Assert.False(Active("HeightPopup/Root"));
    }

    [Fact]
    public void TheWeightsMoveThePatientAndItsIndicatorPointsToTheGoal()
    {
        StartExercise("type Taille 165");
        var patient = Get<Patient>("Patient");
        // The patient's local position is expected to equal the lean vector.
        Lean(new Vector2(0.5f, -0.25f));
        Assert.True(patient.weightDetected);
        Assert.Equal(0.5f, patient.transform.localPosition.x, 3);
        Assert.Equal(-0.25f, patient.transform.localPosition.y, 3);

        Run("click BeginButton");
        // The indicator's local x axis is expected to point straight down in y while the patient
        // leans forward after Begin.
        Lean(new Vector2(0, 0.5f));
        Vector3 pointing = Find("Patient/DirectionIndicator").transform.localRotation * new Vector3(1, 0, 0);
        Assert.Equal(-1f, pointing.y, 3);

        // A total weight of 1.5 counts as no weight: the patient snaps back to the origin.
        Lean(new Vector2(0.5f, 0.5f), total: 1.5f);
        Assert.False(patient.weightDetected);
        Assert.Equal(Vector3.zero, patient.transform.localPosition);
    }

    [Fact]
    public void ATrialGoesFromStabilizationToValidationThenToTheNextDirection()
    {
        // The counterclockwise order makes FrontLeft the direction after Front.
        StartExercise("click CounterclockwiseToggle");
        Run("click BeginButton");
        Assert.Equal("HOLD STILL IN THE CENTRE", TextOf("StateStatus"));
        Assert.True(Active("HoldStillIndicator"));
        // Leaving the centre restarts the second of stabilization.
        Run("wait 0.8");
        Lean(new Vector2(0.5f, 0));
        Lean(Vector2.zero);
        // The 0.8 s before the step out plus the 0.8 s after it make 1.6 s, but the status still
        // holds because the step out restarted the count.
        Run("wait 0.8");
        Assert.Equal("HOLD STILL IN THE CENTRE", TextOf("StateStatus"));
        // The delay fills take a new material at each step and release the one they replace.
        Material centerDelay = Get<SpriteRenderer>("Center/Delay").material;
        // 0.3 s more brings the time since the return to 1.1 s, past the one second of
        // stabilization.
        Run("wait 0.3");
        Assert.Equal("DIRECTION INDICATION", TextOf("StateStatus"));
        // Unity's == reports a destroyed material as null.
        Assert.True(centerDelay == null);

        Assert.True(WaitFor(() => TextOf("StateStatus") == "PATIENT ATTEMPT", 3.1f));
        Assert.True(Get<AudioSource>("AudioPlayer").isPlaying);
        Assert.True(Active("LOSArea/Indicator"));
        Assert.Equal("Front", CurrentDirection());
        Material objectiveDelay = Get<SpriteRenderer>("Objective Front/Delay").material;
        // Half progress after 4 s implies an attempt of about 8 s, which is why the later waits
        // allow 8.1 s.
        Run("wait 4");
        Assert.InRange(Get<ProgressBar>("PatientTrialProgress").Progress, 0.45f, 0.55f);
        Assert.True(objectiveDelay == null);
        // Leaning to 90 % of the objective shows up in the table as an end-point excursion of 90.
        Lean(ObjectivePosition("Front") * 0.9f);
        Assert.True(WaitFor(() => TextOf("StateStatus") == "VALIDATION", 4.1f));
        Assert.Equal("90", TextOf("Row Front/Column EndPointExcursion"));
        Assert.True(Variables.Records.ContainsKey(Direction.Front));
        Assert.True(Active("ValidateButton") && Active("RedoButton") && Active("WaitingValidation") && Active("VelocityGraph"));

        Lean(Vector2.zero);
        Run("click ValidateButton", "wait 1.1");
        Assert.Equal("DIRECTION INDICATION", TextOf("StateStatus"));
        Assert.Equal("FrontLeft", CurrentDirection());
        // The direction's button turns green once it is validated.
        Assert.Equal(new Color(0.3f, 0.8f, 0.3f), Get<Image>("Button Front").color);
    }

    [Fact]
    public void ValidateAndRedoAnotherRunsTheChosenDirectionAgain()
    {
        StartExercise();
        Run("click BeginButton");
        // Attempt runs one direction and returns its name; the default clockwise order gives
        // Front, FrontRight, then Right.
        Attempt();
        Run("click ValidateButton");
        Assert.Equal("FrontRight", Attempt());
        // Choosing the already validated Front while FrontRight waits for validation swaps the
        // validate button for ValidateAndRedoAnother.
        Run("click Button Front");
        Assert.False(Active("ValidateButton"));
        Assert.True(Active("ValidateAndRedoAnotherButton"));
        // This validates FrontRight, removes Front's record and runs Front again, here at 60 %.
        // After that validation the order continues with Right.
        Run("click ValidateAndRedoAnotherButton");
        Assert.False(Variables.Records.ContainsKey(Direction.Front));
        Assert.Equal("Front", Attempt(0.6f));
        Assert.Equal("60", TextOf("Row Front/Column EndPointExcursion"));
        Run("click ValidateButton");
        Assert.Equal("Right", Attempt());
    }

    [Fact]
    public void AutovalidationRunsTheSelectedDirectionsThenTheEndAllowsARedo()
    {
        // In the partial test each click unchecks a direction, which leaves Right and Left.
        // Autovalidation moves from one attempt to the next without a click.
        StartExercise("click AutovalidationToggle", "click PartialTestToggle", "click Direction Front", "click Direction FrontRight",
            "click Direction BackRight", "click Direction Back", "click Direction BackLeft", "click Direction FrontLeft");
        Run("click BeginButton");
        Assert.Equal("Right", Attempt());
        Assert.Equal("Left", Attempt());
        Assert.True(WaitFor(() => TextOf("StateStatus") == "TEST COMPLETE", 1));
        Assert.True(Active("EndObject") && Active("FinalResultsButton"));
        // Redo stays disabled at the end until a direction is chosen.
        Assert.False(Get<Button>("RedoButton").interactable);

        Run("click Button Right");
        Assert.True(Get<Button>("RedoButton").interactable);
        // With validate hidden, the buttons' row shrinks to the redo button.
        Assert.Equal(((RectTransform)Find("RedoButton").transform).rect.width, ((RectTransform)Find("ValidateRedoReveal").transform).rect.width);
        Run("click RedoButton");
        Assert.False(Active("EndObject"));
        // A redo at 50 % replaces Right's result.
        Assert.Equal("Right", Attempt(0.5f));
        Assert.Equal("50", TextOf("Row Right/Column EndPointExcursion"));
    }

    [Fact]
    public void SteppingOffOrNeverLeavingTheCentreFailsTheAttempt()
    {
        StartExercise();
        Run("click BeginButton");
        // Stepping off during stabilization opens the no-weight popup. Confirming it after the
        // weight returns restarts stabilization.
        Lean(Vector2.zero, total: 0);
        Assert.True(Active("Popup/RootElement"));
        Assert.Equal("No weight was detected on the platforms.", TextOf("ContentText"));
        Lean(Vector2.zero);
        Run("click ConfirmButton");
        Assert.False(Active("Popup/RootElement"));
        Assert.Equal("HOLD STILL IN THE CENTRE", TextOf("StateStatus"));

        Assert.True(WaitFor(() => TextOf("StateStatus") == "PATIENT ATTEMPT"));
        // 10 % of the objective stays inside the centre, so the popup comes only when the attempt
        // runs out, within 8.1 s.
        Lean(ObjectivePosition("Front") * 0.1f);
        Assert.True(WaitFor(() => Active("Popup/RootElement"), 8.1f));
        Assert.Equal("The patient did not leave the centre.", TextOf("ContentText"));
        Lean(Vector2.zero);
        Run("click ConfirmButton");
        // The failed direction keeps a white button and is run again.
        Assert.Equal(Color.white, Get<Image>("Button Front").color);
        Assert.Equal("HOLD STILL IN THE CENTRE", TextOf("StateStatus"));
        Assert.Equal("Front", Attempt());

        // Stepping off during the attempt hides the direction indicator.
        Run("click ValidateButton");
        Assert.True(WaitFor(() => TextOf("StateStatus") == "PATIENT ATTEMPT"));
        Lean(Vector2.zero, total: 0);
        Assert.True(Active("Popup/RootElement"));
        // Only the direct children of LOSArea are searched for the indicator.
        Assert.False(Find("LOSArea").transform.Cast<Transform>().Single(t => t.name == "DirectionIndicator").gameObject.activeSelf);
    }

    [Fact]
    public void AnEarlyMoveOpensTheReactionTimeSelection()
    {
        StartExercise("click ManualReactionTimeToggle");
        Run("click BeginButton");
        // A move 0.05 s into the attempt, with manual selection on, opens the graph popup instead
        // of validation.
        Attempt(delay: 0.05f);
        Assert.Equal("REACTION TIME SELECTION", TextOf("StateStatus"));
        Assert.True(Active("GraphPopup/Root"));
        Assert.True(Get<Graph>("Graph").datas.Count > 200);
        // Cancelling drops the attempt: stabilization restarts and no reaction time is shown.
        Run("click GraphPopup/Root/CancelButton", "wait 0.1");
        Assert.Equal("HOLD STILL IN THE CENTRE", TextOf("StateStatus"));
        Assert.Equal("-", TextOf("Row Front/Column ReactionTime"));

        // Moves at once, 1 s and 3 s later: the latest starts selected, a click at 1.1 s on the time axis
        // selects the nearest, the second.
        Assert.True(WaitFor(() => TextOf("StateStatus") == "PATIENT ATTEMPT"));
        // The three leans come about 0.05 s, 1.05 s and 3.05 s into the attempt.
        Run("wait 0.05");
        Lean(ObjectivePosition("Front") * 0.2f);
        Run("wait 1");
        Lean(ObjectivePosition("Front") * 0.4f);
        Run("wait 2");
        Lean(ObjectivePosition("Front") * 0.8f);
        Assert.True(WaitFor(() => Active("GraphPopup/Root"), 5));
        Lean(Vector2.zero);
        Image[] markers = Find("Graph").transform.Cast<Transform>().Where(t => t.name == "CandidatePrefab(Clone)").Select(t => t.GetComponent<Image>()).ToArray();
        // The three candidate markers are grey except the last, which starts selected in red.
        Assert.Equal(new[] { new Color(0.5f, 0.5f, 0.5f), new Color(0.5f, 0.5f, 0.5f), new Color(0.9f, 0.3f, 0.3f) }, markers.Select(m => m.color));
        var graph = Get<Graph>("Graph");
        // InverseLerp turns 1.1 s into a 0–1 fraction between the times XAt gives for 0 and 1. The
        // click command takes that fraction with 0.5 vertically.
        float at = Mathf.InverseLerp(graph.XAt(0), graph.XAt(1), 1.1f);
        // Invariant formatting keeps the decimal point a '.' whatever the machine's culture.
        Run(System.FormattableString.Invariant($"click GraphArea {at} 0.5"), "click GraphPopup/Root/ConfirmButton", "wait 0.1");
        Assert.Equal("VALIDATION", TextOf("StateStatus"));
        // The chosen reaction time is expected near the second move's 1.05 s.
        Assert.InRange(float.Parse(TextOf("Row Front/Column ReactionTime"), System.Globalization.CultureInfo.InvariantCulture), 1f, 1.2f);
    }

    [Fact]
    public void WithoutManualSelectionTheFirstCandidateOverATenthIsTaken()
    {
        StartExercise();
        Run("click BeginButton");
        Assert.True(WaitFor(() => TextOf("StateStatus") == "PATIENT ATTEMPT"));
        // A shift of 0.05 at the start of the attempt is not taken as the reaction; the reaction
        // time is expected from the larger move 0.5 s later.
        Lean(new Vector2(0, 0.05f));
        Run("wait 0.5");
        Lean(ObjectivePosition("Front") * 0.8f);
        Assert.True(WaitFor(() => TextOf("StateStatus") == "VALIDATION", 8.1f));
        Assert.InRange(float.Parse(TextOf("Row Front/Column ReactionTime"), System.Globalization.CultureInfo.InvariantCulture), 0.5f, 0.6f);
    }
}
