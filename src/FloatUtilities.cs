using System;

public static class FloatUtilities
{
    /// <summary>
    /// An axis cut into stepNumber steps of simpleStep each.
    /// </summary>
    public struct StepInfo
    {
        public float simpleStep;
        public int stepNumber;
    }

    /// <summary>
    /// A round step (1, 2 or 5 times a power of ten) and the fewest steps, at most maxStepNb, so that
    /// min + step * count reaches max. An empty range is taken as a range of 1, so there is always a step.
    /// </summary>
    public static StepInfo GetSimpleStepInfo(float min, float max, int maxStepNb)
    {
        float range = max > min ? max - min : 1f;
        float rawStep = range / maxStepNb;
        float power = (float)Math.Pow(10, Math.Floor(Math.Log10(rawStep)));
        float step = 10 * power;
        foreach (float factor in new[] { 1f, 2f, 5f })
        {
            if (factor * power >= rawStep * (1 - 1e-5f))
            {
                step = factor * power;
                break;
            }
        }
        int count = Math.Max(1, (int)Math.Ceiling(range / step - 1e-4f));
        return new StepInfo { simpleStep = step, stepNumber = count };
    }
}
