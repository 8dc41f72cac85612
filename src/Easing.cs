/// <summary>
/// Easing curves on [0, 1]: each starts at 0 and ends at 1.
/// </summary>
public static class Easing
{
    public static class Quadratic
    {
        public static float Out(float t) => 1f - (1f - t) * (1f - t);
    }

    public static class Cubic
    {
        public static float Out(float t) => 1f - (1f - t) * (1f - t) * (1f - t);
    }
}
