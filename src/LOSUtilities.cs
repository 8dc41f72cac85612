/*
 * Math and physics helpers: a quadratic solver used by the line-circle and ellipse intersections,
 * angle normalisation, signed angles turned into absolute ones, a filtered sphere cast and an
 * unclamped inverse lerp.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public static class LOSUtilities {
    /// <summary>
    /// Returns the real roots of a*x*x + b*x + c; when a &gt; 0 they come in ascending order. For
    /// example, (1, -3, 2) gives delta 1 and roots [1, 2].
    /// </summary>
    public static float[] SolveEquation(float a, float b, float c)
    {

        // http://mathworld.wolfram.com/QuadraticFormula.html
        float delta = b*b - 4*a*c;
        if (delta < 0)
        {
            return new float[0];
        }
        else if (delta == 0)
        {
            // equivalent to the real solution with delta = 0
            return new float[] { -b / (2 * a) };
        }
        else
        {
            return new float[] { (-b - Mathf.Sqrt(delta)) / (2 * a), (-b + Mathf.Sqrt(delta)) / (2 * a) };
        }
    }

    /// <summary>
    /// The float remainder keeps the fraction, so -30.5 becomes 329.5.
    /// </summary>
    public static float AbsoluteAngleDeg (float angle) {
        // make an angle between 0 and 360 but continuing to turn
        // e.g. 500 -> 140
        
        while (angle < 0)
        {
            angle += 360;
        }
        // angle >= 0
        return angle % 360;
    }

    public static int AbsoluteAngleDeg(int angle)
    {
        while (angle < 0)
        {
            angle += 360;
        }
        return angle % 360;
    }

    public static float AbsoluteAngleXZ (this Vector3 vector)
    {
        Vector3 vecAbsolute = new Vector3(1, 0, 0);
        Vector3 vecNormal = new Vector3(0, 1, 0);
        float angle = Vector3.SignedAngle(vecAbsolute, vector, vecNormal);
        // SignedAngle about +Y from +X lies in [-180, 180]. Negatives get 360 added, and an angle
        // of exactly 0 also takes that branch and returns 360.
        if (angle > 0)
        {
            return angle;
        }
        return 360 + angle;
    }

    public static float AbsoluteAngleXY (this Vector3 vector)
    {
        Vector3 vecAbsolute = new Vector3(1, 0, 0);
        Vector3 vecNormal = new Vector3(0, 0, 1);
        float angle = Vector3.SignedAngle(vecAbsolute, vector, vecNormal);
        if (angle > 0)
        {
            return angle;
        }
        return 360 + angle;
    }

    public static List<GameObject> SphereRaycastFromTo(Vector3 start, Vector3 destination, float radius, Predicate<Collider> filter)
    {
        Vector3 path = destination - start;
        // The sphere travels the whole start-to-destination distance. One entry is added per
        // accepted hit, so an object with several hit colliders can appear more than once.
        RaycastHit[] raycasts = Physics.SphereCastAll(start, radius, path.normalized, path.magnitude);
        List<GameObject> elements = new List<GameObject>();
        foreach (var raycast in raycasts)
        {
            if (!filter(raycast.collider))
            {
                continue;
            }
            elements.Add(raycast.collider.gameObject);
        }
        return elements;
    }

    /// <summary>
    /// Unlike Mathf.InverseLerp, the result is not clamped: a=2, b=6, r=8 gives 1.5. Equal bounds
    /// give 0 instead of a division by zero.
    /// </summary>
    public static float InverseLerpUnclamped(float a, float b, float r)
    {
        float lerpR;
        if (b == a)
        {
            lerpR = 0;
        }
        else
        {
            lerpR = (r - a) / (b - a);
        }
        return lerpR;
    }
   }
