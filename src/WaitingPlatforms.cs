using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SolviraDevelopment.PlatformPackage.StaticVR;

// A WaitingActionPopup expected to ask the user to place the patient on the platforms, until they are all reading data.
// A client events can be connected to the actionOnHideAfterValidation, we will use it to display the next waiting popup
[RequireComponent(typeof(WaitingActionPopup))]
public class WaitingPlatforms : MonoBehaviour
{
    [SerializeField]
    private List<Button> _tareButtons = new List<Button>();

    [SerializeField]
    private WaitingActionPopup _placePatientPopup;

    private void Awake()
    {
        // Assignment replaces any callback already set on the popup.
        GetComponent<WaitingActionPopup>().actionOnHideAfterValidation = DisplayPlacePatientPopup;
        // Tare buttons stay locked until every platform reports reading data.
        foreach (var b in _tareButtons)
            b.interactable = false;
    }

    private void Update()
    {
        if (StaticVR_Manager.GetState() == StaticVR_Manager.PlatformState.AllPlatformsReading)
        {
            GetComponent<WaitingActionPopup>().ValidateThenHide();
            foreach (var b in _tareButtons)
                b.interactable = true;
            // Disabling the component stops Update, so the validation and the button unlock happen
            // once.
            enabled = false;
        }
    }

    private void DisplayPlacePatientPopup()
    {
        _placePatientPopup.Show();
        _placePatientPopup.GetComponent<PlacePatient>().BeginWeightTracking();
    }
}
