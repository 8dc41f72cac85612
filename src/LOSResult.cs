namespace LOS
{
    /// <summary>
    /// The measures of one attempt. Reaction time in seconds, mean velocity in degrees per second,
    /// excursions and directional control as fractions (1 is 100 %).
    /// </summary>
    public class Result
    {
        public float? reactionTime;
        public float meanVelocity;
        public float endExcursion;
        public float maxExcursion;
        public float directionalControl;
    }
}
