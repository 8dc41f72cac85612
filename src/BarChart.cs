/*
 * Builds a bar chart out of UI prefabs, rebuilding it each time ValuesChanged runs. A rebuild
 * computes the y-axis step layout from the filtered minimum and maximum or their overrides, and
 * destroys every element made by the last rebuild. It then creates one legend label and bar per
 * legend entry and one graduation and guide line per step, and finally raises OnValueChange.
 * Awake, Start, a language change, the values setter, SetValueAt and each override setter trigger
 * that rebuild. The predicate chosen from the Visibility setting decides both which values count
 * toward the minimum and maximum and which bars are drawn.
 */
using I2.Loc;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Generates a bars chart.
/// </summary>
public class BarChart : MonoBehaviour
{
    public interface ICondition
    {
        /// <summary>
        /// When this function returns true, the maximum method is allowed to be called.
        /// </summary>
        /// <returns>See summary.</returns>
        bool CheckCondition();
    }

    /// <summary>
    /// UpdateFilter maps each member to one comparison against _acceptIf_value; Always and Never
    /// ignore that threshold.
    /// </summary>
    public enum Visibility
    {
        Always,
        Never,
        Lower,
        LowerEquals,
        Equals,
        NotEquals,
        Greater,
        GreaterEquals
    }

    /// <summary>
    /// Serializable so listeners can be wired in the inspector; the chart passes itself so a
    /// handler can read maxUsed, minUsed or GetValueAt.
    /// </summary>
    [Serializable]
    public class ValueChangeEvent : UnityEvent<BarChart> { }

    [HeaderAttribute("Necessary parts")]
    [SerializeField]
    [Tooltip("The left part of the chart containing the y-axis graduations.")]
    private GameObject _leftArea = default;

    [SerializeField]
    [Tooltip("The bottom part of the chart containing the x-axis graduations.")]
    private GameObject _bottomArea = default;

    [SerializeField]
    [Tooltip("The center area containing the bars.")]
    private GameObject _centerArea = default;

    [HeaderAttribute("Necessary customizable elements")]
    [SerializeField]
    [Tooltip("The prefab of the graduation (y-axis).")]
    private Graduation _graduationPrefab = default;

    [SerializeField]
    [Tooltip("The text prefab of the legend (x-axis).")]
    private Text _legendPrefab = default;

    [SerializeField]
    [Tooltip("The bar prefab.")]
    private Bar _barPrefab = default;

    [SerializeField]
    [Tooltip("The line prefab to help visualize the values of the bar along the y-axis.")]
    private GameObject _linePrefab = default;

    /// <summary>
    /// When set, each legend entry is treated as a translation key in CreateLegendElement, and the
    /// localize event subscribed in Awake rebuilds the chart after a language change.
    /// </summary>
    [SerializeField]
    [Tooltip("Should the entered value for legend list be interpreted as i2 terms?")]
    private bool _useI2TermsForLegend = default;

    /// <summary>
    /// With the override flag on, maxUsed returns _maximumOverrideVal instead of the filtered data
    /// maximum, so the top of the axis no longer depends on the values.
    /// </summary>
    [HeaderAttribute("Minimum and maximum settings")]
    [SerializeField]
    [Tooltip("Should the maximum be set to a fixed value no matter the data?")]
    private bool _maximumOverride = default;

    [SerializeField]
    [Tooltip("The value of the maximum override.")]
    private float _maximumOverrideVal = default;

    [SerializeField]
    [Tooltip("Should the minimum be set to a fixed value no matter the data?")]
    private bool _minimumOverride = default;

    [SerializeField]
    [Tooltip("The value of the minimum override.")]
    private float _minimumOverrideVal = default;

    /// <summary>
    /// Raised at the end of every rebuild, once the new UI elements exist.
    /// </summary>
    [HeaderAttribute("Callbacks to react to changes")]
    [SerializeField]
    public ValueChangeEvent OnValueChange = default;

    /// <summary>
    /// Read only by UpdateFilter, which runs in the constructor and Awake; changing this field
    /// later has no effect until UpdateFilter runs again.
    /// </summary>
    [HeaderAttribute("How value should be filtered (useful to ignore some of them)")]
    [SerializeField]
    private Visibility _acceptIf = Visibility.Always;

