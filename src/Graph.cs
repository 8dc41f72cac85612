using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Draws a curve into its line renderer, scaled into this object's rect.
/// </summary>
[RequireComponent(typeof(RectTransform))]
public class Graph : MonoBehaviour
{
    [SerializeField]
    [Tooltip("The line renderer drawing the curve.")]
    private LineRenderer _curve = default;

    private List<Vector2> _datas = new List<Vector2>();

    public List<Vector2> datas
    {
        get => _datas;
        set
        {
            _datas = value;
            _curve.positionCount = _datas.Count;
            _curve.SetPositions(_datas.Select(ToLocal).ToArray());
        }
    }

    private Vector2 min => new Vector2(_datas.Select(d => d.x).DefaultIfEmpty(0).Min(), _datas.Select(d => d.y).DefaultIfEmpty(0).Min());
    private Vector2 max => new Vector2(_datas.Select(d => d.x).DefaultIfEmpty(0).Max(), _datas.Select(d => d.y).DefaultIfEmpty(0).Max());

    /// <summary>
    /// The position of a data point in this object's rect.
    /// </summary>
    public Vector3 ToLocal(Vector2 data)
    {
        Rect rect = GetComponent<RectTransform>().rect;
        return new Vector3(rect.x + Mathf.InverseLerp(min.x, max.x, data.x) * rect.width, rect.y + Mathf.InverseLerp(min.y, max.y, data.y) * rect.height, 0);
    }

    /// <summary>
    /// The x value at a fraction of the rect's width (0 left, 1 right).
    /// </summary>
    public float XAt(float relativeX) => Mathf.Lerp(min.x, max.x, relativeX);

    /// <summary>
    /// The y value of the data point whose x is nearest.
    /// </summary>
    public float YAt(float x) => _datas.OrderBy(d => Mathf.Abs(d.x - x)).Select(d => d.y).DefaultIfEmpty(0).First();
}
