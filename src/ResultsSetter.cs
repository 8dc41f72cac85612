/*
 * Turns each direction's LOS.Result into a table row, per-direction bar charts, composite scores
 * for the four cardinal directions, age-based norm charts and two ellipses. SetResult writes one
 * direction's values and flags it in _resultSet, then recomputes any cardinal composite whose
 * direction and both neighbouring diagonals are flagged. Once all eight are flagged, slot 4 of
 * each composite chart gets the mean of the four composites, the patient ellipse is drawn and its
 * tab unlocked. Use fills the norm charts and the reference ellipse for one age band.
 * Per-direction charts are indexed by the Direction value, while composite and norm charts use
 * five slots: Front, Back, Right, Left, then mean or centre.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public class ResultsSetter : MonoBehaviour
{

  /// <summary>
  /// NormativeRangeOf never returns None, and None has no entry in _norms, so passing it to Use
  /// throws KeyNotFoundException.
  /// </summary>
  public enum NormativeRange
  {
    From20To39,
    From40To59,
    From60To69,
    From70To79,
    None,
  }

  [SerializeField] private ResultTabular _resultTabular;

  /// <summary>
  /// Made interactable by SetResult; nothing in this class turns it off again.
  /// </summary>
  [SerializeField] private Button _showResultsButton;

  /// <summary>
  /// SetResult writes slot (int)direction, and the composite step reads slots 0, 2, 4 and 6 as
  /// Front, Right, Back and Left, with slot 1 between Front and Right and slot 7 between Left and
  /// Front, so each slot and the next must be neighbours around the circle.
  /// </summary>
  [Header("Graphs")]
  [SerializeField, Tooltip("The reaction time bar chart.")] private BarChart _reactionTime;
  [SerializeField, Tooltip("The mean velocity bar chart.")] private BarChart _meanVelocity;
  [SerializeField, Tooltip("The end point excursion bar chart.")] private BarChart _endPointExcursion;
  [SerializeField, Tooltip("The max point excursion bar chart.")] private BarChart _maxPointExcursion;
  [SerializeField, Tooltip("The directional control bar chart.")] private BarChart _directionalControl;

  /// <summary>
  /// Slots 0–3 hold the Front, Back, Right and Left composites, in the order
  /// SimplifiedIdxToNeurocomIdx gives. Slot 4 holds the mean of those four once all eight
  /// directions are set.
  /// </summary>
  [Header("Composite graphs")]
  [SerializeField, Tooltip("The reaction time composite bar chart.")] private BarChart _reactionTimeComposite;
  [SerializeField, Tooltip("The mean velocity composite bar chart.")] private BarChart _meanVelocityComposite;
  [SerializeField, Tooltip("The end point excursion composite bar chart.")] private BarChart _endPointExcursionComposite;
  [SerializeField, Tooltip("The max point excursion composite bar chart.")] private BarChart _maxPointExcursionComposite;
  [SerializeField, Tooltip("The directional control composite bar chart.")] private BarChart _directionalControlComposite;

  /// <summary>
  /// Each list is indexed by the cardinal slot divided by two (Front 0, Right 1, Back 2, Left 3),
  /// and index 4 receives the overall mean, so each list needs five entries.
  /// </summary>
  [Header("Composite text storage [Front, Right, Back, Left, Composite(Mean) order]")]
  [SerializeField, Tooltip("Composite storage for REACTION TIME, it should contains storage for Front, Right, Back and Left values.")] private List<Text> _compositeReactionTimeTexts = new List<Text>();
  [SerializeField, Tooltip("Composite storage for MEAN VELOCITY, it should contains storage for Front, Right, Back and Left values.")] private List<Text> _compositeMeanVelocityTexts = new List<Text>();
  [SerializeField, Tooltip("Composite storage for END POINT EXCURSION, it should contains storage for Front, Right, Back and Left values.")] private List<Text> _compositeEndPointExcursionTexts = new List<Text>();
  [SerializeField, Tooltip("Composite storage for MAXIMUM EXCURSION, it should contains storage for Front, Right, Back and Left values.")] private List<Text> _compositeMaxExcursionTexts = new List<Text>();
  [SerializeField, Tooltip("Composite storage for DIRECTIONAL CONTROL, it should contains storage for Front, Right, Back and Left values.")] private List<Text> _compositeDirectionalControlTexts = new List<Text>();

  /// <summary>
  /// Same five-slot layout as the composite charts; Use fills slots 0–3 from the Front, Back, Right
  /// and Left norms and slot 4 from the Center norm.
  /// </summary>
  [Header("Normative values for composite graphs")]
  [SerializeField, Tooltip("The reaction time bar chart containing the normative values.")] private BarChart _reactionTimeNorm;
  [SerializeField, Tooltip("The mean velocity bar chart containing the normative values.")] private BarChart _meanVelocityNorm;
  [SerializeField, Tooltip("The end point excursion bar chart containing the normative values.")] private BarChart _endPointExcursionNorm;
  [SerializeField, Tooltip("The max point excursion bar chart containing the normative values.")] private BarChart _maxPointExcursionNorm;
  [SerializeField, Tooltip("The directional control bar chart containing the normative values.")] private BarChart _directionalControlNorm;

  [Header("Ellipses view")]
  [SerializeField] private EllipsesDrawer _ellipsesDrawer;

  [SerializeField] private ToggleLock _ellipsesTabLock;

  [Header("Statokinesigram")]
  [SerializeField] private StatokinesigramView _statokinesigramView;

  /// <summary>
  /// Marks which outer directions have a result. Entries are only ever set to true in this class.
  /// Center is not a key, so a Center result would add a ninth entry.
  /// </summary>
  private Dictionary<Direction, bool> _resultSet = new Dictionary<Direction, bool>
  {
    {Direction.Front, false},
    {Direction.FrontRight, false},
    {Direction.Right, false},
    {Direction.BackRight, false},
    {Direction.Back, false},
    {Direction.BackLeft, false},
    {Direction.Left, false},
    {Direction.FrontLeft, false}
  };

  /// <summary>
  /// Norm values per age band and direction. Excursions and directional control are already on the
  /// 0–100 scale that SetResult reaches by multiplying patient fractions by 100, so Use writes them
  /// unscaled. The Center entry feeds slot 4 of the norm charts.
  /// </summary>
  private Dictionary<NormativeRange, Dictionary<Direction, LOS.Result>> _norms = new Dictionary<NormativeRange, Dictionary<Direction, LOS.Result>>
  {
    {NormativeRange.From20To39, new Dictionary<Direction, LOS.Result>
      {
        {
          Direction.Front,
          new LOS.Result
          {
            reactionTime = 0.89f,
            meanVelocity = 2.79f,
            endExcursion = 90.49f,
            maxExcursion = 94.43f,
            directionalControl = 68.85f
          }
        },
        {
          Direction.Back,
          new LOS.Result
          {
            reactionTime = 0.89f,
            meanVelocity = 0.98f,
            endExcursion = 17.7f,
            maxExcursion = 27.54f,
            directionalControl = 18.03f
          }
        },
        {
          Direction.Right,
          new LOS.Result
          {
            reactionTime = 0.89f,
            meanVelocity = 2.79f,
            endExcursion = 76.72f,
            maxExcursion = 94.43f,
            directionalControl = 68.85f
          }
        },
        {
          Direction.Left,
          new LOS.Result
          {
            reactionTime = 0.89f,
            meanVelocity = 2.79f,
            endExcursion = 76.72f,
            maxExcursion = 94.43f,
            directionalControl = 68.85f
          }
        },
        {
          Direction.Center,
          new LOS.Result
          {
            reactionTime = 0.89f,
            meanVelocity = 2.79f,
            endExcursion = 68.85f,
            maxExcursion = 86.56f,
            directionalControl = 60.66f
          }
        }
      }
    },
    {NormativeRange.From40To59, new Dictionary<Direction, LOS.Result>
      {
        {
          Direction.Front,
          new LOS.Result
          {
            reactionTime = 0.95f,
            meanVelocity = 2.13f,
            endExcursion = 70.82f,
            maxExcursion = 88.52f,
            directionalControl = 67.21f
          }
        },
        {
          Direction.Back,
          new LOS.Result
          {
            reactionTime = 0.95f,
            meanVelocity = 0.98f,
            endExcursion = 31.47f,
            maxExcursion = 47.21f,
            directionalControl = 31.15f
          }
        },
        {
          Direction.Right,
          new LOS.Result
          {
            reactionTime = 0.95f,
            meanVelocity = 2.13f,
            endExcursion = 70.82f,
            maxExcursion = 88.52f,
            directionalControl = 67.21f
          }
        },
        {
          Direction.Left,
          new LOS.Result
          {
            reactionTime = 0.95f,
            meanVelocity = 2.13f,
            endExcursion = 70.82f,
            maxExcursion = 88.52f,
            directionalControl = 67.21f
          }
        },
        {
          Direction.Center,
          new LOS.Result
          {
            reactionTime = 0.95f,
            meanVelocity = 2.62f,
            endExcursion = 72.79f,
            maxExcursion = 88.52f,
            directionalControl = 65.57f
          }
        }
      }
    },
    {NormativeRange.From60To69, new Dictionary<Direction, LOS.Result>
      {
        {
          Direction.Front,
          new LOS.Result
          {
            reactionTime = 1.47f,
            meanVelocity = 2.13f,
            endExcursion = 53.11f,
            maxExcursion = 70.82f,
            directionalControl = 60.66f
          }
        },
        {
          Direction.Back,
          new LOS.Result
          {
            reactionTime = 1.47f,
            meanVelocity = 0.66f,
            endExcursion = 13.77f,
            maxExcursion = 25.57f,
            directionalControl = 16.39f
          }
        },
        {
          Direction.Right,
          new LOS.Result
          {
            reactionTime = 1.47f,
            meanVelocity = 2.13f,
            endExcursion = 53.11f,
            maxExcursion = 70.82f,
            directionalControl = 60.66f
          }
        },
        {
          Direction.Left,
          new LOS.Result
          {
            reactionTime = 1.47f,
            meanVelocity = 2.13f,
            endExcursion = 53.11f,
            maxExcursion = 70.82f,
            directionalControl = 60.66f
          }
        },
        {
          Direction.Center,
          new LOS.Result
          {
            reactionTime = 1.47f,
            meanVelocity = 2.3f,
            endExcursion = 57.05f,
            maxExcursion = 72.79f,
            directionalControl = 27.38f
          }
        }
      }
    },
    {NormativeRange.From70To79, new Dictionary<Direction, LOS.Result>
      {
        {
          Direction.Front,
          new LOS.Result
          {
            reactionTime = 1.64f,
            meanVelocity = 0.82f,
            endExcursion = 47.21f,
            maxExcursion = 59.02f,
            directionalControl = 55.74f
          }
        },
        {
          Direction.Back,
          new LOS.Result
          {
            reactionTime = 1.64f,
            meanVelocity = 0.82f,
            endExcursion = 21.64f,
            maxExcursion = 31.47f,
            directionalControl = 24.59f
          }
        },
        {
          Direction.Right,
          new LOS.Result
          {
            reactionTime = 1.64f,
            meanVelocity = 0.82f,
            endExcursion = 47.21f,
            maxExcursion = 59.01f,
            directionalControl = 55.74f
          }
        },
        {
          Direction.Left,
          new LOS.Result
          {
            reactionTime = 1.64f,
            meanVelocity = 0.82f,
            endExcursion = 47.21f,
            maxExcursion = 59.01f,
            directionalControl = 55.74f
          }
        },
        {
          Direction.Center,
          new LOS.Result
          {
            reactionTime = 1.64f,
            meanVelocity = 0.98f,
            endExcursion = 45.25f,
            maxExcursion = 59.01f,
            directionalControl = 60.66f
          }
        },
      }
    }

  };

  private void Awake()
  {
    // Makes the F2 and F0 strings below use a period as the decimal separator whatever the system
    // locale; this also affects any other formatting done on this thread.
    Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
  }

  private void Start()
  {
    // The norm charts and the reference ellipse start with the age group of the age typed in the
    // menu: 70–79 for any older age, 20–39 for a younger or unreadable one.
    Use(NormativeRangeOf(Variables.age));
  }

  /// <summary>
  /// For example, age 65 gives From60To69, 85 gives From70To79, and 0, 19 or a negative age fall
  /// through to From20To39.
  /// </summary>
  private static NormativeRange NormativeRangeOf(int age)
  {
    if (40 <= age && age <= 59) return NormativeRange.From40To59;
    if (60 <= age && age <= 69) return NormativeRange.From60To69;
    if (70 <= age) return NormativeRange.From70To79;
    return NormativeRange.From20To39;
  }

  public void SetResult(Direction direction, LOS.Result result)
  {
    // The table gets the raw fractions and formats them itself, while the charts below get
    // excursions and directional control multiplied by 100.
    _resultTabular.SetRow(direction, result);
    var directionIndex = (int)direction;
    // A result with no reaction time is charted as 0 and enters the composite as 0.
    _reactionTime.SetValueAt(directionIndex, result.reactionTime.GetValueOrDefault());
    _meanVelocity.SetValueAt(directionIndex, result.meanVelocity);
    _endPointExcursion.SetValueAt(directionIndex, result.endExcursion * 100.0f);
    _maxPointExcursion.SetValueAt(directionIndex, result.maxExcursion * 100.0f);
    // Must follow the max-excursion update, so that the end-point chart uses the same top value
    // the max-excursion chart now has.
    _endPointExcursion.maximumOverrideVal = _maxPointExcursion.maxValue;
    _directionalControl.SetValueAt(directionIndex, result.directionalControl * 100.0f);
    // Has to come before UpdateCompositeScore, which only computes a composite when the main
    // direction and both diagonals beside it are flagged.
    _resultSet[direction] = true;
    UpdateCompositeScore(direction);
    // The patient ellipse needs all four cardinal composites, and those exist only once every flag
    // is true.
    if (_resultSet.Values.All(done => done))
      UpdateEllipsesView();
    // After sending the results, the "show results" button is enabled
    _showResultsButton.interactable = true;
    _statokinesigramView.NeedUpdate = true;
  }

  public void Use(NormativeRange normativeRange)
  {
    // Maps Front, Right, Back and Left (simplified 0–3) to chart slots 0, 2, 1 and 3; Center takes
    // slot 4.
    var index = SimplifiedIdxToNeurocomIdx(0);
    var index2 = SimplifiedIdxToNeurocomIdx(1);
    var index3 = SimplifiedIdxToNeurocomIdx(2);
    var index4 = SimplifiedIdxToNeurocomIdx(3);
    var index5 = 4;
    _reactionTimeNorm.SetValueAt(index, _norms[normativeRange][Direction.Front].reactionTime.GetValueOrDefault());
    _reactionTimeNorm.SetValueAt(index2, _norms[normativeRange][Direction.Right].reactionTime.GetValueOrDefault());
    _reactionTimeNorm.SetValueAt(index3, _norms[normativeRange][Direction.Back].reactionTime.GetValueOrDefault());
    _reactionTimeNorm.SetValueAt(index4, _norms[normativeRange][Direction.Left].reactionTime.GetValueOrDefault());
    _reactionTimeNorm.SetValueAt(index5, _norms[normativeRange][Direction.Center].reactionTime.GetValueOrDefault());

    _meanVelocityNorm.SetValueAt(index, _norms[normativeRange][Direction.Front].meanVelocity);
    _meanVelocityNorm.SetValueAt(index2, _norms[normativeRange][Direction.Right].meanVelocity);
    _meanVelocityNorm.SetValueAt(index3, _norms[normativeRange][Direction.Back].meanVelocity);
    _meanVelocityNorm.SetValueAt(index4, _norms[normativeRange][Direction.Left].meanVelocity);
    _meanVelocityNorm.SetValueAt(index5, _norms[normativeRange][Direction.Center].meanVelocity);

    _endPointExcursionNorm.SetValueAt(index, _norms[normativeRange][Direction.Front].endExcursion);
    _endPointExcursionNorm.SetValueAt(index2, _norms[normativeRange][Direction.Right].endExcursion);
    _endPointExcursionNorm.SetValueAt(index3, _norms[normativeRange][Direction.Back].endExcursion);
    _endPointExcursionNorm.SetValueAt(index4, _norms[normativeRange][Direction.Left].endExcursion);
    _endPointExcursionNorm.SetValueAt(index5, _norms[normativeRange][Direction.Center].endExcursion);

    _maxPointExcursionNorm.SetValueAt(index, _norms[normativeRange][Direction.Front].maxExcursion);
    _maxPointExcursionNorm.SetValueAt(index2, _norms[normativeRange][Direction.Right].maxExcursion);
    _maxPointExcursionNorm.SetValueAt(index3, _norms[normativeRange][Direction.Back].maxExcursion);
    _maxPointExcursionNorm.SetValueAt(index4, _norms[normativeRange][Direction.Left].maxExcursion);
    _maxPointExcursionNorm.SetValueAt(index5, _norms[normativeRange][Direction.Center].maxExcursion);

    _directionalControlNorm.SetValueAt(index, _norms[normativeRange][Direction.Front].directionalControl);
    _directionalControlNorm.SetValueAt(index2, _norms[normativeRange][Direction.Right].directionalControl);
    _directionalControlNorm.SetValueAt(index3, _norms[normativeRange][Direction.Back].directionalControl);
    _directionalControlNorm.SetValueAt(index4, _norms[normativeRange][Direction.Left].directionalControl);
    _directionalControlNorm.SetValueAt(index5, _norms[normativeRange][Direction.Center].directionalControl);

    // New norm values can change the top of the norm charts, so the shared maxima are recomputed.
    UpdateCompositeChartsMaxima();

    // Built from the norm max excursions, in the same way UpdateEllipsesView builds the patient
    // ellipse from composite values.
    _ellipsesDrawer.SetReferenceEllipseLineRenderer(
        GetEllipse2DFromMXEs(
              _norms[normativeRange][Direction.Front].maxExcursion,
              _norms[normativeRange][Direction.Right].maxExcursion,
              _norms[normativeRange][Direction.Back].maxExcursion,
              _norms[normativeRange][Direction.Left].maxExcursion
              )
        );
  }
  private void UpdateEllipsesView()
  {
    // Reads the composite max excursions at the Front, Right, Back and Left slots. This only runs
    // after all eight directions are set, so all four slots have been written.
    _ellipsesDrawer.SetPatientEllipseLineRenderer(
        GetEllipse2DFromMXEs(
              _maxPointExcursionComposite.GetValueAt(SimplifiedIdxToNeurocomIdx(0)),
              _maxPointExcursionComposite.GetValueAt(SimplifiedIdxToNeurocomIdx(1)),
              _maxPointExcursionComposite.GetValueAt(SimplifiedIdxToNeurocomIdx(2)),
              _maxPointExcursionComposite.GetValueAt(SimplifiedIdxToNeurocomIdx(3))
        )
    );
    UnlockEllipseTab();
  }

  private void UnlockEllipseTab()
  {
    Debug.Log("UnlockEllipseTab");
    _ellipsesTabLock.Toggle(false);
  }

  /// <summary>
  /// Builds an axis-aligned ellipse from four reach percentages. Each one becomes a fraction of
  /// Variables.TheoryReachable for its direction, with Left and Back on the negative side. For
  /// example, with a reach of 10 in every direction, front 80 and back 40 give yMax 8 and yMin -4,
  /// so height 12, centre 2 and radius 6 on that axis.
  /// </summary>
  private static Ellipse2D GetEllipse2DFromMXEs(float mxeFront, float mxeRight, float mxeBack, float mxeLeft)
  {
    mxeFront /= 100.0f;
    mxeRight /= 100.0f;
    mxeBack /= 100.0f;
    mxeLeft /= 100.0f;
    var xMin = -mxeLeft * Variables.TheoryReachable[Direction.Left];
    var xMax = mxeRight * Variables.TheoryReachable[Direction.Right];
    var yMin = -mxeBack * Variables.TheoryReachable[Direction.Back];
    var yMax = mxeFront * Variables.TheoryReachable[Direction.Front];
    var width = xMax - xMin;
    var height = yMax - yMin;
    var centerX = (xMin + xMax) / 2.0f;
    var centerZ = (yMin + yMax) / 2.0f;
    var radiusX = width / 2.0f;
    var radiusZ = height / 2.0f;
    return new Ellipse2D(new Vector2(centerX, centerZ), radiusX, radiusZ);
  }

  private void UpdateCompositeScore(Direction direction)
  {
    // A diagonal lies between two cardinal directions and can complete either composite; Center
    // feeds none.
    switch (direction)
    {
      case Direction.Center:
        break;
      case Direction.Front:
        UpdateFrontCompositeScore();
        break;
      case Direction.FrontRight:
        UpdateFrontCompositeScore();
        UpdateRightCompositeScore();
        break;
      case Direction.Right:
        UpdateRightCompositeScore();
        break;
      case Direction.BackRight:
        UpdateRightCompositeScore();
        UpdateBackCompositeScore();
        break;
      case Direction.Back:
        UpdateBackCompositeScore();
        break;
      case Direction.BackLeft:
        UpdateBackCompositeScore();
        UpdateLeftCompositeScore();
        break;
      case Direction.Left:
        UpdateLeftCompositeScore();
        break;
      case Direction.FrontLeft:
        UpdateFrontCompositeScore();
        UpdateLeftCompositeScore();
        break;
      default:
        break;
    }
  }

  private void UpdateFrontCompositeScore()
  {
    // Returns with no change until FrontLeft, Front and FrontRight are all set.
    if (!(_resultSet[Direction.FrontLeft] && _resultSet[Direction.Front] && _resultSet[Direction.FrontRight]))
      return;
    // 0 is Front's slot in the per-direction charts; Right, Back and Left use 2, 4 and 6.
    UpdateCompositeScore(0);
  }

  private void UpdateRightCompositeScore()
  {
    if (!(_resultSet[Direction.FrontRight] && _resultSet[Direction.Right] && _resultSet[Direction.BackRight]))
      return;
    UpdateCompositeScore(2);
  }

  private void UpdateBackCompositeScore()
  {
    if (!(_resultSet[Direction.BackRight] && _resultSet[Direction.Back] && _resultSet[Direction.BackLeft]))
      return;
    UpdateCompositeScore(4);
  }

  private void UpdateLeftCompositeScore()
  {
    if (!(_resultSet[Direction.BackLeft] && _resultSet[Direction.Left] && _resultSet[Direction.FrontLeft]))
      return;
    UpdateCompositeScore(6);
  }

  private void UpdateCompositeScore(int idx)
  {
    // In C#, % keeps the sign, so (0 - 1) % 8 would be -1; that is why idx 0 is mapped to 7 by
    // hand. For example, idx 6 (Left) gives prev 5 and next 7, and idx 0 gives prev 7 and next 1.
    var prevIdx = idx == 0 ? 7 : (idx - 1) % 8;
    var nextIdx = (idx + 1) % 8;
    // Turns slots 0, 2, 4 and 6 into 0–3, the index into the text lists.
    var simplifiedIdx = idx / 2;
    var meanVelocityComposite = MeanVelocityComposite(
      prevScore: _meanVelocity.GetValueAt(prevIdx),
      mainScore: _meanVelocity.GetValueAt(idx),
      nextScore: _meanVelocity.GetValueAt(nextIdx)
    );
    var reactionTimeComposite = ReactionTimeComposite(
      prevScore: _reactionTime.GetValueAt(prevIdx),
      mainScore: _reactionTime.GetValueAt(idx),
      nextScore: _reactionTime.GetValueAt(nextIdx)
    );
    var endPointExcursionComposite = ExcursionComposite(
      prevScore: _endPointExcursion.GetValueAt(prevIdx),
      mainScore: _endPointExcursion.GetValueAt(idx),
      nextScore: _endPointExcursion.GetValueAt(nextIdx)
    );
    var maxPointExcursionComposite = ExcursionComposite(
      prevScore: _maxPointExcursion.GetValueAt(prevIdx),
      mainScore: _maxPointExcursion.GetValueAt(idx),
      nextScore: _maxPointExcursion.GetValueAt(nextIdx)
    );
    var directionalControlComposite = DirectionalControlComposite(
      prevScore: _directionalControl.GetValueAt(prevIdx),
      mainScore: _directionalControl.GetValueAt(idx),
      nextScore: _directionalControl.GetValueAt(nextIdx)
    );
    // For example, idx 2 (Right) gives simplified 1 and chart slot 2, and idx 4 (Back) gives
    // simplified 2 and chart slot 1.
    var neurocomIdx = SimplifiedIdxToNeurocomIdx(simplifiedIdx);
    _meanVelocityComposite.SetValueAt(neurocomIdx, meanVelocityComposite);
    _reactionTimeComposite.SetValueAt(neurocomIdx, reactionTimeComposite);
    _endPointExcursionComposite.SetValueAt(neurocomIdx, endPointExcursionComposite);
    _maxPointExcursionComposite.SetValueAt(neurocomIdx, maxPointExcursionComposite);
    _directionalControlComposite.SetValueAt(neurocomIdx, directionalControlComposite);
    // Times and velocity show two decimals; the 0–100 values are rounded to whole numbers by F0.
    _compositeReactionTimeTexts[simplifiedIdx].text = $"{reactionTimeComposite:F2}";
    _compositeMeanVelocityTexts[simplifiedIdx].text = $"{meanVelocityComposite:F2}";
    _compositeEndPointExcursionTexts[simplifiedIdx].text = $"{endPointExcursionComposite:F0}";
    _compositeMaxExcursionTexts[simplifiedIdx].text = $"{maxPointExcursionComposite:F0}";
    _compositeDirectionalControlTexts[simplifiedIdx].text = $"{directionalControlComposite:F0}";

    // Once all eight are set, the mean is recomputed on every composite update, so replacing a
    // result also refreshes slot 4.
    if (_resultSet[Direction.Front] && _resultSet[Direction.FrontRight] && _resultSet[Direction.Right] &&
        _resultSet[Direction.BackRight] && _resultSet[Direction.Back] && _resultSet[Direction.BackLeft] &&
        _resultSet[Direction.Left] && _resultSet[Direction.FrontLeft])
    {
      // Slots 0–3 all hold composites at this point, because every input of every composite is
      // flagged.
      var simpleMeanOfMeanVelocityComposite = SimpleMeanOfBarChart(_meanVelocityComposite, 0, 3);
      var simpleMeanOfReactionTimeComposite = SimpleMeanOfBarChart(_reactionTimeComposite, 0, 3);
      var simpleMeanOfEndPointExcursionComposite = SimpleMeanOfBarChart(_endPointExcursionComposite, 0, 3);
      var simpleMeanOfMaxPointExcursionComposite = SimpleMeanOfBarChart(_maxPointExcursionComposite, 0, 3);
      var simpleMeanOfDirectionalControlComposite = SimpleMeanOfBarChart(_directionalControlComposite, 0, 3);
      _meanVelocityComposite.SetValueAt(4, simpleMeanOfMeanVelocityComposite);
      _reactionTimeComposite.SetValueAt(4, simpleMeanOfReactionTimeComposite);
      _endPointExcursionComposite.SetValueAt(4, simpleMeanOfEndPointExcursionComposite);
      _maxPointExcursionComposite.SetValueAt(4, simpleMeanOfMaxPointExcursionComposite);
      _directionalControlComposite.SetValueAt(4, simpleMeanOfDirectionalControlComposite);
      _compositeMeanVelocityTexts[4].text = $"{simpleMeanOfMeanVelocityComposite:F2}";
      _compositeReactionTimeTexts[4].text = $"{simpleMeanOfReactionTimeComposite:F2}";
      _compositeEndPointExcursionTexts[4].text = $"{simpleMeanOfEndPointExcursionComposite:F0}";
      _compositeMaxExcursionTexts[4].text = $"{simpleMeanOfMaxPointExcursionComposite:F0}";
      _compositeDirectionalControlTexts[4].text = $"{simpleMeanOfDirectionalControlComposite:F0}";
    }
    // Runs after slot 4 is written so that the mean is included in the shared maxima.
    UpdateCompositeChartsMaxima();
  }

  private static float SimpleMeanOfBarChart(BarChart barChart, int indexFrom, int indexTo)
  {
    // The range is inclusive, so 0 to 3 averages four slots; for example, 60, 70, 80 and 90 give
    // 75.
    var sum = 0.0f;
    for (var i = indexFrom; i <= indexTo; i++)
    {
      sum += barChart.GetValueAt(i);
    }
    return sum / (indexTo - indexFrom + 1);
  }

  /// <summary>
  /// Swaps the middle two, so simplified 1 (Right) becomes chart slot 2 and 2 (Back) becomes slot
  /// 1. Any input outside 0–3 throws NotImplementedException.
  /// </summary>
  private static int SimplifiedIdxToNeurocomIdx(int simplifiedIdx)
  {
    switch (simplifiedIdx)
    {
      case 0:
        return 0;
      case 1:
        return 2;
      case 2:
        return 1;
      case 3:
        return 3;
      default:
        throw new System.NotImplementedException("[ResultSetter::SimplifiedIdxToNeurocomIdx] This should not happen.");
    }
  }

  /// <summary>
  /// Gives each composite chart and its norm chart one common top value so their bars share a
  /// scale. Both excursion kinds use the max-excursion maximum. The directional control charts get
  /// no override here.
  /// </summary>
  private void UpdateCompositeChartsMaxima()
  {
    var maxE = Mathf.Max(_maxPointExcursionComposite.maxValue, _maxPointExcursionNorm.maxValue);
    _endPointExcursionComposite.maximumOverrideVal = maxE;
    _endPointExcursionNorm.maximumOverrideVal = maxE;
    _maxPointExcursionComposite.maximumOverrideVal = maxE;
    _maxPointExcursionNorm.maximumOverrideVal = maxE;

    var meanVelocity = Mathf.Max(_meanVelocityComposite.maxValue, _meanVelocityNorm.maxValue);
    _meanVelocityNorm.maximumOverrideVal = meanVelocity;
    _meanVelocityComposite.maximumOverrideVal = meanVelocity;

    var reactionTime = Mathf.Max(_reactionTimeComposite.maxValue, _reactionTimeNorm.maxValue);
    _reactionTimeNorm.maximumOverrideVal = reactionTime;
    _reactionTimeComposite.maximumOverrideVal = reactionTime;
  }

  // Formula for MV
  private float MeanVelocityComposite(float prevScore, float mainScore, float nextScore)
  {
    // Weighted mean: main score weight 1, each neighbour sin(45°) = 0.707, divided by 2w + 1.
    // Three equal inputs of 50 return 50.
    return (Mathf.Sin(45.0f * Mathf.Deg2Rad) * prevScore + mainScore + nextScore * Mathf.Sin(45.0f * Mathf.Deg2Rad)) / (2.0f * Mathf.Sin(45.0f * Mathf.Deg2Rad) + 1.0f);
  }

  /// <summary>
  /// Uses the same 0.707 : 1 : 0.707 weighting; for example, prev 60, main 80, next 70 give 171.92
  /// / 2.414 ≈ 71.2.
  /// </summary>
  private float ExcursionComposite(float prevScore, float mainScore, float nextScore)
  {
    return MeanVelocityComposite(prevScore, mainScore, nextScore);
  }

  /// <summary>
  /// The weights 0.5, 1 and 0.5 sum to 2, so this is a weighted mean; for example, prev 1.0, main
  /// 0.8, next 1.2 give (0.5 + 0.8 + 0.6) / 2 = 0.95.
  /// </summary>
  private float ReactionTimeComposite(float prevScore, float mainScore, float nextScore)
  {
    return (0.5f * prevScore + mainScore + 0.5f * nextScore) / 2;
  }

  /// <summary>
  /// Uses the 0.5, 1, 0.5 weighting of the reaction time composite.
  /// </summary>
  private float DirectionalControlComposite(float prevScore, float mainScore, float nextScore)
  {
    return ReactionTimeComposite(prevScore, mainScore, nextScore);
  }
}
