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
    private Vector2 _min, _max;

    public List<Vector2> datas
    {
        get => _datas;
        set
        {
            _datas = value;
            _min = new Vector2(_datas.Select(d => d.x).DefaultIfEmpty(0).Min(), _datas.Select(d => d.y).DefaultIfEmpty(0).Min());
            _max = new Vector2(_datas.Select(d => d.x).DefaultIfEmpty(0).Max(), _datas.Select(d => d.y).DefaultIfEmpty(0).Max());
            _curve.positionCount = _datas.Count;
            _curve.SetPositions(_datas.Select(ToLocal).ToArray());
        }
    }

    /// <summary>
    /// The position of a data point in this object's rect.
    /// </summary>
    public Vector3 ToLocal(Vector2 data)
    {
        Rect rect = GetComponent<RectTransform>().rect;
        return new Vector3(rect.x + Mathf.InverseLerp(_min.x, _max.x, data.x) * rect.width, rect.y + Mathf.InverseLerp(_min.y, _max.y, data.y) * rect.height, 0);
    }

    /// <summary>
    /// The x value at a fraction of the rect's width (0 left, 1 right).
    /// </summary>
    public float XAt(float relativeX) => Mathf.Lerp(_min.x, _max.x, relativeX);

    /// <summary>
    /// The y value of the data point whose x is nearest.
    /// </summary>
    public float YAt(float x) => _datas.OrderBy(d => Mathf.Abs(d.x - x)).Select(d => d.y).DefaultIfEmpty(0).First();
}
