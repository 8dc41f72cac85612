/*
 * Turns a click on this RectTransform into a position from 0 to 1 on each axis, measured from
 * minus half to plus half the rect's size around its local origin. It then raises pointerClicked
 * with that position.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(RectTransform))]
public class RelativeClickObserver : MonoBehaviour, IPointerClickHandler
{
    public UnityEventVector2 pointerClicked;

    private RectTransform _rectTransform;

    public void Awake()
    {
        _rectTransform = GetComponent<RectTransform>();
    }

    public void OnPointerClick(PointerEventData eventData)
    {

        Vector2 screenPressPosition;
        // A null camera is what RectTransformUtility expects for a Screen Space Overlay canvas.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(_rectTransform, eventData.position, null, out screenPressPosition);
        Rect screenRect = _rectTransform.rect;

        // InverseLerp clamps, so points outside the range give 0 or 1. Example: width 200 and
        // local x 50 give 0.75.
        Vector2 relativeScreenPressPosition = new Vector2(Mathf.InverseLerp(-screenRect.width / 2.0f, screenRect.width / 2.0f, screenPressPosition.x),
                                                          Mathf.InverseLerp(-screenRect.height / 2.0f, screenRect.height / 2.0f, screenPressPosition.y));
        pointerClicked.Invoke(relativeScreenPressPosition);
    }
}
