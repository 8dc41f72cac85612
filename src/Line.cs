using System;
using System.Linq;

using UnityEngine;

public class Line {
    // a 2D line (its name is not accurate with the definition of a line, which is a vector)
    // It must have a starting point and a direction
    // formula: Y = slope * X + direction
    public Vector2 Start;
    private Vector2 _vector;
    public Vector2 Direction
    {
        get
        {
            return _vector.normalized;
        }
    }
    public Vector2 Vector {
        get {
            return _vector;
        }
        set {
            // A zero vector has no direction, and normalized would return zero.
            if (value.sqrMagnitude == 0)
            {
                throw new ArgumentNullException("A line vector should not be null");
            }
            _vector = value;
        }
    }

    public bool IsVertical { get { return Mathf.Abs(_vector.x) <= Mathf.Epsilon; /* "==" does not exist for floats */ } }
    public bool IsHorizontal { get { return Mathf.Abs(_vector.y) <= Mathf.Epsilon; /* "==" does not exist for floats */ } }

    public Line(Vector2 start, Vector2 vector)
    {
        this.Start = start;
        this.Vector = vector;
    }

    public static Line WithPoints(Vector2 start, Vector2 end)
    {
        return new Line(start, end - start);
    }

    // Normalizing two vectors of one direction can leave them a few float roundings apart.
    private const float ParallelTolerance = 1e-6f;

    /// <summary>
    /// Directions are parallel when equal or opposite within ParallelTolerance.
    /// </summary>
    public bool IsParallelTo(Line other)
    {
        Vector2 direction = Direction;
        Vector2 otherDirection = other.Direction;

        float dirDiffX = otherDirection.x - direction.x;
        float dirDiffY = otherDirection.y - direction.y;

        float dirSumX = otherDirection.x + direction.x;
        float dirSumY = otherDirection.y + direction.y;

        return (Mathf.Abs(dirDiffX) < ParallelTolerance && Mathf.Abs(dirDiffY) < ParallelTolerance) ||
                (Mathf.Abs(dirSumX) < ParallelTolerance && Mathf.Abs(dirSumY) < ParallelTolerance);
    }

    public virtual Intersection2D IntersectionWith(Line other)
    {
        if (IsParallelTo(other))
        {
            // Parallel lines coincide if they share their start, or if the vector linking their
            // starts is parallel too; otherwise they never meet.
            if (other.Start == this.Start || this.IsParallelTo(new Line(this.Start, other.Start - this.Start)))
            {
                return Intersection2D.Infinite();
            }
            else
            {
                return Intersection2D.None();
            }
        }

        // Horizontal and vertical lines are handled first because slope division fails on vertical
        // lines.
        if (IsHorizontal)
        {
            return IntersectionWithSpecialLinesH(this, other);
        }
        if (other.IsHorizontal)
        {
            return IntersectionWithSpecialLinesH(other, this);
        }
        if (IsVertical)
        {
            return IntersectionWithSpecialLinesV(this, other);
        }
        if (other.IsVertical)
        {
            return IntersectionWithSpecialLinesV(other, this);
        }
        // Y(x) = Y'(x) -> slope*x + yZero = otherSlope*x + otherYZero
        // x = (otherYZero - yZero) / (slope - otherSlope)
        float slope = GetSlope();
        float otherSlope = other.GetSlope();
        float yZero = GetYWhenXIs0();
        // The parallel check above keeps slope and otherSlope apart, so this denominator is not
        // zero.
        float x = (other.GetYWhenXIs0() - yZero) / (slope - otherSlope);
        return Intersection2D.Single(new Vector2(x, GetY(x)));
    }

    private static Intersection2D IntersectionWithSpecialLinesHV(Line horizontal, Line vertical)
    {
        return Intersection2D.Single(new Vector2(vertical.Start.x, horizontal.Start.y));
    }

    private static Intersection2D IntersectionWithSpecialLinesH(Line horizontal, Line other)
    {
        if (other.IsVertical)
        {
            return IntersectionWithSpecialLinesHV(horizontal, other);
        }
        return Intersection2D.Single(new Vector2(other.GetX(horizontal.Start.y), horizontal.Start.y));
    }

    private static Intersection2D IntersectionWithSpecialLinesV(Line vertical, Line other)
    {
        if (other.IsHorizontal)
        {
            return IntersectionWithSpecialLinesHV(other, vertical);
        }
        return Intersection2D.Single(new Vector2(vertical.Start.x, other.GetY(vertical.Start.x)));
    }

    /// <summary>
    /// Circle is centered at the origin; the parameter is distance along the unit direction, so a
    /// is always 1.
    /// </summary>
    public Vector2[] IntersectionsWithCircle(float radius = 1)
    {
        float a = Direction.x * Direction.x + Direction.y * Direction.y;
        float b = 2 * (Start.x * Direction.x + Start.y * Direction.y);
        float c = Start.x * Start.x + Start.y * Start.y - radius * radius;
        return LOSUtilities.SolveEquation(a, b, c).Select(solution => Start + Direction * solution).ToArray();
    }

    public Line GetOrthogonal()
    {
        return new Line(Start, new Vector2(Direction.y, -Direction.x));
    }

    /// <summary>
    /// Maps the signed angle from -180 to 180 into 0 to 360, e.g. -90 gives 270.
    /// </summary>
    public float GetAbsoluteAngle()
    {
        float angle = Vector2.SignedAngle(new Vector2(1, 0), Direction);
        if (angle >= 0)
        {
            return angle;
        }
        return 360 + angle;
    }

    // Y = ax + b
    public float GetSlope()
    {
        // Infinite for vertical lines; callers check IsVertical first.
        return Direction.y / Direction.x;
    }

    public float GetYWhenXIs0()
    {
        // y(x) = ax + b -> b = y(x) - ax -> y(x) = y - ax
        return Start.y - GetSlope()*Start.x;
    }

    public float GetXWhenYIs0()
    {
        // y = ax + b
        // 0 = ax + b
        // -b = ax
        // -b/a = x
        return -GetYWhenXIs0()/GetSlope();
    }

    public float GetX (float y)
    {
        return (y - GetYWhenXIs0()) / GetSlope();
    }

    public float GetY (float x)
    {
        return GetSlope() * x + GetYWhenXIs0();
    }

    public override string ToString()
    {
        return $"Line with direction ({Direction.x:F2}, {Direction.y:F2}) passing by ({Start.x:F2}, {Start.y:F2})";
    }

   }
