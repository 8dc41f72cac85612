using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

/// <summary>
/// Axis-aligned ellipse given by its center and two half-axis lengths; either half-axis may be
/// zero, which degenerates it to a segment or a point.
/// </summary>
public class Ellipse2D
{
    public Vector2 center;
    private float _xAxis;
    private float _yAxis;

    public float xAxis
    {
        get
        {
            return _xAxis;
        }
        set
        {
            // Stored as an absolute value so later squares and range checks can assume a
            // non-negative half-axis.
            _xAxis = Mathf.Abs(value);
        }
    }

    public float yAxis
    {
        get
        {
            return _yAxis;
        }
        set
        {
            _yAxis = Mathf.Abs(value);
        }
    }

    public Ellipse2D(Vector2 center, float xAxis, float yAxis)
    {
        this.center = center;
        this.xAxis = xAxis;
        this.yAxis = yAxis;
    }

    /// <summary>
    /// Tests the point as if the ellipse were centered at the origin; the center field is not
    /// subtracted here.
    /// </summary>
    public bool Contains(Vector2 point)
    {
        float x = point.x;
        float y = point.y;

        // A zero half-axis divides by zero here, and the resulting infinity or NaN decides the
        // comparison below.
        float ellipseEquation = x * x / (xAxis * xAxis)
                              + y * y / (yAxis * yAxis)
                              - 1.0f;
        // see https://math.stackexchange.com/questions/76457/check-if-a-point-is-within-an-ellipse fot a derivation of this equation
        return ellipseEquation <= 0;
    }

    /// <summary>
    /// Shifts the line so the ellipse sits at the origin, solves there, then shifts the resulting
    /// points back by the center.
    /// </summary>
    public Intersection2D IntersectionsWithLine(Line line)
    {
        Line unoffsetedLine = new Line(line.Start - center, line.Vector);
        Intersection2D res = IntersectionWithOffsetedLine(unoffsetedLine);
        res.points = res.points
            .Select(point => point + center)
            .ToArray();
        return res;
    }

    private Intersection2D IntersectionWithOffsetedLine(Line line)
    {
        // Degenerate ellipses are handled first because the general formulas below divide by the
        // squared half-axes.
        if (xAxis == 0 && yAxis == 0)
        {
            // The point is hit when the line starts on it or its start lies along its direction.
            if (line.Start == new Vector2(0, 0) || line.IsParallelTo(new Line(new Vector2(0, 0), line.Start)))
            {
                return Intersection2D.Single(new Vector2(0, 0));
            }
            else
            {
                return Intersection2D.None();
            }
        }
        else if (xAxis == 0)
        {
            Segment vertical = Segment.WithPoints(new Vector2(0, -_yAxis), new Vector2(0, _yAxis));
            return vertical.IntersectionWith(line);
        }
        else if (yAxis == 0)
        {
            Segment horizontal = Segment.WithPoints(new Vector2(-_xAxis, 0), new Vector2(_xAxis, 0));
            return horizontal.IntersectionWith(line);
        }
        // The ellipse origin is (0;0), which means it has to be actually (center.x ; center.y)
        float a = yAxis * yAxis;
        float b = xAxis * xAxis;
        if (line.IsVertical)
        {
            float x = line.Start.x;
            // Outside this x range the square root below would receive a negative argument and
            // produce NaN.
            if (x < -_xAxis || x > _xAxis)
            {
                return Intersection2D.None();
            }
            /* sqrt{ (a*a)(b*b - x*x) / b*b }
             *  a*a and b*b are both strictly positive as they are y.axis*y.axis and x.axis*x.axis
             *  b*b - x*x is non-negative as x does not overflow x-axis : x^2 < x-axis^2;
             */
            float y = Mathf.Sqrt(a * (b - x * x) / b);
            float negativeY = -y;
            // Equal only when y is zero, meaning the vertical line touches the ellipse at one of
            // its x extremes.
            if (y == negativeY)
            {
                return Intersection2D.Single(new Vector2(x, y));
            }
            return Intersection2D.Multiple(new Vector2[] { new Vector2(x, y), new Vector2(x, negativeY) });
        }
        if (line.IsHorizontal)
        {
            float y = line.Start.y;
            if (y < -_yAxis || y > _yAxis)
            {
                return Intersection2D.None();
            }
            /* sqrt{ b * (1 - y*y/a) }
             *  b > 0
             *  1 - y*y/a > 0 since y*y < a*a
             */
            float x = Mathf.Sqrt(b * (1 - y * y / a));
            float negativeX = -x;
            // Equal only when x is zero, meaning a tangent at the top or bottom of the ellipse.
            if (x == negativeX)
            {
                return Intersection2D.Single(new Vector2(x, y));
            }
            return Intersection2D.Multiple(new Vector2[] { new Vector2(x, y), new Vector2(negativeX, y) });
        }
        float slope = line.GetSlope();
        float yZero = line.GetYWhenXIs0();
        // we solve
        // y = slope*x + yZero -> line
        // y*y / (a*a) + x*x / (b*b) = 1 -> ellipse
        // 2 n/m equations
        // def f(x):        slope*x + yZero   = sqrt{ a*(1 - x*x/b) }
        // def g(x): (slope*x + yZero)*(slope*x + yZero)     = a * (1 - x * x / b)
        // def h(x): (slope*x + yZero)*(slope*x + yZero) - a * (1 - x * x / b) = 0
        //           (slope*slope - a/b)*(x*x) + (2 * slope * yZero)*x + (yZero*yZero - a) = 0
        // we compute in abc equation form
        float A = slope * slope * b + a;
        float B = 2 * b * slope * yZero;
        float C = b * (yZero * yZero - a);
        return Intersection2D.Auto(LOSUtilities.SolveEquation(A, B, C).Select(x => new Vector2(x, line.GetY(x))).ToArray());
    }

