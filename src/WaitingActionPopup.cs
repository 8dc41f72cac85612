/*
 * Shows and hides a popup root; validating sets the tick animator's Ticked flag, then after the
 * configured delay hides the popup and runs the callback if one is set.
 */
using UnityEngine;
using UnityEngine.Events;

public class WaitingActionPopup : MonoBehaviour
{
    [SerializeField]
    [Tooltip("The time after which the popup will be hidden once it is validated")]
    private float _disappearDuration = 0.8f;

    [SerializeField]
    private GameObject _root;

    [SerializeField]
    private Animator _tickAnimator;

    public UnityAction actionOnHideAfterValidation;

    public void Show()
    {
        _root.SetActive(true);
    }

    public void Hide()
    {
        _root.SetActive(false);
    }

    private void HideWithValidation()
    {
        Hide();
        if (actionOnHideAfterValidation != null) actionOnHideAfterValidation();
    }

    public void ValidateThenHide()
    {
        _tickAnimator.SetBool("Ticked", true);
        // Invoke finds the method by name, so renaming HideWithValidation would stop the delayed
        // hide without a compile error.
        Invoke("HideWithValidation", _disappearDuration);
    }
}