    /// <summary>
    /// Threshold used by every filter except Always and Never; with GreaterEquals and 0, a value of
    /// -1 is left out of the min and max and gets no bar.
    /// </summary>
    [SerializeField]
    private float _acceptIf_value = default;

    /// <summary>
    /// Method used to know what value should be displayed.
    /// </summary>
    private delegate bool Filter(float value);

    /// <summary>
    /// Called by maxValue, minValue and CreateBar, so it has to be assigned before the first
    /// rebuild.
    /// </summary>
    private Filter _filter = default;

    /// <summary>
    /// Replace the values displayed by the chart.
    /// </summary>
    public List<float> values
    {
        // Stores the caller's list itself, not a copy, and rebuilds at once; the list needs at
        // least as many entries as _legend, since rendering reads one value per legend entry.
        set
        {
            _values = value;
            ValuesChanged();
        }
    }

    [HeaderAttribute("Value parameters")]
    [SerializeField]
    [Tooltip("Default values for the graph.")]
    private List<float> _values = new List<float>();

    [SerializeField]
    [Tooltip("The text legend for each bar.")]
    private List<string> _legend = new List<string>();

    public bool maximumOverride
    {
        get { return _maximumOverride; }
        set
        {
            // Returning early on an unchanged value avoids destroying and recreating the whole
            // chart; the other override setters do the same.
            if (value == _maximumOverride)
                return;

            _maximumOverride = value;
            ValuesChanged();
        }
    }

    public float maximumOverrideVal
    {
        get { return _maximumOverrideVal; }
        set
        {
            if (value == _maximumOverrideVal)
                return;

            _maximumOverrideVal = value;
            ValuesChanged();
        }
    }

    public bool minimumOverride
    {
        get { return _minimumOverride; }
        set
        {
            if (value == _minimumOverride)
                return;

            _minimumOverride = value;
            ValuesChanged();
        }
    }

    public float minimumOverrideVal
    {
        get { return _minimumOverrideVal; }
        set
        {
            if (value == _minimumOverrideVal)
                return;

            _minimumOverrideVal = value;
            ValuesChanged();
        }
    }

    /// <summary>
    /// Get the maximum value that will be displayed by the bars.
    /// </summary>
    public float maxUsed
    {
        // With no override and no value passing the filter, maxValue calls Max on an empty
        // sequence and throws InvalidOperationException; UpdateStepInfo and UpdateRendering catch
        // that case.
        get
        {
            if (_maximumOverride)
                return _maximumOverrideVal;

            return maxValue;
        }
    }

    /// <summary>
    /// Get the minimum value that will be displayed by the bars.
    /// </summary>
    public float minUsed
    {
        get
        {
            if (_minimumOverride)
                return _minimumOverrideVal;

            return minValue;
        }
    }

    /// <summary>
    /// Get highest value currently insered in the chart.
    /// </summary>
    public float maxValue => _values.Where(value => _filter(value)).Max();

    /// <summary>
    /// Get lowest value currently insered in the chart.
    /// </summary>
    public float minValue => _values.Where(value => _filter(value)).Min();

    /// <summary>
    /// Inserted into a composite format string as {0:F2}, so 3.14159 is shown as 3.14; it must be a
    /// valid numeric format string.
    /// </summary>
    [SerializeField]
    [Tooltip("The format of the value in the bar value text.")]
    private string _valueFormat = "F2";

    [SerializeField]
    [Tooltip("The format of the graduation (y-axis).")]
    private string _graduationFormat = "F1";

    /// <summary>
    /// These four lists track every instantiated element so ClearUI can destroy them before the
    /// next rebuild.
    /// </summary>
    private List<Graduation> _graduations = new List<Graduation>();
    private List<Text> _legendElements = new List<Text>();
    private List<Bar> _bars = new List<Bar>();
    private List<GameObject> _lines = new List<GameObject>();
    /// <summary>
    /// Set at the very start of Awake, so the EnsureAwake call inside Awake's own rebuild returns
    /// instead of running Awake again.
    /// </summary>
    private bool _awaken = false;
    /// <summary>
    /// Result of the last GetSimpleStepInfo call that did not throw; it is left as it was when that
    /// call throws InvalidOperationException.
    /// </summary>
    private FloatUtilities.StepInfo _stepInfo;
    private const int _maxStepNb = 8;

