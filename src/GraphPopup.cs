using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Lets the practitioner pick the reaction time among candidates on the velocity curve: a click on the
/// graph selects the nearest candidate, confirm sends its time, cancel sends nothing.
/// </summary>
public class GraphPopup : MonoBehaviour
{
    [SerializeField] [Tooltip("The root element of the popup.")] private GameObject _root = default;
    [SerializeField] [Tooltip("The velocity graph.")] private Graph _graph = default;
    [SerializeField] [Tooltip("The rest threshold line.")] private LineRenderer _horizontalLine = default;
    [SerializeField] [Tooltip("The click observer of the graph area.")] private RelativeClickObserver _graphArea = default;
    [SerializeField] [Tooltip("The confirm button.")] private Button _confirmButton = default;
    [SerializeField] [Tooltip("The cancel button.")] private Button _cancelButton = default;
    [SerializeField] [Tooltip("The marker of a candidate, cloned under the graph.")] private Image _candidatePrefab = default;
    [SerializeField] private Color _candidateColor = Color.black;
    [SerializeField] private Color _selectedCandidateColor = Color.red;

    public UnityEventFloat SelectionConfirmed;
    public UnityEvent SelectionCanceled;

    private readonly List<(float time, Image marker)> _candidates = new List<(float time, Image marker)>();
    private int _selected = -1;

    public List<Vector2> datas
    {
        get => _graph.datas;
        set => _graph.datas = value;
    }

    private void Awake()
    {
        _graphArea.pointerClicked.AddListener(relative => SelectNearest(_graph.XAt(relative.x)));
        _confirmButton.onClick.AddListener(OnConfirmButtonClicked);
        _cancelButton.onClick.AddListener(OnCancelButtonClicked);
        _root.SetActive(false);
    }

    public void Show()
    {
        _root.SetActive(true);
    }

    public void SetHorizontalLine(float y)
    {
        _horizontalLine.positionCount = 2;
        _horizontalLine.SetPositions(new[] { _graph.ToLocal(new Vector2(_graph.XAt(0), y)), _graph.ToLocal(new Vector2(_graph.XAt(1), y)) });
    }

    public void ClearCandidates()
    {
        foreach (var candidate in _candidates)
            Destroy(candidate.marker.gameObject);
        _candidates.Clear();
        _selected = -1;
    }

    /// <summary>
    /// Adds a marker on the curve at that time; a selected candidate replaces the current selection.
    /// </summary>
    public void AddCandidate(float time, bool selected)
    {
        Image marker = Instantiate(_candidatePrefab.gameObject, _graph.transform).GetComponent<Image>();
        marker.GetComponent<RectTransform>().anchoredPosition = _graph.ToLocal(new Vector2(time, _graph.YAt(time)));
        _candidates.Add((time, marker));
        Select(selected ? _candidates.Count - 1 : _selected);
    }

    private void SelectNearest(float time)
    {
        if (_candidates.Count == 0)
            return;
        Select(_candidates.IndexOf(_candidates.OrderBy(c => Mathf.Abs(c.time - time)).First()));
    }

    private void Select(int index)
    {
        _selected = index;
        for (int i = 0; i < _candidates.Count; i++)
            _candidates[i].marker.color = i == _selected ? _selectedCandidateColor : _candidateColor;
    }

    private void OnConfirmButtonClicked()
    {
        if (_selected < 0)
            return;
        SelectionConfirmed.Invoke(_candidates[_selected].time);
        Close();
    }

    private void OnCancelButtonClicked()
    {
        SelectionCanceled.Invoke();
        Close();
    }

    /// <summary>
    /// The listeners are dropped, since each reaction time selection adds its own.
    /// </summary>
    private void Close()
    {
        _root.SetActive(false);
        SelectionConfirmed.RemoveAllListeners();
        SelectionCanceled.RemoveAllListeners();
    }
}
