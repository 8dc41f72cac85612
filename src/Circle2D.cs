using UnityEngine;

public struct Circle2D
{
    public Vector2 center;
    public float radius;

    public Circle2D(Vector2 center, float radius)
    {
        this.center = center;
        this.radius = radius;
    }

    /// <summary>
    /// Points on the circle count as inside.
    /// </summary>
    public bool Contains(Vector2 point)
    {
        return (point - center).sqrMagnitude <= radius * radius;
    }
}