    public BarChart() => UpdateFilter();

    void Awake()
    {
        _awaken = true;
        // Picks the filter again here because the serialized _acceptIf is only loaded after the
        // constructor runs.
        UpdateFilter();
        ValuesChanged();

        // A language change rebuilds the chart so translated legend labels are refreshed.
        LocalizationManager.OnLocalizeEvent += LocalizationManager_OnLocalizeEvent;
    }

    /// <summary>
    /// Ensure that Awake is called.
    /// This is useful when developper wants to set values in the inspector.
    /// </summary>
    private void EnsureAwake()
    {
        // A setter used before Awake has run, for instance on an inactive object, initialises the
        // chart first.
        if (_awaken)
            return;

        Awake();
    }

    private void LocalizationManager_OnLocalizeEvent() => ValuesChanged();
    
    void Start() => ValuesChanged();

    void UpdateFilter()
    {
        // The default branch leaves _filter unchanged; it is reached only for a value outside the
        // declared enum members.
        switch (_acceptIf)
        {
            case Visibility.Always:
                _filter = Filter_Always;
                break;
            case Visibility.Never:
                _filter = Filter_Never;
                break;
            case Visibility.Lower:
                _filter = Filter_Lower;
                break;
            case Visibility.LowerEquals:
                _filter = Filter_LowerEquals;
                break;
            case Visibility.Equals:
                _filter = Filter_Equals;
                break;
            case Visibility.NotEquals:
                _filter = Filter_NotEquals;
                break;
            case Visibility.Greater:
                _filter = Filter_Greater;
                break;
            case Visibility.GreaterEquals:
                _filter = Filter_GreaterEquals;
                break;
            default:
                return;
        }
    }

    /// <summary>
    /// idx must lie within _values, otherwise the List indexer throws ArgumentOutOfRangeException
    /// before any rebuild.
    /// </summary>
    public void SetValueAt(int idx, float value)
    {
        _values[idx] = value;
        ValuesChanged();
    }

    public float GetValueAt(int idx) => _values[idx];

    /// <summary>
    /// The values changed, we update the chart.
    /// </summary>
    void ValuesChanged()
    {
        // Step info has to be computed before UpdateRendering reads _stepInfo, and listeners are
        // notified only once the new elements exist.
        EnsureAwake();
        UpdateStepInfo();
        UpdateRendering();
        OnValueChange.Invoke(this);
    }

    void UpdateStepInfo()
    {
        try
        {
            // minUsed or maxUsed throw when no value passes the filter and the matching override
            // is off.
            _stepInfo = FloatUtilities.GetSimpleStepInfo(minUsed, maxUsed, _maxStepNb);
        }
        catch (InvalidOperationException) { }
    }

    void ClearUI()
    {
        // Destroy takes effect only at the end of the frame, but the lists are cleared right away
        // so they hold only the elements the next rebuild creates.
        foreach (Graduation graduation in _graduations)
            Destroy(graduation.gameObject);
        foreach (Text legend in _legendElements)
            Destroy(legend.gameObject);
        foreach (Bar bar in _bars)
            Destroy(bar.gameObject);
        foreach (GameObject line in _lines)
            Destroy(line);

        _graduations.Clear();
        _legendElements.Clear();
        _bars.Clear();
        _lines.Clear();
    }

