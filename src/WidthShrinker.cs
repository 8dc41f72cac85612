using System.Collections.Generic;
using UnityEngine;
using System.Linq;


// Adapts the width of a rect transform, the assumption is that transform is completed by "Width" of children rects
// Allows a variable amount of UI children to disappear and others to take the rest of the space
// It will observe the children rect to change the width of its owner when content is desactivated
[RequireComponent(typeof(RectTransform))]
public class WidthShrinker : MonoBehaviour
{
    [SerializeField]
    [Tooltip("The rects to take into account when computing the necessary width")]
    List<RectTransform> _rects = new List<RectTransform>();

    [SerializeField]
    private float _spacing;

    [SerializeField]
    private float _marginLeft;

    [SerializeField]
    private float _marginRight;

    private RectTransform _rectTransform;

    void Awake()
    {
        _rectTransform = GetComponent<RectTransform>();
    }

    private void Update()
    {
        // Recomputes only when this transform or one of the listed rects reports a change.
        if (transform.hasChanged || _rects.Any(rect => rect.transform.hasChanged))
            _rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, RecomputeWidth());
    }

    private float RecomputeWidth()
    {
        float totalWidth = 0;
        // Deactivated rects take no room.
        var activeRects = _rects.Where(rect => rect.gameObject.activeSelf).ToList();
        foreach (var rect in activeRects)
            totalWidth += rect.rect.width;

        // Three active rects of width 100 with spacing 10 and margins 5 give 5 + 300 + 20 + 5 = 330.
        // With no active rects, only the two margins remain.
        float totalSpacing = activeRects.Count == 0 ? 0 : ((activeRects.Count - 1) * _spacing);
        return _marginLeft + totalWidth + totalSpacing + _marginRight;
    }
}
