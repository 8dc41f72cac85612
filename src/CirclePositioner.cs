/*
 * Places eight circle objects around a centre and animates an indicator out toward one of them.
 * Each direction's angle comes from its enum index; the four cardinal directions sit on that angle
 * at a distance equal to their share of the maximum reachable value. Each diagonal sits where its
 * angle crosses an ellipse spanned by the neighbouring cardinal positions. Awake lays out all
 * eight once, SetCirclePosition lays out a single circle again after its values change, and
 * Indicate runs one indicator animation at a time, replacing any that is running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CirclePositioner : MonoBehaviour
{
    [Header("Circles to position")]
    [SerializeField] private List<GameObject> _circles = new List<GameObject>();

    [Header("Indicator settings")]
    [SerializeField]
    [Tooltip("The indicator sprite renderer")]
    private SpriteRenderer _indicator;
    [SerializeField]
    [Tooltip("The indicator total animation time.")]
    private float _indicatorAnimTime = 0.3f;
    [SerializeField]
    [Tooltip("The color of the indicator when the animation starts.")]
    private Color _indicatorInitialColor = Color.black;
    [SerializeField]
    [Tooltip("The color of the indicator when the animation ends.")]
    private Color _indicatorFinalColor = Color.black;
    [SerializeField]
    [Tooltip("The scale of the indicator when the animation starts.")]
    private float _indicatorInitialScale = 0.1f;
    [SerializeField]
    [Tooltip("The scale of the animation when the animation ends.")]
    private float _indicatorFinalScale = 0.6f;

    /// <summary>
    /// Handle of the running indicator animation, kept so a new Indicate call or destruction can
    /// stop it.
    /// </summary>
    private Coroutine _indicatorCoroutine;

    private void Awake()
    {
        // Needs at least eight circles; each index is cast back to Direction, so the list order
        // must match the enum order.
        for (int directionIdx = 0; directionIdx <= 7; directionIdx++)
        {
            _circles[directionIdx].transform.localPosition = GetPosition((Direction) directionIdx);
        }
    }

    public void SetCirclePosition(Direction direction)
    {
        int directionsIdx = GetDirectionIdx(direction);
        GameObject circle = _circles[directionsIdx];
        circle.transform.localPosition = GetPosition(direction);
    }

    private int GetDirectionIdx(Direction direction)
    {
        return (int) direction;
    }

    private float GetAngle(Direction direction)
    {
        // Index 0 gives 90°, pointing up along +y, and each next index turns 45° clockwise, so
        // index 2 gives 0° (+x) and index 4 gives -90° (-y).
        return GetDirectionIdx(direction) * -45f + 90f;
    }

    /// <summary>
    /// Return a position that is further along the reach line, further so that the sprite outlines would be in the ellipsis, instead of the centers
    /// </summary>
    /// <param name="direction">The direction besides which the position is</param>
    /// <returns>The position with an offset from the previous ellipsis border intersection</returns>
    private Vector3 GetFurtherPosition(Direction direction)
    {
        Vector3 initialPos = GetPosition(direction);
        Vector3 initialDirection = initialPos.normalized;
        Debug.Log($"initialPos: {initialPos}, furtherPos: {initialPos + initialDirection * GetSpriteRadius(direction)}");
        return initialPos + initialDirection * GetSpriteRadius(direction);
    }

    public Vector3 GetPosition(Direction direction)
    {
        float a = 0;
        float b = 0;

        switch (direction)
        {
            case Direction.Front:
            case Direction.Right:
            case Direction.Back:
            case Direction.Left:
            {
                // Example: a reachable value of 6 against a maximum of 8 gives 0.75, so the circle
                // sits three quarters of the way from the centre to the unit circle along the
                // direction's angle.
                float percentage = Variables.TheoryReachable[direction]/Variables.MaxTheoryReachable;
                Vector3 circlePos = GetCirclePosition(direction);
                return circlePos * percentage;
            } 
            // Diagonals reuse the cardinal results, which return straight away, so the recursion
            // is one level deep; a becomes the horizontal semi-axis and b the vertical one of an
            // ellipse centred on the origin.
            case Direction.FrontRight:
                a = GetPosition(Direction.Right).x;
                b = GetPosition(Direction.Front).y;
                break;
            case Direction.BackRight:
                a = GetPosition(Direction.Right).x;
                b = -GetPosition(Direction.Back).y;
                break;
            case Direction.BackLeft:
                a = -GetPosition(Direction.Left).x;
                b = -GetPosition(Direction.Back).y;
                break;
            case Direction.FrontLeft:
                a = -GetPosition(Direction.Left).x;
                b = GetPosition(Direction.Front).y;
                break;
        }

        float angle = GetAngle(direction) * Mathf.Deg2Rad;
        float spriteRadius = GetSpriteRadius(direction);
        var ellipse = new Ellipse2D(new Vector2(0f, 0f), a, b);
        // The segment starts at the centre and reaches 10 units out along the direction's angle,
        // and the first intersection with the ellipse becomes the circle's position.
        var segment = new Segment(new Vector2(0f, 0f), new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * 10f);
        return ellipse.IntersectionsWithSegment(segment).points[0];
    }

    private float GetSpriteRadius(Direction direction)
    {
        Debug.Log($"{direction} => {_circles[(int)direction].GetComponent<SpriteRenderer>().sprite.bounds.extents.x}");
        SpriteRenderer circleShadowRenderer = _circles[(int) direction].GetComponent<SpriteRenderer>();
        // Half the sprite's width in its own units, multiplied by the circle's local x scale.
        return circleShadowRenderer.sprite.bounds.extents.x * _circles[(int) direction].transform.localScale.x;
    }

    private Vector3 GetCirclePosition(Direction direction, float radius = 1f)
    {
        float angle = GetAngle(direction) * Mathf.Deg2Rad;
        // Point on a circle of the given radius around the origin; with the default radius of 1
        // this is a unit direction vector.
        var circlePos = new Vector3(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius, 0f);
        return circlePos;
    }

    private float GetRadius(Direction direction)
    {
        return Variables.TheoryReachable[direction]/Variables.MaxTheoryReachable;
    }

    public void Indicate(Direction direction)
    {
        // Stopping the previous run first keeps two animations from writing the indicator's
        // position, scale and colour in the same frames.
        if (_indicatorCoroutine != null)
        {
            StopCoroutine(_indicatorCoroutine);
        }

        _indicatorCoroutine = StartCoroutine(IndicateCoroutine(direction));
    }

    private IEnumerator IndicateCoroutine(Direction direction)
    {
        _indicator.gameObject.SetActive(true);
        var time = 0f;
        var start = new Vector3(0f, 0f, 0f);
        var destination = GetPosition(direction);
        // Subtracting 90 leaves index 0, which points up, unrotated, so the sprite's own up axis
        // faces outward for every direction.
        float angle = GetAngle(direction) - 90;
        _indicator.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, angle));
        // Each frame eases the position from the centre to the circle position, and the scale and
        // colour from their initial to final values, with t = time / _indicatorAnimTime; with 0.3
        // s set and 0.1 s elapsed, t is about 0.33. A zero or negative animation time skips the
        // loop, so the indicator is shown and hidden at once.
        while (time < _indicatorAnimTime)
        {
            yield return new WaitForEndOfFrame();
            var t = time / _indicatorAnimTime;
            _indicator.transform.localPosition = Vector3.Lerp(start, destination, t);
            _indicator.transform.localScale = Vector3.one * Mathf.Lerp(_indicatorInitialScale, _indicatorFinalScale, t);
            _indicator.color = Color.Lerp(_indicatorInitialColor, _indicatorFinalColor, t);
            // Clamping to the animation time makes the loop end exactly when time reaches it
            // instead of overshooting.
            time = Mathf.Min(_indicatorAnimTime, time + Time.deltaTime);
        }

        _indicator.gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        if (_indicatorCoroutine != null)
        {
            StopCoroutine(_indicatorCoroutine);
        }
    }
}