    /// <summary>
    /// Render all.
    /// </summary>
    protected virtual void UpdateRendering()
    {
        ClearUI();

        // With no values the chart stays empty after ClearUI, and Min or Max is never called on an
        // empty list.
        if (_values.Count == 0)
            return;

        float min = 0, max = 0, middle = 0, lastGraduation = 0, size = 0, intervalPartition = 0;

        try
        {
            min = minUsed;
            max = maxUsed;
        }
        catch (InvalidOperationException)
        {
            // Reached when every value is filtered out and a bound has no override; the chart is
            // left empty.
            return;
        }

        // Bars are scaled against the top graduation rather than against max. With min 0,
        // simpleStep 2 and stepNumber 5, lastGraduation is 10, and a value of 4 gets height
        // InverseLerp(0, 10, 4) = 0.4; InverseLerp clamps, so values outside the axis are clipped
        // to 0 or 1.
        middle = min;
        lastGraduation = min + _stepInfo.simpleStep * _stepInfo.stepNumber;

        size = 0;
        int legendCount = _legend.Count();

        // The legend count, not the value count, decides how many bars are drawn; values beyond it
        // are never rendered.
        switch (legendCount)
        {
            case 0:
                // Nothing to use
                break;
            // A single entry takes the full width, from 0 to 1.
            case 1:
                CreateLegendElement(0, 1, _legend.First());
                CreateBar(size, 1, Mathf.InverseLerp(middle, lastGraduation, _values.ElementAt(0)), _values.ElementAt(0));
                break;
            default:
                // Each entry gets an equal slice of the width: with 4 entries intervalPartition is
                // 0.25, so entry i spans 0.25 * i to 0.25 * (i + 1).
                intervalPartition = 1f / legendCount;
                for (int i = 0; i < legendCount; ++i)
                {
                    CreateLegendElement(size, size + intervalPartition, _legend.ElementAt(i));
                    // A value the filter rejects keeps its slot and legend label; CreateBar just
                    // skips the bar.
                    CreateBar(size, size + intervalPartition, Mathf.InverseLerp(middle, lastGraduation, _values.ElementAt(i)), _values.ElementAt(i));
                    size += intervalPartition;
                }
                break;
        }

        // Graduation rows are centred on their tick. With stepNumber 5, intervalPartition is 0.2,
        // so on a 0 to 10 axis the tick at 4 sits at 0.4 and gets a row from 0.3 to 0.5. The first
        // and last rows reach half a row beyond 0 and 1.
        intervalPartition = 1f / _stepInfo.stepNumber;
        middle = min;

        size = 0;

        // Runs stepNumber + 1 times so both the bottom tick (min) and the top tick
        // (lastGraduation) are labelled.
        for (int step = 0; step <= _stepInfo.stepNumber; ++step)
        {
            size = Mathf.InverseLerp(min, lastGraduation, middle);
            CreateGraduation(middle, size - intervalPartition / 2, size + intervalPartition / 2);
            CreateLine(size - intervalPartition / 2, size + intervalPartition / 2);

            middle += _stepInfo.simpleStep;
        }
    }

    /// <summary>
    /// Generate the h graduation (x-axis).
    /// </summary>
    /// <param name="start">Begin size.</param>
    /// <param name="end">End size.</param>
    /// <param name="text">The text associated to this graduation. (will use localization event if any)</param>
    private void CreateLegendElement(float start, float end, string text)
    {
        if (!_legendPrefab)
            return;

        GameObject go = Instantiate(_legendPrefab.gameObject, _bottomArea.transform);
        Text legend = go.GetComponent<Text>();
        // With I2 terms on, the text is a translation key, and a null lookup result falls back to
        // the raw key.
        legend.text = (_useI2TermsForLegend ? LocalizationManager.GetTranslation(text): text) ?? text;
        RectTransform rect = go.GetComponent<RectTransform>();
        rect.anchorMin = new Vector2(start, 0);
        rect.anchorMax = new Vector2(end, 1);

        // Zero position and size delta make the element fill exactly the rectangle its anchors
        // describe, so the layout is expressed entirely in 0 to 1 fractions of the parent area.
        rect.anchoredPosition = new Vector2(0, 0);
        rect.sizeDelta = new Vector2(0, 0);

        _legendElements.Add(legend);
    }

    /// <summary>
    /// Get the prefab to use.
    /// </summary>
    /// <returns>The bar.</returns>
    protected virtual Bar GetBarPrefab()
    {
        // Subclasses can override this to supply another bar prefab; a null result makes CreateBar
        // draw nothing.
        return _barPrefab;
    }

