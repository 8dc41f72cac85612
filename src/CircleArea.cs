/*
 * Tracks whether the patient marker's position lies inside a circle defined by this object's
 * position and x scale. The test runs every frame in the XY plane and raises patientEntered or
 * patientExited only when that state flips.
 */
using UnityEngine;
using UnityEngine.Events;

public class CircleArea : MonoBehaviour
{
    [Tooltip("The direction of the circle, where will it be placed")]
    [SerializeField] private Direction _direction = Direction.Center;
    public Direction direction { get { return _direction; } }
    /// <summary>
    /// Is the patient inside the circle or not.
    /// </summary>
    public bool PatientInside { get; private set;} = false;
    private float _sqrRadius = default;
    [Tooltip("The gameobject containing the position of the patient's COG.")]
    [SerializeField]
    private GameObject _patient = default;
    public UnityEvent patientEntered, patientExited;

    void Start()
    {
        // The radius is half the world x scale and is squared once, so Update compares squared
        // distances; scale 2 gives radius 1 and _sqrRadius 1. Later scale changes are not picked
        // up.
        _sqrRadius = transform.lossyScale.x / 2;
        _sqrRadius *= _sqrRadius;
    }

    void Update()
    {
        Vector3 pos = _patient.transform.position;
        Vector2 pPos = new Vector2(pos.x, pos.y);
        bool inside = (new Vector2(transform.position.x, transform.position.y) - pPos).sqrMagnitude <= _sqrRadius;

        if (inside != PatientInside)
        {
            PatientInside = inside;

            if (PatientInside)
                patientEntered.Invoke();
            else
                patientExited.Invoke();
        }
    }

    public Circle2D GetCircle2D()
    {
        return new Circle2D(transform.localPosition, transform.lossyScale.x / 2);
    }
}
