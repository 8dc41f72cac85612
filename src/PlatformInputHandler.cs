using UnityEngine;
using SolviraDevelopment.PlatformPackage.StaticVR;

public static class PlatformInputHandler
{
    /// <summary>
    /// Calculates the raw displacement on screen depending on the COP. Does not take patient size into consideration.
    /// </summary>
    /// <returns>Raw displacement in cm on the X and Y axis.</returns>
    public static Vector2 GetDisplacement_cm()
    {
        Vector2 size = PlatformDimensions.sensorArea;
        // GetCOP is in [-1, 1], so halving it and multiplying by the sensor area gives an offset
        // of at most half the area on each axis.
        return (GetCOP() / 2f) * size;
    }

    /// <summary>
    /// Calculates the final position of the patient according to COP and patient height.
    /// </summary>
    /// <param name="patientHeight">The height of the patient, must be in [1.40; 1.90].</param>
    public static Vector2 GetFinalPosition(float patientHeight)
    {
        // Get angle based on acting equation 
        Vector2 leanAngles = GetLeanAngles(patientHeight);
        // The lean angle is expressed as a fraction of MaxTheoryReachable without clamping, so a
        // lean past the maximum gives values above 1 and a lean backward gives negative values.
        return new Vector2(LOSUtilities.InverseLerpUnclamped(0, Variables.MaxTheoryReachable, leanAngles.x), LOSUtilities.InverseLerpUnclamped(0, Variables.MaxTheoryReachable, leanAngles.y));
    }

    public static Vector2 GetLeanAngles(float patientHeight)
    {
        Vector2 displacement = GetDisplacement_cm();

        // 0.5527 is the ratio of the patient height, to the COP height. 
        float inclH = Mathf.Asin(displacement.x / (patientHeight * 0.5527f)) * Mathf.Rad2Deg;
        // The forward axis adds 0.14 times the sensor centre distance before the division. Asin
        // returns NaN when the ratio leaves [-1, 1], which happens when the displacement is larger
        // than 0.5527 times the height.
        float inclL = Mathf.Asin((displacement.y + 0.14f * PlatformDimensions.singleSensorsCenters.y) / (patientHeight * 0.5527f)) * Mathf.Rad2Deg;
        return new Vector2(inclH, inclL);
    }

    /// <summary>
    /// Calculates the raw containment of the patient on the platform (COP).
    /// </summary>
    /// <returns>COP buffered in [-1, 1] on the X and Y axis.</returns>
    public static Vector2 GetCOP()
    {
        // weight of patient on LEFT scale
        float FL_w = StaticVR_Manager.Input.GetLeftFrontLeftWeight(buffer: true);
        float FR_w = StaticVR_Manager.Input.GetLeftFrontRightWeight(buffer: true);
        float BL_w = StaticVR_Manager.Input.GetLeftRearLeftWeight(buffer: true);
        float BR_w = StaticVR_Manager.Input.GetLeftRearRightWeight(buffer: true);

        float LDenominator = FL_w + FR_w + BL_w + BR_w;
        float right_FL_w = StaticVR_Manager.Input.GetRightFrontLeftWeight(buffer: true);
        float right_FR_w = StaticVR_Manager.Input.GetRightFrontRightWeight(buffer: true);
        float right_BL_w = StaticVR_Manager.Input.GetRightRearLeftWeight(buffer: true);
        float right_BR_w = StaticVR_Manager.Input.GetRightRearRightWeight(buffer: true);

        float RDenominator = right_FL_w + right_FR_w + right_BL_w + right_BR_w;

        // coordinates on X and Y axis
        Vector2 LCOP = new Vector2(0, 0);
        // A side carrying no weight keeps a COP of (0,0) to avoid dividing by zero.
        if (LDenominator != 0) {
            LCOP = (FL_w * PlatformDimensions.coord_frontLeft +
                FR_w * PlatformDimensions.coord_frontRight +
                BL_w * PlatformDimensions.coord_backLeft +
                BR_w * PlatformDimensions.coord_backRight) / LDenominator;
        }

        Vector2 RCOP = new Vector2(0, 0);
        if (RDenominator != 0) {
            RCOP = (right_FL_w * PlatformDimensions.coord_frontLeft +
                right_FR_w * PlatformDimensions.coord_frontRight +
                right_BL_w * PlatformDimensions.coord_backLeft +
                right_BR_w * PlatformDimensions.coord_backRight) / RDenominator;
        }

        // Adjust through distances
        Vector2 Left_centriod_adjusted = new Vector2(LCOP.x * PlatformDimensions.singleSensorsCenters.x / PlatformDimensions.sensorArea.x,
            LCOP.y);

        Vector2 Right_centriod_adjusted = new Vector2(1.0f - (PlatformDimensions.singleSensorsCenters.x / PlatformDimensions.sensorArea.x) + RCOP.x * PlatformDimensions.singleSensorsCenters.x / PlatformDimensions.sensorArea.x,
            RCOP.y);

        // get combined centroid
        // Divides the given value by the given maximum and uses the
        // result to Linearly interpolate a value between -1.0 and 1.0.
        Vector2 full_CenterOfMass = new Vector2(0.5f, 0.5f);
        // The two centroids are averaged by their loads. With no weight at all the result stays
        // (0.5,0.5), which the mapping below turns into the centre.
        if (LDenominator + RDenominator != 0) {
            full_CenterOfMass = (Left_centriod_adjusted * LDenominator + Right_centriod_adjusted * RDenominator) / (LDenominator + RDenominator);
        }
        // Maps [0, 1] to [-1, 1], e.g. 0.75 becomes 0.5.
        return (full_CenterOfMass * 2) - new Vector2(1, 1);
    }
}
