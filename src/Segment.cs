/*
 * Line limited to the span from Start to End = Start + Vector. Progress measures position along
 * it, 0 at Start and 1 at End. Intersections are first solved on the infinite lines and then kept
 * only where progress falls in [0, 1]. A collinear overlap comes back as Infinite with its two
 * bounds.
 */
using System;
using System.Linq;

using UnityEngine;

public class Segment : Line {
    public Vector2 End { get { return Start + Vector; } }

    public Segment(Vector2 start, Vector2 vector) : base(start, vector)
    {
    }

    /// <summary>
    /// Hides Line.WithPoints so the result is a Segment.
    /// </summary>
    new public static Segment WithPoints(Vector2 start, Vector2 end)
    {
        return new Segment(start, end - start);
    }

    /// <summary>
    /// Assumes the point lies on the line. For axis-aligned segments only the varying coordinate is
    /// used; otherwise both progresses are computed and the one larger in absolute value is
    /// returned. For Start (0,0) and End (4,2), the point (2,1) gives 0.5 on both axes.
    /// </summary>
    public float GetProgressOf(Vector2 point)
    {
        if (Mathf.Abs(this.Vector.x) < Mathf.Epsilon)
        {
            return LOSUtilities.InverseLerpUnclamped(Start.y, End.y, point.y);
        }
        else if (Mathf.Abs(this.Vector.y) < Mathf.Epsilon)
        {
            return LOSUtilities.InverseLerpUnclamped(Start.x, End.x, point.x);

        }
        else
        {
            float yProgress = LOSUtilities.InverseLerpUnclamped(Start.y, End.y, point.y);
            float xProgress = LOSUtilities.InverseLerpUnclamped(Start.x, End.x, point.x);
            if (Mathf.Abs(yProgress) > Mathf.Abs(xProgress))
            {
                return yProgress;
            }
            else
            {
                return xProgress;
            }
        }
    }

    public override Intersection2D IntersectionWith(Line line)
    {
        Intersection2D intersections = base.IntersectionWith(line);
        switch (intersections.type)
        {
            case Intersection2D.Type.None:
                return intersections;
            case Intersection2D.Type.Infinite:
                // Coincident lines share the whole segment, so its own bounds are returned.
                return Intersection2D.Infinite(Start, End);
            case Intersection2D.Type.Single:
                Vector2 intersection = intersections.points[0];
                float progress = GetProgressOf(intersection);
                // Both ends are inclusive, so a line through an endpoint still counts.
                if (0 <= progress && progress <= 1)
                {
                    return intersections;
                }                
                return Intersection2D.None();
            default:
                throw new ApplicationException("This case should not happen.");
        }
    }

    public Intersection2D IntersectionWith(Segment segment)
    {
        // The cast picks the virtual Line overload, which runs the override above, so the result
        // is already clipped to this segment.
        Intersection2D lineIntersection = IntersectionWith(segment as Line);
        switch (lineIntersection.type)
        {
            case Intersection2D.Type.None:
                return lineIntersection;
            case Intersection2D.Type.Infinite:
                // Collinear: the overlap is the other segment's span, cut to this segment's bounds.
                float startProgress = GetProgressOf(segment.Start);
                float endProgress = GetProgressOf(segment.End);
                // Clamps the other segment's progress range to [0, 1]. Progresses 1.5 and -0.5
                // give from 0 and to 1, the whole segment; 1.2 and 2 give from 1.2 > to 1, so
                // there is no overlap.
                float from = Mathf.Max(0, Mathf.Min(startProgress, endProgress));
                float to = Mathf.Min(1, Mathf.Max(startProgress, endProgress));
                if (from > to)
                {
                    return Intersection2D.None();
                }
                // The segments touch at a single end point.
                if (from == to)
                {
                    return Intersection2D.Single(Start + Vector * from);
                }
                return Intersection2D.Infinite(Start + Vector * from, Start + Vector * to);
            case Intersection2D.Type.Single:
                Vector2 intersection = lineIntersection.points[0];
                float progress = GetProgressOf(intersection);
                if (0 <= progress && progress <= 1)
                {
                    // The other segment's override re-solves against this one as a line and keeps
                    // the point only if it is also within its own span, so a Single result lies on
                    // both segments.
                    return segment.IntersectionWith(this as Line);
                }
                return Intersection2D.None();
            default:
                throw new ApplicationException("This case should not happen.");
        }
    }

    public override string ToString()
    {
        return $"Segment going from ({Start.x:F2}, {Start.y:F2}) to ({End.x:F2}, {End.y:F2})";
    }
    }
