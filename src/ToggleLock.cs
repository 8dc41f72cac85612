/*
 * Locks a Toggle: while Toggled is true, the Toggle is not interactable and the optional lock
 * indicator is shown. Setting Toggled, or calling Toggle, applies only a changed value, while
 * OnValidate reapplies the serialized value in the editor.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class ToggleLock : MonoBehaviour
{
    private Toggle _toggle;

    [SerializeField]
    private GameObject _lockIndicator;

    [SerializeField, Tooltip("true to lock the toggle, false otherwise.")]
    private bool _toggled;

    private bool _awaken;

    public bool Toggled { get => _toggled; set => Toggle(value); }

    public void Toggle(bool on)
    {
        if (_toggled == on) return;
        Toggle_Implementation(on);
    }

    private void Toggle_Implementation(bool on)
    {
        // Needed when this runs before Awake, for example on an inactive object, so _toggle is
        // fetched before use.
        EnsureAwake();
        _toggled = on;
        _toggle.interactable = !_toggled;
        if (_lockIndicator)
            _lockIndicator.SetActive(_toggled);
    }

    private void Awake()
    {
        _toggle = GetComponent<Toggle>();
        _awaken = true;
    }

    private void EnsureAwake()
    {
        if (_awaken) return;
        Awake();
    }

    private void OnValidate()
    {
        _toggle = GetComponent<Toggle>();
        Toggle_Implementation(_toggled);
    }
}
