/*
 * Waits until the total weight stays below 1 for longer than _mustBeZeroForDuration seconds, then
 * validates and hides this popup and stops checking. Once the popup hides, the place-patient popup
 * appears and weight tracking begins.
 */
using UnityEngine;
using SolviraDevelopment.PlatformPackage.StaticVR;

[RequireComponent(typeof(WaitingActionPopup))]
public class ScalePlatformToZero : MonoBehaviour
{
    [SerializeField]
    private WaitingActionPopup _placePatientPopup;
    [SerializeField]
    private PlacePatient _placePatient;
    [SerializeField]
    private float _mustBeZeroForDuration = 1f;

    private float _zeroForDuration;

    private const float _threshold = 1f;

    private void Awake()
    {
        GetComponent<WaitingActionPopup>().actionOnHideAfterValidation = DisplayPlacePatientPopup; // subscribe event
    }

    private void Update()
    {
        if (StaticVR_Manager.Input.GetTotalWeight(true) < _threshold)
        {
            _zeroForDuration += Time.deltaTime;
        }
        else
        {
            // Any frame at or above the threshold restarts the count, so with the default of 1 s
            // the weight must stay low for about 60 frames in a row at 60 fps.
            _zeroForDuration = 0f;
        }

        if (_zeroForDuration > _mustBeZeroForDuration)
        {
            GetComponent<WaitingActionPopup>().ValidateThenHide();
            enabled = false;
        }
    }

    private void DisplayPlacePatientPopup()
    {
        _placePatientPopup.Show();
        _placePatient.BeginWeightTracking();
    }
}
