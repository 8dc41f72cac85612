/*
 * Result of a 2D intersection query: a type tag plus the points found. Every factory sets a
 * non-null points array. Infinite carries either no points or the two ends of a shared span.
 */
using System;

using UnityEngine;

public struct Intersection2D
{
    public enum Type {None, Single, Multiple, Infinite};
    public Type type;
    public Vector2[] points;

    public static Intersection2D None()
    {
        return new Intersection2D { type = Type.None, points = new Vector2[] {} };
    }

    public static Intersection2D Infinite()
    {
        return new Intersection2D { type = Type.Infinite, points = new Vector2[] { } };
    }

    /// <summary>
    /// Used by Segment to report the two ends of a collinear overlap.
    /// </summary>
    public static Intersection2D Infinite(Vector2 bound0, Vector2 bound1)
    {
        return new Intersection2D { type = Type.Infinite, points = new Vector2[] { bound0, bound1 } };
    }

    public static Intersection2D Single(Vector2 intersectionPoint)
    {
        return new Intersection2D { type = Type.Single, points = new Vector2[] { intersectionPoint } };
    }

    public static Intersection2D Multiple(Vector2[] intersections)
    {
        return new Intersection2D { type = Type.Multiple, points = intersections };
    }

    /// <summary>
    /// Picks the type from the point count: zero gives None, one gives Single and more gives
    /// Multiple; it never yields Infinite.
    /// </summary>
    public static Intersection2D Auto(Vector2[] intersections)
    {
        switch (intersections.Length)
        {
            case 0:
                return None();
            case 1:
                return Single(intersections[0]);
            default:
                return Multiple(intersections);
        }
    }
}
