using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The geometry the ellipses view rests on, on cases worked out by hand.</summary>
public class GeometryTests
{
    private static void Near(Vector2 expected, Vector2 actual) => Assert.True((expected - actual).magnitude < 1e-3f, $"{expected} != {actual}");

    [Fact]
    public void LinesAndEllipsesMeetWhereWorkedOutByHand()
    {
        // y = x meets y = -x + 4 at (2, 2), inside both diagonals of the square.
        Intersection2D diagonals = Segment.WithPoints(new Vector2(0, 0), new Vector2(4, 4)).IntersectionWith(Segment.WithPoints(new Vector2(0, 4), new Vector2(4, 0)));
        Near(new Vector2(2, 2), diagonals.points.Single());

        // Centred (1, 1), half-axes 4 and 2: y = -0.5 lies 1.5 under the centre, x = 1 ± 4·√(1 - 1.5²/2²).
        var ellipse = new Ellipse2D(new Vector2(1, 1), 4, 2);
        Vector2[] points = ellipse.IntersectionsWithLine(new Line(new Vector2(0, -0.5f), new Vector2(1, 0))).points;
        Assert.Equal(2, points.Length);
        Near(new Vector2(1 + 2.6458f, -0.5f), points.OrderByDescending(p => p.x).First());
        Near(new Vector2(1 - 2.6458f, -0.5f), points.OrderBy(p => p.x).First());
        Assert.Equal(Intersection2D.Type.None, ellipse.IntersectionsWithLine(new Line(new Vector2(5.5f, 0), new Vector2(0, 1))).type);
        // A centre farther from the origin than a half-axis still gives the whole outline.
        Assert.Equal(360, new Ellipse2D(new Vector2(-5, 3), 2, 1).GetPoints().Count);

        // Flat: centred (2, 0), half-axes 0 and 3, met by y = 1.
        Near(new Vector2(2, 1), new Ellipse2D(new Vector2(2, 0), 0, 3).IntersectionsWithLine(new Line(new Vector2(0, 1), new Vector2(1, 0))).points.Single());
    }

    [Fact]
    public void ParallelAndCollinearCasesMeetOnlyWhereTheyShare()
    {
        // y = x and y = x + 1 stay apart, though (1, 1) and (3, 3) normalize a rounding apart.
        Assert.Equal(Intersection2D.Type.None, new Line(new Vector2(0, 0), new Vector2(1, 1)).IntersectionWith(new Line(new Vector2(0, 1), new Vector2(3, 3))).type);
        // The same line run backwards from the same start is the line itself.
        Assert.Equal(Intersection2D.Type.Infinite, new Line(new Vector2(1, 2), new Vector2(1, 1)).IntersectionWith(new Line(new Vector2(1, 2), new Vector2(-1, -1))).type);

        // Collinear segments share their overlap only.
        Segment first = Segment.WithPoints(new Vector2(0, 0), new Vector2(2, 0));
        Assert.Equal(Intersection2D.Type.None, first.IntersectionWith(Segment.WithPoints(new Vector2(3, 0), new Vector2(4, 0))).type);
        Intersection2D overlap = first.IntersectionWith(Segment.WithPoints(new Vector2(3, 0), new Vector2(1, 0)));
        Assert.Equal(Intersection2D.Type.Infinite, overlap.type);
        Near(new Vector2(1, 0), overlap.points[0]);
        Near(new Vector2(2, 0), overlap.points[1]);
    }
}
