/*
 * Moves the patient marker every frame. When Variables.GamepadOverride is set, the marker follows
 * the gamepad axes. Otherwise it follows the platform's buffered weight readings, and
 * weightDetected records whether someone is standing on it. When Goal is assigned, a direction
 * indicator is also turned toward it.
 */
using UnityEngine;
using SolviraDevelopment.PlatformPackage.StaticVR;

public class Patient : MonoBehaviour
{
    [SerializeField]
    private Transform _directionIndicator;
    public Transform Goal;

    /// <summary>
    /// Determines if the platform detection saw the patient is on the platform.
    /// </summary>
    public bool weightDetected { get; private set; }

    /// <summary>
    /// Updates the patient position using Input, recomputing the weight detection (weightDetected).
    /// </summary>
    void Update()
    {
        if (Variables.GamepadOverride)
        {
            transform.localPosition = new Vector3(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"), transform.localPosition.z);
        }
        else
        {
            float totalWeight = StaticVR_Manager.Input.GetTotalWeight(true);
            // A total weight below 2, or at or above 2000, counts as nobody on the platform:
            // weightDetected is cleared and the marker returns to the local origin.
            if (2.0f <= totalWeight && totalWeight < 2000.0f)
            {
                weightDetected = true;
                transform.localPosition = PlatformInputHandler.GetFinalPosition(Variables.PatientHeight);
            }
            else
            {
                weightDetected = false;
                transform.localPosition = new Vector2(0, 0);
            }
        }

        if (Goal != null)
        {
            // The angle of the Goal-to-patient vector from +X is negated and offset by 180.
            // Applied about -Z, this turns the indicator's +X axis from the patient toward Goal.
            float angle = -Vector2.SignedAngle(new Vector2(1, 0), new Vector2(transform.position.x, transform.position.y) - new Vector2(Goal.position.x, Goal.position.y)) + 180;
            _directionIndicator.localRotation = Quaternion.AngleAxis(angle, new Vector3(0, 0, -1));
        }
    }

    public void ToggleDirection(bool on)
    {
        _directionIndicator.gameObject.SetActive(on);
    }

}