    /// <summary>
    /// Keeps only the line intersections whose progress along the segment lies in [0, 1], so both
    /// endpoints count as inside.
    /// </summary>
    public Intersection2D IntersectionsWithSegment(Segment segment)
    {
        Intersection2D lineIntersections = IntersectionsWithLine(segment);
        switch (lineIntersections.type)
        {
            case Intersection2D.Type.None:
            case Intersection2D.Type.Infinite:
                return lineIntersections;
            case Intersection2D.Type.Single:
            case Intersection2D.Type.Multiple:
                // Auto recomputes the type, so filtering two points down to one yields Single and
                // down to none yields None.
                return Intersection2D.Auto(lineIntersections.points
                    .Where((Vector2 point) =>
                    {
                        float progress = segment.GetProgressOf(point);
                        return 0 <= progress && progress <= 1;
                    })
                    .ToArray());
            default:
                throw new ApplicationException("This case should not happen.");
        }
    }

    /// <summary>
    /// Samples the outline every step degrees starting at 0; a degenerate ellipse returns its one
    /// or two extreme points instead.
    /// </summary>
    public List<Vector2> GetPoints(float step = 1, bool loop = false)
    {
        if (!(0 < step && step <= 360))
        {
            // A zero or negative step would make the sampling loop never end.
            throw new ArgumentOutOfRangeException("step", "step should be in ]0, 360] range.");
        }
        List<Vector2> points = new List<Vector2>();
        if (xAxis == 0)
        {
            if (yAxis == 0)
            {
                points.Add(center);
            }
            else
            {
                Vector2 point = new Vector2(0, yAxis);
                points.Add(center - point);
                points.Add(center + point);
            }
        }
        else if (yAxis == 0)
        {
            Vector2 point = new Vector2(xAxis, 0);
            points.Add(center - point);
            points.Add(center + point);
        }
        else
        {
            for (float alpha = 0; alpha < 360; alpha += step)
            {
                points.Add(GetPointAt(alpha));
            }
            // Repeats the first point so a drawn outline closes.
            if (loop)
                points.Add(points.First());
        }
        return points;
    }

    /// <summary>
    /// Casts a ray from the center outward and takes its hit on the outline; the ray length of both
    /// half-axes plus one exceeds either half-axis, so it always leaves the ellipse.
    /// </summary>
    public Vector2 GetPointAt(float degree)
    {
        float angle = degree * Mathf.Deg2Rad;
        Segment lineToTheFringe = new Segment(center, new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * (_xAxis + _yAxis + 1));
        // We make a line that we can assume will be too long to not overcross the ellipse
        // e.g.:
        /*
            .  .   O x------------------- X
           @@@@@               angle          
         @@@@@@@                .          
        @@@@@@@@@                .         
       @@@@C@@@@@                .
        @@@@@@@@@                .        
         @@@@@@                  .         
           @@@@              angle      
            .  .    O -------------------- X

        "x" defines lineToTheFringe Start and "X the End
        */
        // because it's this way, we can be sure there will always have 1 intersection

        return IntersectionsWithSegment(lineToTheFringe).points.Last();
        // .Last() is necessary because if the angle matches an ellipse axis,
        // it will return first -x-axis then x-axis, for example
    }

    public override string ToString()
    {
        return $"Ellipse with center={center}, x-axis={xAxis}, yAxis={yAxis}";
    }
}
