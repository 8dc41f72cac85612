using System.Linq;
using UnityEngine;

/// <summary>
/// Draws the reference and the patient ellipses (in degrees) as closed outlines in the units of the LOS
/// area.
/// </summary>
public class EllipsesDrawer : MonoBehaviour
{
    [SerializeField] [Tooltip("The outline of the age range's reference ellipse.")] private LineRenderer _referenceEllipse = default;
    [SerializeField] [Tooltip("The outline of the patient ellipse.")] private LineRenderer _patientEllipse = default;

    public void SetReferenceEllipseLineRenderer(Ellipse2D ellipse) => Draw(_referenceEllipse, ellipse);

    public void SetPatientEllipseLineRenderer(Ellipse2D ellipse) => Draw(_patientEllipse, ellipse);

    private static void Draw(LineRenderer lineRenderer, Ellipse2D ellipse)
    {
        Vector3[] points = ellipse.GetPoints(1, true).Select(point => (Vector3)(point / Variables.MaxTheoryReachable)).ToArray();
        lineRenderer.positionCount = points.Length;
        lineRenderer.SetPositions(points);
    }
}
