/*
 * Drives a ring of direction buttons plus an all button that decide which recorded lines the
 * Recorder renders. _direction holds the selection: -1 means none, 8 means all, and 0 upwards
 * indexes _buttons and _buttonsSelection, which must share the same direction order. Clicking
 * toggles a direction. Each change updates the selection highlights, asks the recorder to render
 * the matching lines and raises DirectionSelectionChanged. Further methods recolour a button by
 * trial state, and ToggleSelectionLock blocks clicks while showing a disabled overlay.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
public class CircleButtons : MonoBehaviour
{

    [Tooltip("Buttons in direction order.")]
  [SerializeField] private List<GameObject> _buttons = new List<GameObject>();
  [Tooltip("Buttons selection in direction order.")]
  [SerializeField] private List<GameObject> _buttonsSelection = new List<GameObject>();
  [Tooltip("All buttons.")]
  [SerializeField] private GameObject _allButton = default;
  [Tooltip("All buttons selected gameObject.")]
  [SerializeField] private GameObject _allButtonSelected = default;
  [Tooltip("All buttons not selected gameObject.")]
  [SerializeField] private GameObject _allButtonUnselected = default;
  [Tooltip("The color the button should be when the trial is ongoing.")]
  [SerializeField] private Color _currentColor = Color.black;
  [Tooltip("The color the button should be when the trial is done with success")]
  [SerializeField] private Color _validationColor = Color.black;
  [Tooltip("The color the button should be when the trial is done with success")]
  [SerializeField] private Color _doneColor = Color.black;
  [Tooltip("The patient moves recorder")]
  [SerializeField]
  private Recorder _recorder = default;
  [Tooltip("Selection disabled object")]
  [SerializeField] private GameObject _selectionDisabled = default;
  private int _direction = -1;
  public int direction { get { return _direction; } }

  /// <summary>
  /// Raised after each selection change with -1, 8 or a direction index.
  /// </summary>
  public UnityEventInt DirectionSelectionChanged;
  /// <summary>
  /// Checked only by ToggleDirection and ToggleAllDirection, so SetSelectedDirection still changes
  /// the selection while locked.
  /// </summary>
  private bool _selectionLock = false;

  // Start is called before the first frame update
  void Start()
  {
      int i = 0;

      foreach (Button button in _buttons.Select(buttonGo => buttonGo.GetComponent<Button>()))
      {
          // Copies the counter so each listener captures its own index; capturing i itself would
          // make every button use the final count.
          int btnIdx = i;
          button.onClick.AddListener(() => ToggleDirection(btnIdx));
          ++i;
      }

    // The all button toggles rather than forces, so a second click clears the selection.
    _allButton.GetComponent<Button>().onClick.AddListener(() => ToggleAllDirection());

  }

    public void SetDirectionDone(Direction direction)
    {
        GameObject buttonGo = _buttons[(int)direction];
        buttonGo.GetComponent<Image>().color = _doneColor;
        buttonGo.GetComponent<Button>().interactable = true;
    }

    /// <summary>
    /// The button of the ongoing trial is coloured and made unclickable; the other state methods
    /// re-enable clicking.
    /// </summary>
    public void SetDirectionCurrent(Direction direction)
    {
        GameObject buttonGo = _buttons[(int)direction];
        buttonGo.GetComponent<Image>().color = _currentColor;
        buttonGo.GetComponent<Button>().interactable = false;
    }

    public void SetDirectionValidation(Direction direction)
    {
        GameObject buttonGo = _buttons[(int)direction];
        buttonGo.GetComponent<Image>().color = _validationColor;
        buttonGo.GetComponent<Button>().interactable = true;
    }

    /// <summary>
    /// Set the direction from a button or the editor.
    /// </summary>
    /// <param name="direction"></param>
    public void SetSelectedDirection(int direction)
    {
        // 8 goes to the all toggle, which flips the current state and honours the lock.
        if (direction == 8)
        {
            ToggleAllDirection();
            return;
        }
        // Every highlight is turned off first so at most one single-direction highlight is on
        // afterwards.
        _allButtonUnselected.SetActive(true);
        _allButtonSelected.SetActive(false);
        foreach (GameObject buttonsSelection in _buttonsSelection)
        {
            buttonsSelection.SetActive(false);
        }

        // Any negative value clears the selection and is stored as -1.
        if(direction <= -1)
        {
            _recorder.RenderLines(-1);
            _direction = -1;
            DirectionSelectionChanged.Invoke(_direction);
            return;
        }


        // direction must be a valid index into _buttonsSelection; any other value apart from 8
        // throws.
        _buttonsSelection[direction].SetActive(true);
        _direction = direction;
        _recorder.RenderLines(direction);

        DirectionSelectionChanged.Invoke(_direction);
    }

    /// <summary>
    /// Toggle a direction to be selected or not.
    /// </summary>
    /// <param name="direction"></param>
    public void ToggleDirection(int direction)
    {
        if (_selectionLock) return;
        // Clicking the direction that is already selected deselects it.
        if (direction <= -1 || _direction == direction)
        {
            SetSelectedDirection(-1);
            return;
        }

        SetSelectedDirection(direction);
    }


    public void ToggleAllDirection()
    {
        // Selects all unless all is already selected, in which case it clears.
        ToggleAllDirection(!(_direction == 8));
    }
    public void ToggleAllDirection(bool enabled, bool force = false)
    {
        // force lets calling code bypass the lock that blocks user clicks.
        if (_selectionLock && !force) return;

        if (enabled)
        {
            foreach (GameObject buttonsSelection in _buttonsSelection)
            {
                buttonsSelection.SetActive(true);
            }

            _direction = 8;
            _recorder.RenderAllLines();
            _allButtonUnselected.SetActive(false);
            _allButtonSelected.SetActive(true);


            DirectionSelectionChanged.Invoke(_direction);

            return;
        }


        Debug.Log("ToggleDirection All");

        _recorder.RenderLines(-1);
        _direction = -1;
        DirectionSelectionChanged.Invoke(_direction);
        _allButtonUnselected.SetActive(true);
        _allButtonSelected.SetActive(false);
        foreach (GameObject buttonsSelection in _buttonsSelection)
        {
            buttonsSelection.SetActive(false);
        }

    }

    /// <summary>
    /// Block/unblock buttons interaction.
    /// </summary>
    /// <param name="on">If true, the buttons will be set to non interactible.</param>
    public void ToggleSelectionLock(bool on)
    {
        // The overlay object is shown while the lock is on and hidden when it is released.
        _selectionLock = on;
        _selectionDisabled.SetActive(on);
    }

    /// <summary>
    /// Restores white and disables clicking on that direction's button.
    /// </summary>
    public void ResetDirection(Direction direction)
    {
        GameObject buttonGo = _buttons[(int)direction];
        buttonGo.GetComponent<Image>().color = Color.white;
        buttonGo.GetComponent<Button>().interactable = false;
    }

    public bool allButtonSelected
    {
        get
        {
            return _direction == 8;
        }
    }
}