    /// <summary>
    /// Generate a bar.
    /// </summary>
    /// <param name="start">Begin size.</param>
    /// <param name="end">End size.</param>
    /// <param name="heightPercentage">The value representing the bar's height</param>
    /// <param name="value">The real value of the graduation</param>
    private void CreateBar(float start, float end, float heightPercentage, float value)
    {
        // The filter is checked before instantiating anything, so a rejected value leaves an empty
        // slot.
        if (!_filter(value))
            return;

        Bar prefab = GetBarPrefab();

        if (!prefab)
            return;

        GameObject go = Instantiate(prefab.gameObject, _centerArea.transform);
        Bar bar = go.GetComponent<Bar>();
        RectTransform rect = go.GetComponent<RectTransform>();
        rect.anchorMin = new Vector2(start, 0);
        // The top anchor is the height fraction, so a value at lastGraduation fills the full
        // height and one at or below min has none.
        rect.anchorMax = new Vector2(end, heightPercentage);

        rect.anchoredPosition = new Vector2(0, 0);
        rect.sizeDelta = new Vector2(0, 0);

        // The label shows the unclamped value, and its position is chosen after the anchors are
        // set so it reflects the bar's new height.
        bar.SetText(String.Format("{0:" + _valueFormat + "}", value));
        bar.UpdateTextPosition();

        _bars.Add(bar);
    }

    /// <summary>
    /// Generate the y graduation (y-axis).
    /// </summary>
    /// <param name="currentGraduation">The graduation value</param>
    /// <param name="heightBefore">Begin height of grid representing y graduation.</param>
    /// <param name="heightAfter">End height of grid representing y graduation.</param>
    private void CreateGraduation(float currentGraduation, float heightBefore, float heightAfter)
    {
        if (!_graduationPrefab)
            return;

        GameObject go = Instantiate(_graduationPrefab.gameObject, _leftArea.transform);
        // Tick labels use _graduationFormat, so with F1 a tick at 2.5 reads 2.5.
        go.GetComponent<Graduation>().SetValue(String.Format("{0:" + _graduationFormat + "}", currentGraduation));
        RectTransform rect = go.GetComponent<RectTransform>();
        rect.anchorMin = new Vector2(0, heightBefore);
        rect.anchorMax = new Vector2(1, heightAfter);

        rect.anchoredPosition = new Vector2(0, 0);
        rect.sizeDelta = new Vector2(0, 0);

        _graduations.Add(go.GetComponent<Graduation>());
    }

    /// <summary>
    /// Generate a line linked to a graduation, that allow us to gauge bar's values.
    /// </summary>
    /// <param name="heightBefore">The height difference with the previous line.</param>
    /// <param name="heightAfter">The height difference with the next line.</param>
    private void CreateLine(float heightBefore, float heightAfter)
    {
        if (!_linePrefab)
            return;

        // Lines go into the centre area with the same vertical band as their graduation, so each
        // line runs level with its tick label.
        GameObject go = Instantiate(_linePrefab, _centerArea.transform);
        RectTransform rect = go.GetComponent<RectTransform>();
        rect.anchorMin = new Vector2(0, heightBefore);
        rect.anchorMax = new Vector2(1, heightAfter);

        rect.anchoredPosition = new Vector2(0, 0);
        rect.sizeDelta = new Vector2(0, 0);
        _lines.Add(go);
    }

    private bool Filter_Always(float value) { return true; }
    private bool Filter_Never(float value) { return false; }
    /// <summary>
    /// Equals and NotEquals use exact float equality, so a value that differs only by rounding
    /// error counts as unequal.
    /// </summary>
    private bool Filter_Equals(float value) { return value == _acceptIf_value; }
    private bool Filter_NotEquals(float value) { return !Filter_Equals(value); }
    private bool Filter_Lower(float value) { return value < _acceptIf_value; }
    private bool Filter_Greater(float value) { return value > _acceptIf_value; }
    private bool Filter_LowerEquals(float value) { return value <= _acceptIf_value; }
    private bool Filter_GreaterEquals(float value) { return value >= _acceptIf_value; }
}
