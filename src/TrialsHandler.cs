/*
 * Runs a directional test, one objective at a time, through a state machine. Update runs the
 * current state every frame, and each state's Execute returns either itself or the state that
 * follows. A trial goes from center stabilization to a random wait, then an 8-second patient
 * attempt. Its recorded movement goes to LOS.Computer, then to an optional manual reaction-time
 * choice, then to the practitioner's validation. This repeats until every ordered objective is
 * validated. Loss of detected weight, or a result that cannot be computed, shows a fail popup and
 * returns to center stabilization. All states share the handler's current objective, objective
 * spawn time, objective counter and computer, and they store results in Variables.Records keyed by
 * direction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Sessions;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The main handler of the test.
/// </summary>
public class TrialsHandler : MonoBehaviour
{
	/// <summary>
	/// Later code indexes this list by a direction's integer value (EndState and the
	/// validate-and-redo path), so after sorting, position i must hold the objective whose
	/// direction equals i.
	/// </summary>
	[SerializeField] [Tooltip("The outer objective into direction enum order.")] private List<GameObject> _outerObjectives = new List<GameObject>();
    [SerializeField] [Tooltip("The center objective.")] private GameObject _center = null;
    [SerializeField] [Tooltip("The patient.")] private Patient _patient = null;
    [SerializeField] [Tooltip("The progress bar indicating the patient attempt progress.")] private ProgressBar _patientTrialProgress = null;
    [SerializeField] [Tooltip("The trial validation button.")] private Button _validateButton = null;
    [SerializeField] [Tooltip("The trial redo button.")] private Button _redoButton = null;
    [SerializeField] [Tooltip("The trial validate then redo another button.")] private Button _validateAndRedoAnotherButton = null;
    [SerializeField] [Tooltip("The begin button (that is another way to validate too)")] private Button _beginButton = null;
    [SerializeField] [Tooltip("The state status text.")] private Text _stateStatus = null;
    [SerializeField] [Tooltip("The patient move recorder.")] private Recorder _recorder = null;
    [SerializeField] [Tooltip("The circle buttons manager")] private CircleButtons _circleButtons = null;
    [SerializeField] [Tooltip("The object indicating to the patient that the practitioner is currently validating his trial")] private GameObject _waitingValidation = null;
    [SerializeField] [Tooltip("The result UI setter")] private ResultsSetter _resultsSetter = null;
    [SerializeField] [Tooltip("The popup")] private Popup _popup = null;
    [SerializeField] [Tooltip("The graph popup")] private GraphPopup _graphPopup = null;
    [SerializeField] [Tooltip("The circle positioner (contains the indicator towards the objective)")] private CirclePositioner _circlePositioner = null;
    [SerializeField] [Tooltip("The audio player containing the sounds that can be played for the patient")] private AudioPlayer _audioPlayer = null;
    [SerializeField] [Tooltip("The target object pointed by the indicator (it will be placed a little behind the objectives).")] private Transform _target = null;
    [SerializeField] [Tooltip("The velocity graph drawn during the validation state")] private Graph _velocityGraph = null;
    [SerializeField] [Tooltip("The end object that should be showned to the patient when the test is over")] private GameObject _endObject = null;
    [SerializeField] [Tooltip("The animated tick shown to the patient when to the patient when the test is over")] private GameObject _endTick = null;
    [SerializeField] [Tooltip("The reveal effect of validate and redo container (for validate and redo button)")] private RevealEffect _validateRedoReveal = null;
    [SerializeField] [Tooltip("The permanent direction indicator (for PatientAttempt state)")] private GameObject _directionIndicator = null;
    [SerializeField] [Tooltip("The results button that appear on test full completion")] private Button _finalResultsButton = null;
    [SerializeField] [Tooltip("The hold still object to enable when the patient must stand still.")] private GameObject _holdStillIndicator = null;
    [SerializeField] [Tooltip("The begin animator")] private Animator _beginAnimator = null;

    /// <summary>
    /// Built anew at the end of each completed patient attempt from the recorder's copy.
    /// FishyReactionTime and ValidationState read it afterwards, so it must not be replaced between
    /// those states.
    /// </summary>
    private LOS.Computer _computer = null;
    private StateHandler<TrialsHandler> _stateHandler = new StateHandler<TrialsHandler>();
    /// <summary>
    /// Null means the next WaitSpawnState must pick a new objective through SelectObjective. Redo
    /// paths leave it set so that the same objective is retried.
    /// </summary>
    private GameObject _currentObjective = null;
    /// <summary>
    /// Set to Time.timeSinceLevelLoad at the moment the objective appears. The computer and the
    /// stored records use it as time zero.
    /// </summary>
    private float _objectiveTime = 0;
    /// <summary>
    /// Counts objectives already picked by SelectObjective. Redos and fails never change it, so
    /// validating a redone objective does not move the test forward.
    /// </summary>
    private int _currentObjectiveNumber = 0;
    void Awake()
	{
        // Sorts by the CircleArea direction values (enum subtraction yields their int difference),
        // so inspector order does not matter. Every objective must carry a CircleArea, or
        // GetComponent returns null and the comparer throws.
        _outerObjectives.Sort((a, b) => a.GetComponent<CircleArea>().direction - b.GetComponent<CircleArea>().direction);
	    // The begin button starts the test only once. BeginTest removes this listener, and
	    // ValidationState later reuses the same button as a second validate button.
	    _beginButton.onClick.AddListener(BeginTest);
    }

    private void Start()
	{
	    _beginButton.GetComponentInChildren<Text>().text = I2.Loc.LocalizationManager.GetTranslation("DEMARRER");
	}

    void Update()
    {
        // Each frame the current state's Execute runs, and whatever state it returns becomes
        // current. Before BeginTest there is no state to run.
        _stateHandler.Execute();
    }

    public void BeginTest()
	{
	    // Setting the state is what starts the trial loop. Goal points the patient at _target,
	    // which the states later move between the center and beyond the objective.
	    _stateHandler.currentState = new CenterStabilizationState(this);
	    _patient.Goal = _target;
	    _beginButton.interactable = false;
	    // Removing all listeners stops a second click from restarting the test. ValidationState
	    // re-adds its own listener while a trial is being validated.
	    _beginButton.onClick.RemoveAllListeners();
    }

    /// <summary>
    /// Finds the slot of Variables.ObjectiveOrder whose value equals the counter, and uses the slot
    /// index as the objective's position in the sorted list. Example: with order {2, null, 0, 1,
    /// null, ...} and counter 0, slot 2 matches, so _outerObjectives[2] is chosen and the counter
    /// becomes 1. The next call then looks for 1 and picks slot 3.
    /// </summary>
    private void SelectObjective()
    {
        int index = -1;

        // All 8 slots are scanned with no break, so if a number appears twice the last slot wins.
        // If no slot holds the number, index stays -1 and the list indexer throws.
        for (int i = 0; i < 8; ++i)
        {
            int? value = Variables.ObjectiveOrder[i];
            if (value != null && _currentObjectiveNumber == value)
            {
                index = i;
            }
        }

        _currentObjective = _outerObjectives[index];
        Debug.Log(string.Format("{0} chosen.", _currentObjective.name));
        _currentObjectiveNumber++;
    }

    /// <summary>
    /// Shows a failure popup and waits for the practitioner to confirm it, then goes back to center
    /// stabilization. The current objective is kept, so the same direction is tried again.
    /// </summary>
    private class AttemptFailState : State<TrialsHandler>
	{
	    private bool _confirmed = false;
		public AttemptFailState(TrialsHandler instance, LOS.Computer.ResultState resultState) : base(instance)
		{
		    Instance._stateStatus.text = I2.Loc.LocalizationManager.GetTranslation("AttemptFailed").ToUpper();

            List<UnityEngine.Events.UnityAction> unityActions = new List<UnityEngine.Events.UnityAction>();
		    unityActions.Add(OnConfirmButtonClicked);
		    string title = I2.Loc.LocalizationManager.GetTranslation("AttemptFailed");
            // Only these three result states produce a popup. The popup's confirm action is the
            // only thing that sets _confirmed, which lets Execute leave this state.
            switch (resultState)
		    {
                case LOS.Computer.ResultState.NoCenterExit:
		            instance._popup.Pop(Popup.Type.PrettyBad, title, I2.Loc.LocalizationManager.GetTranslation("NoCenterLeave"), Popup.ButtonType.Confirm, unityActions);
		            break;
		        case LOS.Computer.ResultState.UnknownError:
                    instance._popup.Pop(Popup.Type.PrettyBad, title, I2.Loc.LocalizationManager.GetTranslation("NotComputable"), Popup.ButtonType.Confirm, unityActions);
                    break;
                case LOS.Computer.ResultState.Fall:
                    instance._popup.Pop(Popup.Type.Bad, title, I2.Loc.LocalizationManager.GetTranslation("NoWeightDetected"), Popup.ButtonType.Confirm, unityActions);
                    break;
		    }
        }

	    public void OnConfirmButtonClicked()
	    {
            // Start a attempt fail clean routine, a sample should be recorded, deleted and go back to the first state.
	        Instance._recorder.ClearRecordsAndStop();
            // Reset the direction
	        if (Instance._currentObjective)
	        {
                Instance._circleButtons.ResetDirection(Instance._currentObjective.GetComponent<CircleArea>().direction);
	        }
            // End of cleaning
            _confirmed = true;
	        Instance._popup.Hide();
	    }
        /// <summary>
        /// Polled every frame. The transition waits for the confirm callback rather than happening
        /// inside it, so the state change always occurs in Update.
        /// </summary>
        public override State<TrialsHandler> Execute()
        {
            if (_confirmed)
            {
                return new CenterStabilizationState(Instance);
            }

            return this;
        }
    }

    /// <summary>
    /// Requires the patient to stay inside the center circle for one continuous second before an
    /// objective appears. Leaving the circle restarts the full second.
    /// </summary>
    private class CenterStabilizationState : State<TrialsHandler>
    {
        static float _stabilizationTime = 1.0f;
        private float _remainingTime;
        private bool _patientIn;

        public CenterStabilizationState(TrialsHandler instance) : base(instance)
        {
            Instance._stateStatus.text = I2.Loc.LocalizationManager.GetTranslation("StabilizationInCenter").ToUpper();
            Instance._center.GetComponent<CenterAppearance>().SetWaitPatient();
            _remainingTime = _stabilizationTime;

            // Subscribes before reading PatientInside, so a change right after construction is
            // still seen. Both listeners are removed on every exit path of Execute.
            Instance._center.GetComponent<CircleArea>().patientEntered.AddListener(OnPatientEntered);
            Instance._center.GetComponent<CircleArea>().patientExited.AddListener(OnPatientExited);
            Instance._target.localPosition = new Vector3(0, 0, 0);

            // The handlers are called directly once so that the hold-still indicator and the
            // patient direction match the current position, even when no enter or exit event ever
            // fires.
            _patientIn = Instance._center.GetComponent<CircleArea>().PatientInside;
            if (_patientIn)
            {
                OnPatientEntered();
            }
            else
            {
                OnPatientExited();
            }
            Instance._patientTrialProgress.Progress = 0.0f;
        }

        private void OnPatientEntered()
        {
            _patientIn = true;
            Instance._patient.ToggleDirection(false);
            Debug.Log("hold still enabled");
            Instance._holdStillIndicator.SetActive(true);
        }

        private void OnPatientExited()
        {
            _patientIn = false;
            // Resetting to the full time, rather than pausing, is what makes the stay continuous.
            // For example, a patient who leaves at 0.3 s remaining needs a whole second again
            // after re-entering.
            _remainingTime = _stabilizationTime;
            Instance._patient.ToggleDirection(true);
            Instance._holdStillIndicator.SetActive(false);
        }

        public override State<TrialsHandler> Execute()
        {
            if (_patientIn)
            {
                // Time counts down only while the patient is inside. Outside, _remainingTime stays
                // at the value OnPatientExited reset it to.
                _remainingTime -= Time.deltaTime;
            }

            // A lost weight reading is checked before the timer, so a fall always wins over
            // completion in the same frame.
            if (!Instance._patient.weightDetected)
            {
                Instance._center.GetComponent<CenterAppearance>().SetDelayProgress(0);
                // The listeners must be removed before leaving. Otherwise this abandoned instance
                // would still react to later center events and toggle the indicator and the
                // patient direction.
                Instance._center.GetComponent<CircleArea>().patientEntered.RemoveListener(OnPatientEntered);
                Instance._center.GetComponent<CircleArea>().patientExited.RemoveListener(OnPatientExited);
                return new AttemptFailState(Instance, LOS.Computer.ResultState.Fall);
		    }
		    if (_remainingTime <= 0)
		    {
                Instance._center.GetComponent<CenterAppearance>().SetDelayProgress(1);
                Instance._center.GetComponent<CircleArea>().patientEntered.RemoveListener(OnPatientEntered);
		        Instance._center.GetComponent<CircleArea>().patientExited.RemoveListener(OnPatientExited);
                return new WaitSpawnState(Instance);
            }

            // Fills the center progress as time passes. With 1 s total and 0.25 s remaining,
            // InverseLerp gives 0.25, so the progress is 0.75.
            Instance._center.GetComponent<CenterAppearance>().SetDelayProgress(1.0f - Mathf.InverseLerp(0.0f, _stabilizationTime, _remainingTime));
            return this;
        }
    }

    /// <summary>
    /// Entered once the last ordered objective is validated. Lets the practitioner choose any
    /// direction with the circle buttons and redo it, which leads back to center stabilization with
    /// that objective preset.
    /// </summary>
    private class EndState : State<TrialsHandler>
    {
        private bool _redo;
        private int _dirValue = -1;

        public EndState(TrialsHandler instance) : base(instance)
        {
            Instance._stateStatus.text = I2.Loc.LocalizationManager.GetTranslation("Test complete").ToUpper();

            // Reads the current selection at once, so the redo button starts out correctly enabled
            // or disabled.
            _dirValue = Instance._circleButtons.direction;
            UpdateButtonInteractable();

            Instance._circleButtons.DirectionSelectionChanged.AddListener(OnDirectionSelectionChanged);
            Instance._redoButton.onClick.AddListener(OnRedoButtonClicked);
            Instance._redoButton.gameObject.SetActive(true);
            Instance._validateButton.gameObject.SetActive(false);
            Instance._validateRedoReveal.Show();
            Instance._endObject.gameObject.SetActive(true);
            Instance._endTick.SetActive(true);
            Instance._endTick.GetComponent<Animator>().SetBool("Ticked", true);
            
            Instance._finalResultsButton.gameObject.SetActive(true);
        }

        void OnDirectionSelectionChanged(int value)
        {
            _dirValue = value;
            UpdateButtonInteractable();
        }

        void UpdateButtonInteractable()
        {
            // Only values 0 to 7 name an outer objective. -1 (no selection) and any other value
            // keep redo disabled, so _outerObjectives[_dirValue] in OnRedoButtonClicked stays in
            // range.
            Instance._redoButton.interactable = 0 <= _dirValue && _dirValue < 8;
        }

        void OnRedoButtonClicked()
        {
            // Presetting the objective makes WaitSpawnState skip SelectObjective. Because the
            // counter stays at its final value, validating the redo reaches EndState again.
            Instance._currentObjective = Instance._outerObjectives[_dirValue];
            // The old record for this direction is dropped so that only a new successful attempt
            // stores one.
            Variables.Records.Remove((Direction)_dirValue);
            Instance._circleButtons.ResetDirection((Direction)_dirValue);
            Instance._circleButtons.SetSelectedDirection(-1);
            _redo = true;
        }

        void ExitClean()
        {
            Instance._circleButtons.DirectionSelectionChanged.RemoveListener(OnDirectionSelectionChanged);
            Instance._redoButton.onClick.RemoveListener(OnRedoButtonClicked);
            Instance._redoButton.interactable = false;
            Instance._validateRedoReveal.Hide();
            Instance._endTick.GetComponent<Animator>().SetBool("Ticked", false);
            Instance._endTick.SetActive(false);
            Instance._endObject.gameObject.SetActive(false);
            Instance._finalResultsButton.gameObject.SetActive(false);
        }

        public override State<TrialsHandler> Execute()
        {
            // The cleanup runs before the transition so that the redo listener and the end visuals
            // do not remain once the next trial begins.
            if (_redo)
            {
                ExitClean();
                return new CenterStabilizationState(Instance);
            }

            return this;
        }
    }

    /// <summary>
    /// Entered when the first reaction-time candidate is under 0.25 s and manual selection is on.
    /// The practitioner picks a candidate on a velocity graph, or cancels to redo the attempt.
    /// </summary>
    private class FishyReactionTime : State<TrialsHandler>
    {
        private LOS.Computer.ResultState _resultState;
        private bool _ended = false;
        private bool _confirmed = false;

        public FishyReactionTime(TrialsHandler instance, List<float> reactionTimeCandidates) : base(instance)
        {
            Instance._stateStatus.text = I2.Loc.LocalizationManager.GetTranslation("ReactionTimeSelection").ToUpper();

            // The graph shows velocity from before and after the objective appeared, on a time
            // axis where 0 is the spawn moment. The horizontal line marks the computer's rest
            // maximum velocity.
            instance._graphPopup.datas = ConvertDatas(Instance._computer.GetBeforeObjectiveVelocityRecords(), Instance._computer.GetAfterObjectiveVelocityRecords());
            instance._graphPopup.SetHorizontalLine(Instance._computer.restMaxVelocity);
            // Reverse changes the caller's list in place before the candidates are added to the
            // popup.
            reactionTimeCandidates.Reverse();
            instance._graphPopup.ClearCandidates();
            foreach (float timeCandidate in reactionTimeCandidates)
            {
                instance._graphPopup.AddCandidate(timeCandidate, true);
            }
            // These two popup events are the only way this state gets to its end. Execute then
            // decides where to go based on which one fired.
            instance._graphPopup.SelectionConfirmed.AddListener(OnConfirmButtonClicked);
            instance._graphPopup.SelectionCanceled.AddListener(OnRedoButtonClicked);

            instance._graphPopup.Show();
            Instance._waitingValidation.SetActive(true);
        }

        List<Vector2> ConvertDatas(List<LOS.VelocityRecord> beforeSpawnVelocityRecords, List<LOS.VelocityRecord> afterSpawnVelocityRecords)
        {
            // Shifts each record's time by the spawn time. For example, a record at 12.4 s with
            // _objectiveTime 12.0 s is plotted at x = 0.4.
            return beforeSpawnVelocityRecords.Concat(afterSpawnVelocityRecords).Select(r => new Vector2(r.time - Instance._objectiveTime, r.velocity)).ToList();
        }

        public void OnConfirmButtonClicked(float selection)
        {
            // The chosen reaction time is given to the computer. Only a Success result writes the
            // result UI and the record, and any earlier record for the direction is replaced.
            _resultState = Instance._computer.SetReactionTime(selection);
            if (_resultState == LOS.Computer.ResultState.Success)
            {
                Direction dir = Instance._currentObjective.GetComponent<CircleArea>().direction;
                Instance._resultsSetter.SetResult(dir, Instance._computer.result);
                if (Variables.Records.ContainsKey(dir))
                {
                    Variables.Records.Remove(dir);
                }
                Variables.Records.Add(dir, new RecordList{ objectiveTime = Instance._objectiveTime, records = Instance._recorder.GetRecordsCopy() });
            }
            else
            {
                Debug.Log("result NOT READY TO BE USED");
            }
            // Both flags are set even on failure. Execute then sends a non-success result to
            // AttemptFailState with that same result state.
            _confirmed = true;
            _ended = true;
        }

        public void OnRedoButtonClicked()
        {
            // Start a attempt fail clean routine, a sample should be recorded, deleted and go back to the first state.
            Instance._recorder.ClearRecordsAndStop();
            // Reset the direction
            Instance._circleButtons.ResetDirection(Instance._currentObjective.GetComponent<CircleArea>().direction);
            // Cancel marks the end without confirmation. Execute returns to center stabilization
            // with the same objective, after the recorded samples were cleared here.
            _confirmed = false;
            _ended = true;
            // End of cleaning
        }

        private void ExitStateClean()
        {
            Instance._waitingValidation.SetActive(false);
        }

        /// <summary>
        /// Transitions happen here, not in the callbacks. The waiting-validation object is turned
        /// off on every way out.
        /// </summary>
        public override State<TrialsHandler> Execute()
        {
            if (_ended)
            {
                ExitStateClean();
                if (_confirmed)
                {
                    if (_resultState == LOS.Computer.ResultState.Success)
                    {
                        return new ValidationState(Instance);
                    }
                    return new AttemptFailState(Instance, _resultState);

                }
                return new CenterStabilizationState(Instance);
            }

            return this;
        }

    }

    /// <summary>
    /// The patient has 8 seconds to move toward the shown objective while the recorder, started in
    /// WaitSpawnState, keeps tracking. When the time runs out, the recording is turned into a
    /// result or a failure.
    /// </summary>
    private class PatientAttemptState : State<TrialsHandler>
	{
	    private float _remainingTime;
	    private static float _totalTime = 8.0f;

		public PatientAttemptState(TrialsHandler instance) : base(instance)
		{
		    Instance._stateStatus.text = I2.Loc.LocalizationManager.GetTranslation("PatientAttempt").ToUpper();

            Instance._currentObjective.GetComponent<ObjectiveAppearance>().SetWaitPatient();
            Instance._circlePositioner.Indicate(Instance._currentObjective.GetComponent<CircleArea>().direction);
            Instance._audioPlayer.Play(AudioPlayer.Sound.ObjectiveReady);
            // Puts the goal at 1.5 times the objective's local position, past the objective on the
            // same line from the center. For example, an objective at (2, 0, 0) puts the target at
            // (3, 0, 0).
            Instance._target.localPosition = Instance._currentObjective.transform.localPosition * 1.5f;
            Instance._patient.ToggleDirection(true);
            _remainingTime = _totalTime;
            Instance._patientTrialProgress.Progress = 0.0f;

            // The permanent direction arrow is turned about Z to the objective's angle in the XY
            // plane.
            float angle = LOSUtilities.AbsoluteAngleXY(Instance._currentObjective.transform.localPosition);
            Instance._directionIndicator.transform.localRotation = Quaternion.Euler(0f, 0f, angle);
            Instance._directionIndicator.gameObject.SetActive(true);

	        Instance._currentObjective.GetComponent<ObjectiveAppearance>().SetDelayProgress(0.0f);

            Instance._holdStillIndicator.SetActive(false);

            // Both the progress and the delay fill start at zero here, so that Execute can drive
            // them down to the end of the time.
            Instance._beginAnimator.SetTrigger("Do");
        }

	    public void ExitClean()
	    {
            Instance._directionIndicator.gameObject.SetActive(false);
            Instance._currentObjective.GetComponent<ObjectiveAppearance>().SetDelayProgress(0.0f);
        }

        public override State<TrialsHandler> Execute()
		{
            _remainingTime -= Time.deltaTime;
            // The delay fill and the bar at the end of Execute grow from 0 to 1 over the 8
            // seconds. For example, 6 s remaining gives InverseLerp 0.75, so progress is 0.25.
            Instance._currentObjective.GetComponent<ObjectiveAppearance>().SetDelayProgress(1.0f - Mathf.InverseLerp(0, _totalTime, Mathf.Max(0, _remainingTime))); // max 0 to prevent from negative remaining time
            if (!Instance._patient.weightDetected)
            {
                ExitClean();
                Instance._patientTrialProgress.Progress = 0.0f;
                Instance._currentObjective.GetComponent<ObjectiveAppearance>().ResetToDefault();
                Instance._patient.ToggleDirection(false);
                // Tracking stops on a fall too, so that the failed attempt does not keep recording
                // while the popup is shown.
                Instance._recorder.StopTracking();
                return new AttemptFailState(Instance, LOS.Computer.ResultState.Fall);

            }
            if (_remainingTime <= 0)
			{
                ExitClean();
                Instance._patientTrialProgress.Progress = 1.0f;
                Instance._currentObjective.GetComponent<ObjectiveAppearance>().ResetToDefault();
                Instance._patient.ToggleDirection(false);
                // Tracking stops before GetRecordsCopy is taken, so the computer sees exactly the
                // samples up to the end of the attempt.
                Instance._recorder.StopTracking();


                Direction dir = Instance._currentObjective.GetComponent<CircleArea>().direction;
                Circle2D centerCircle = Instance._center.GetComponent<CircleArea>().GetCircle2D();
                Circle2D objectiveCircle = Instance._currentObjective.GetComponent<CircleArea>().GetCircle2D();
                float objectiveTime = Instance._objectiveTime;
                Instance._computer = new LOS.Computer(
                    Instance._recorder.GetRecordsCopy(),
                    objectiveTime, 
                    Instance._circlePositioner.GetPosition(dir),
                    Variables.PatientHeight
                );
                // The records are checked against the center circle first. Any non-success result,
                // such as NoCenterExit, goes straight to the fail popup without a reaction time.
                LOS.Computer.ResultState state = Instance._computer.AreRecordsReadyForComputation(centerCircle);
                if (state != LOS.Computer.ResultState.Success)
                {
                    return new AttemptFailState(Instance, state);
                }

                // At least one candidate is needed, since First throws on an empty list.
                List<float> reactionTimeCandidates = Instance._computer.ComputeReactionTimeCandidates();

                // A first candidate below 0.25 s is handled apart. It is either shown for manual
                // choice, or replaced by the first candidate above 0.10 s.
                if (reactionTimeCandidates.First() < 0.25f)
                {
                    Debug.Log(string.Format("Reaction time is {0}s", reactionTimeCandidates.First()));
                    if (Variables.ManualReactionTimeSelection)
                    {
                        return new FishyReactionTime(Instance, reactionTimeCandidates);
                    }

                    float selected = reactionTimeCandidates.First();
                    // Takes the first candidate over 0.10 s, or the last one if none is over it.
                    // Example: {0.05, 0.08, 0.30} stops at 0.30; {0.05, 0.08} ends on 0.08.
                    foreach (float candidate in reactionTimeCandidates)
                    {
                        selected = candidate;
                        if (selected > 0.10f)
                        {
                            break;
                        }
                    }
                    Debug.Log("Selected reaction time: " + selected);
                    state = Instance._computer.SetReactionTime(selected);
                }
                else
                {
                    state = Instance._computer.SetReactionTime(reactionTimeCandidates.First());
                }
                if (state != LOS.Computer.ResultState.Success)
                {
                    return new AttemptFailState(Instance, state);
                }


                LOS.Result result = Instance._computer.result;
                

                Instance._resultsSetter.SetResult(dir, result);
                // Any earlier record for this direction is replaced, so each direction holds one
                // record. A fresh copy of the samples is stored with the spawn time.
                if (Variables.Records.ContainsKey(dir))
                {
                    Variables.Records.Remove(dir);
                }
                Variables.Records.Add(dir, new RecordList { objectiveTime = objectiveTime, records = Instance._recorder.GetRecordsCopy() });
                return new ValidationState(Instance);
            }

            Instance._patientTrialProgress.Progress = 1.0f - Mathf.InverseLerp(0.0f, _totalTime, _remainingTime);
            return this;
		}
    }

    /// <summary>
    /// Waits for the practitioner to validate, redo, or validate and then redo another direction.
    /// With Variables.Autovalidate set, it validates at once and shows no buttons.
    /// </summary>
    private class ValidationState : State<TrialsHandler>
    {
        enum Request
        {
            NotChosen,
            Validation,
            Rejection,
            ValidationAndRedoAnother
        }

        /// <summary>
        /// Stays NotChosen until a button callback sets it, and Execute picks the next state from
        /// it.
        /// </summary>
        private Request _request;
        private bool _autovalidate;
        private int _stateToValidate;

        public ValidationState(TrialsHandler instance) : base(instance)
        {
            Instance._stateStatus.text = I2.Loc.LocalizationManager.GetTranslation("Validation").ToUpper();
            Instance._patientTrialProgress.Progress = 0;

            if (Variables.Autovalidate)
            {
                _autovalidate = true;
                // Calls the validate handler directly, so the first Execute leaves this state.
                // Because of the return below, no listeners are added, and ExitStateClean skips
                // removing them.
                OnValidateButtonClicked();
                if (Instance._circleButtons.allButtonSelected)
                {
                    Instance._circleButtons.SetSelectedDirection(-1);
                    Instance._circleButtons.ToggleAllDirection();
                }
                return;
            }

            _stateToValidate = (int)Instance._currentObjective.GetComponent<CircleArea>().direction;
            Instance._circleButtons.SetDirectionValidation(Instance._currentObjective.GetComponent<CircleArea>().direction);

            Instance._validateButton.interactable = true;
            Instance._redoButton.interactable = true;
            Instance._beginButton.interactable = true;
            Instance._validateButton.gameObject.SetActive(true);
            Instance._redoButton.gameObject.SetActive(true);
            Instance._validateRedoReveal.Show();
            Instance._validateButton.onClick.AddListener(OnValidateButtonClicked);
            Instance._redoButton.onClick.AddListener(OnRedoButtonClicked);
            Instance._validateAndRedoAnotherButton.onClick.AddListener(OnValidateAndRedoAnotherButton);
            // The begin button acts as a second validate button while this state is active.
            // ExitStateClean removes the listener again.
            Instance._beginButton.onClick.AddListener(OnValidateButtonClicked);
            Instance._waitingValidation.SetActive(true);
            Instance._circleButtons.SetSelectedDirection(_stateToValidate);
            Instance._circleButtons.DirectionSelectionChanged.AddListener(OnDirectionSelectionChanged);
            
            Instance._velocityGraph.gameObject.SetActive(true);
            // Unlike the reaction-time popup, this graph plots the records' raw time values, not
            // times relative to the spawn.
            Instance._velocityGraph.datas = Instance._computer.GetBeforeObjectiveVelocityRecords().Concat(Instance._computer.GetAfterObjectiveVelocityRecords()).Select(velocityRecord => new Vector2(velocityRecord.time, velocityRecord.velocity)).ToList();
        }

        void OnDirectionSelectionChanged(int value)
        {
            // Once a choice is made, selection changes no longer alter the buttons. This matters
            // because the redo-another path itself clears the selection.
            if (_request != Request.NotChosen)
            {
                return;
            }

            // Selecting the trial's own direction offers validate and redo. The values -1 and 8
            // keep both visible but disabled. Any other direction hides them and offers
            // validate-and-redo-another instead.
            if (_stateToValidate == value)
            {
                Instance._validateButton.gameObject.SetActive(true);
                Instance._redoButton.gameObject.SetActive(true);
                Instance._validateButton.interactable = true;
                Instance._redoButton.interactable = true;
                Instance._beginButton.interactable = true;
                Instance._validateAndRedoAnotherButton.gameObject.SetActive(false);
                Instance._validateAndRedoAnotherButton.interactable = false;
            }
            else if (value == -1 || value == 8)
            {
                Instance._validateButton.gameObject.SetActive(true);
                Instance._redoButton.gameObject.SetActive(true);
                Instance._validateButton.interactable = false;
                Instance._redoButton.interactable = false;
                Instance._beginButton.interactable = false;
                Instance._validateAndRedoAnotherButton.gameObject.SetActive(false);
                Instance._validateAndRedoAnotherButton.interactable = false;
            }
            else
            {
                Instance._validateButton.gameObject.SetActive(false);
                Instance._redoButton.gameObject.SetActive(false);
                Instance._validateButton.interactable = false;
                Instance._redoButton.interactable = false;
                Instance._beginButton.interactable = false;
                Instance._validateAndRedoAnotherButton.gameObject.SetActive(true);
                Instance._validateAndRedoAnotherButton.interactable = true;
            }
        }

        void OnValidateButtonClicked()
        {
            _request = Request.Validation;
            Instance._circleButtons.SetDirectionDone(Instance._currentObjective.GetComponent<CircleArea>().direction);
        }

        void OnRedoButtonClicked()
        {
            _request = Request.Rejection;
            Instance._recorder.ClearRecordsAndStop();
            Instance._circleButtons.ResetDirection(Instance._currentObjective.GetComponent<CircleArea>().direction);
        }

        void OnValidateAndRedoAnotherButton()
        {
            _request = Request.ValidationAndRedoAnother;
            Instance._circleButtons.SetDirectionDone(Instance._currentObjective.GetComponent<CircleArea>().direction);
            // The selected button direction is used directly as an index, so it must be 0 to 7.
            // The objective is preset, and its old record is removed, before going back to center
            // stabilization.
            Instance._currentObjective = Instance._outerObjectives[Instance._circleButtons.direction];
            Variables.Records.Remove((Direction)Instance._circleButtons.direction);
            Instance._circleButtons.ResetDirection((Direction)Instance._circleButtons.direction);
            Instance._circleButtons.SetSelectedDirection(-1);
        }

        void ExitStateClean()
        {
            // In autovalidate mode none of the listeners or visuals were set up, so there is
            // nothing to undo.
            if (_autovalidate)
            {
                return;
            }
            Instance._circleButtons.DirectionSelectionChanged.RemoveListener(OnDirectionSelectionChanged);
            Instance._validateButton.interactable = false;
            Instance._redoButton.interactable = false;
            Instance._beginButton.interactable = false;
            // Hides whichever reveal is showing the chosen button: the validate-and-redo-another
            // button's own effect, or the shared validate/redo container.
            if (_request == Request.ValidationAndRedoAnother)
            {
                Instance._validateAndRedoAnotherButton.GetComponent<RevealEffect>().Hide();
            }
            else
            {
                Instance._validateRedoReveal.Hide();
            }
            Instance._validateButton.onClick.RemoveListener(OnValidateButtonClicked);
            Instance._redoButton.onClick.RemoveListener(OnRedoButtonClicked);
            Instance._validateAndRedoAnotherButton.onClick.RemoveListener(OnValidateAndRedoAnotherButton);
            Instance._beginButton.onClick.RemoveListener(OnValidateButtonClicked);
            Instance._patientTrialProgress.Progress = 0;
            Instance._waitingValidation.SetActive(false);
            Instance._circleButtons.SetSelectedDirection(-1);

            Instance._velocityGraph.gameObject.SetActive(false);
        }

        public override State<TrialsHandler> Execute()
        {
            switch (_request)
            {
                case Request.NotChosen:
                    return this;
                case Request.Validation:
                    ExitStateClean();
                    // Clearing the objective makes the next WaitSpawnState pick a new one. The end
                    // is reached when the counter equals the number of non-null order slots. For
                    // example, with 5 filled slots, it ends after the fifth objective is picked
                    // and validated.
                    Instance._currentObjective = null;
                    if (Instance._currentObjectiveNumber == Variables.ObjectiveOrder.Where(order => order.HasValue).Count())
                    {
                        return new EndState(Instance);
                    }
                    return new CenterStabilizationState(Instance);
                case Request.Rejection:
                    ExitStateClean();
                    // Rejection keeps _currentObjective, so the same direction is tried again. The
                    // recorder was already cleared in OnRedoButtonClicked.
                    return new CenterStabilizationState(Instance);
                case Request.ValidationAndRedoAnother:
                    ExitStateClean();
                    return new CenterStabilizationState(Instance);
                default:
                    throw new NotImplementedException("Case not handled.");
            }
        }
    }

    /// <summary>
    /// Holds the patient in the center for a random 1 to 3 seconds while the objective waits to
    /// appear. Recording starts here, so the computer also has movement from before the spawn.
    /// </summary>
    private class WaitSpawnState : State<TrialsHandler>
	{
	    private bool _patientExited;
	    private float _remainingTime;

		public WaitSpawnState(TrialsHandler instance) : base(instance)
		{
            Instance._stateStatus.text = I2.Loc.LocalizationManager.GetTranslation("DirectionIndication").ToUpper();

		    // Picks a new objective only when none is preset. Redo and fail paths leave one set so
		    // it is reused.
		    if (Instance._currentObjective == null)
		    {
		        Instance.SelectObjective();
		    }
            Instance._circleButtons.SetDirectionCurrent(Instance._currentObjective.GetComponent<CircleArea>().direction);

            Instance._currentObjective.GetComponent<ObjectiveAppearance>().SetWaitDelay();
            Instance._center.GetComponent<CircleArea>().patientExited.AddListener(OnPatientExited);
            // Both ends of Random.Range are included for floats, so the wait is anywhere from 1.0
            // s to 3.0 s.
            _remainingTime = UnityEngine.Random.Range(1.0f, 3.0f);
            Instance._recorder.BeginTracking(true);
        }

        private void OnPatientExited()
        {
            _patientExited = true;
            Instance._holdStillIndicator.SetActive(false);
        }

        private void ExitStateClean()
        {
            Instance._center.GetComponent<CircleArea>().patientExited.RemoveListener(OnPatientExited);
        }

		public override State<TrialsHandler> Execute()
		{
            // Leaving the center before the objective appears restarts stabilization with the same
            // objective. The exit check comes before the fall check.
            if (_patientExited)
            {
                ExitStateClean();
                Instance._currentObjective.GetComponent<ObjectiveAppearance>().ResetToDefault();
                Instance._patient.ToggleDirection(true);
                return new CenterStabilizationState(Instance);
            }

            if (!Instance._patient.weightDetected)
            {
                ExitStateClean();
                return new AttemptFailState(Instance, LOS.Computer.ResultState.Fall);

            }

            _remainingTime -= Time.deltaTime;
		    if (_remainingTime <= 0.0f)
		    {
		        // Wait end.
                ExitStateClean();
                // This timestamp is the zero point for the computer and the stored record. It must
                // be set before PatientAttemptState is created.
                Instance._objectiveTime = Time.timeSinceLevelLoad;
                return new PatientAttemptState(Instance);
            }
            return this;
        }
    }
}
