using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the patient height the test uses once the patient stands on the platforms, then ticks and hides.
/// </summary>
[RequireComponent(typeof(WaitingActionPopup))]
public class HeightPopup : MonoBehaviour
{
    [SerializeField]
    [Tooltip("The text showing the patient height.")]
    private Text _heightText = default;

    public void Show()
    {
        _heightText.text = $"{Variables.PatientHeight} cm";
        GetComponent<WaitingActionPopup>().Show();
        GetComponent<WaitingActionPopup>().ValidateThenHide();
    }
}
