/*
 * Waits, after BeginWeightTracking, until both platform sides carry more than 8 units of buffered
 * weight for longer than _mustBeNonZeroForDuration seconds. It then validates and hides the
 * attached WaitingActionPopup and disables itself, and the popup's post-validation hook shows the
 * height popup.
 */
using UnityEngine;
using SolviraDevelopment.PlatformPackage.StaticVR;

[RequireComponent(typeof(WaitingActionPopup))]
public class PlacePatient : MonoBehaviour
{
    [SerializeField]
    private HeightPopup _heightPopup;

    [SerializeField]
    private float _mustBeNonZeroForDuration = 1.0f;
    private float _nonZeroForDuration;
    private const float _threshold = 8.0f;

    private bool _tracking;

    private void Awake()
    {
        GetComponent<WaitingActionPopup>().actionOnHideAfterValidation = DisplayHeightPopup;
    }

    void Update()
    {
        if (!_tracking) 
        {
            return;
        }

        if (StaticVR_Manager.Input.GetLeftWeight(true) > _threshold &&
            StaticVR_Manager.Input.GetRightWeight(true) > _threshold)
        {
            _nonZeroForDuration += Time.deltaTime;
        }
        else
        {
            // One frame with either side at or below the threshold restarts the count, so the load
            // must be held unbroken.
            _nonZeroForDuration = 0.0f;
        }

        if (_nonZeroForDuration > _mustBeNonZeroForDuration)
        {
            GetComponent<WaitingActionPopup>().ValidateThenHide();
            // Disabling stops Update, so the popup is validated only once.
            this.enabled = false;
        }
    }

    public void BeginWeightTracking() {
        _tracking = true;
    }

    private void DisplayHeightPopup() 
    {
        _heightPopup.Show();
    }
}
