using UnityEngine;

public static class Vector2Extras {
    // https://forum.unity.com/threads/how-can-i-project-a-vector-onto-a-line-or-plane.283356/
    public static Vector2 ProjectOnLine(this Vector2 that, Vector2 a, Vector2 b)
    {
        Vector2 ab = (b - a).normalized;
        Vector2 ad = Vector2.Dot(that - a, ab) * ab;
        // Then add the projected vector to the vector pointing to of 'a'.
        return a + ad;
    }

    // same as above with a normalized(Direction)
    public static Vector2 ProjectOnLineDir(this Vector2 that, Vector2 a, Vector2 lineDir)
    {
        Vector2 ad = Vector2.Dot(that - a, lineDir) * lineDir;
        return a + ad;
    }

    public static float AbsoluteAngleXZ(this Vector2 that)
    {
        // Measured from the +y axis, not +x, unlike the other absolute-angle helpers.
        float angle = Vector2.SignedAngle(new Vector3(0, 1), that);
        if (angle > 0)
        {
            return angle;
        }
        return 360 + angle;
    }
}
