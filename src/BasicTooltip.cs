/*
 * Shows the assigned tooltip object while the pointer is over this UI element and hides it at
 * Awake and on exit; with none assigned, every handler does nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class BasicTooltip : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField]
    private GameObject _tooltip = default;


    private void Awake()
    {
        if (!_tooltip) return;

        _tooltip.SetActive(false);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!_tooltip) return;

        _tooltip.SetActive(true);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (!_tooltip) return;

        _tooltip.SetActive(false);
    }
}
