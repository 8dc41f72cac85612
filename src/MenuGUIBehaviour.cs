/*
 * Menu screen controller that copies UI state into the static Variables settings: order mode,
 * autovalidation, manual reaction time, patient age and height. The Start coroutine turns on the
 * communication handler, then syncs the direction selector and the start button. The order
 * controls and the ghost order dropdown mirror each other. The clockwise, counterclockwise and
 * random controls write dropdown indices 0, 1 and 2. A dropdown change sets the matching toggle or
 * clicks the random button.
 */
using System;
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

using SolviraDevelopment.PlatformPackage.StaticVR;
using SolviraDevelopment.PlatformPackage.StaticVR.Clients;
using SolviraDevelopment.PlatformPackage.StaticVR.Communication;
using System.Linq;
using TMPro;

public class MenuGUIBehaviour : MonoBehaviour
{
    [SerializeField]
    [Tooltip("The toggle that manages the state of autovalidation")]
    private Toggle _autovalidation = default;
    [SerializeField]
    [Tooltip("The toggle for triggering clockwise order.")]
    private CustomToggle _clockwiseToggle = default;
    [SerializeField]
    [Tooltip("The toggle for triggering counterclockwise order.")]
    private CustomToggle _counterclockwiseToggle = default;
    [SerializeField]
    [Tooltip("The button for triggering a random order generation.")]
    private Button _randomButton = default;
    [SerializeField]
    [Tooltip("The toggle that enables/disabled the direction selector area.")]
    private Toggle _partialTestToggle = default;
    [SerializeField]
    [Tooltip("The direction selector.")]
    private DirectionSelector _directionSelector = default;
    [SerializeField]
    [Tooltip("The start button that will be disabled if the test is not valid.")]
    private Button _startButton = default;
    [SerializeField]
    [Tooltip("The communication manager handler that will be enabled by the script. The gameobject should not be active by default for having a good behaviour for this script.")]
    private CommunicationManagerHandler _communicationManagerHandler = default;
    [SerializeField]
    [Tooltip("The dropdown keeping the order type for gp communication.")]
    private Dropdown _ghostOrderDropdown = default;

    /// <summary>
    /// Read every frame into Variables.age; the Text below feeds Variables.PatientHeight.
    /// </summary>
    public Text age;
    public Text taille;

    private IEnumerator Start()
    {
        // The handler is turned on here, and waiting until the end of the frame gives it time to
        // start before the selector reads ghost state.
        _communicationManagerHandler.gameObject.SetActive(true);
        yield return new WaitForEndOfFrame();

        _directionSelector.UpdateFromGhost();
        OnDirectionSelectorDirectionChanged();
        // Partial testing is on when any direction toggle is off; all directions on means a full
        // test.
        _partialTestToggle.isOn = !_directionSelector.GetDirectionToggleState().All(dirBool => dirBool.Value);
        // Called explicitly because assigning isOn raises no change event when the value is
        // unchanged, and the selector's Disabled state must still match.
        OnPartialTestButtonToggled(_partialTestToggle.isOn);
    }

    /// <summary>
    /// Fields are parsed every frame; unreadable text sets age to 0 and the patient height to 165.
    /// </summary>
    private void Update()
    {
        try
        {
            Variables.age = int.Parse(age.text);
        }
        catch (Exception)
        {
            Variables.age = 0;
        }

        try
        {
            Variables.PatientHeight = int.Parse(taille.text);
        }
        catch (Exception)
        {
            Variables.PatientHeight = 165;
        }
    }

    public void OnAutovalidationToggled(bool on)
    {
        Variables.Autovalidate = on;
    }

    public void OnManualReactionTimeToggled(bool on)
    {
        Variables.ManualReactionTimeSelection = on;
    }

    public void OnClockwiseToggled(bool on)
    {
        if (on)
        {
            Variables.OrderMode = OrderMode.OrderedCW;
            _directionSelector.RegenerateOrder();

            // Index 0 maps back to OrderedCW through the OrderMode cast in
            // OnGhostOrderDropdownValueChanged.
            _ghostOrderDropdown.value = 0;
        }
    }

    public void OnCounterClockwiseToggled(bool on)
    {
        if (on)
        {
            Variables.OrderMode = OrderMode.OrderedCCW;
            _directionSelector.RegenerateOrder();

            _ghostOrderDropdown.value = 1;
        }
    }

    public void OnRandomButtonClicked()
    {
        Variables.OrderMode = OrderMode.Random;
        // Random order replaces both directional orders, so both toggles are cleared before the
        // selector regenerates.
        _clockwiseToggle.IsToggled = false;
        _counterclockwiseToggle.IsToggled = false;
        _directionSelector.RegenerateOrder();

        _ghostOrderDropdown.value = 2;
    }

    public void OnPartialTestButtonToggled(bool on)
    {
        _directionSelector.Disabled = !on;
    }

    public void OnDirectionSelectorDirectionChanged()
    {
        // Start is enabled when at least one direction has an order value; if every entry is null,
        // it is disabled.
        _startButton.interactable = !Variables.ObjectiveOrder.All((int? order) => !order.HasValue);
    }

    public void OnGhostOrderDropdownValueChanged(int index)
    {
        // The cast assumes the dropdown's option positions follow the OrderMode values. An index
        // matching no case does nothing.
        OrderMode orderMode = (OrderMode)index;
        switch (orderMode)
        {
            case OrderMode.OrderedCW:
                _clockwiseToggle.IsToggled = true;
                break;
            case OrderMode.OrderedCCW:
                _counterclockwiseToggle.IsToggled = true;
                break;
            case OrderMode.Random:
                _randomButton.onClick.Invoke();
                break;
        }
    }
}
