using UnityEngine;

public static class PlatformDimensions
{
    // The platform sizes are given in decimeters (10cm) -> internally we use these values divided by 10
    public static Vector2 singleSensorsCenters = SolviraDevelopment.PlatformPackage.StaticVR.StaticVR_ModelInfo.Size / 10;
    /// <summary>
    /// Sensor area widens the centers' span by one gap between centers in x and keeps the y extent.
    /// </summary>
    public static Vector2 sensorArea = new Vector2(singleSensorsCenters.x + SolviraDevelopment.PlatformPackage.StaticVR.StaticVR_ModelInfo.GapBetweenCenters.x / 10.0f, singleSensorsCenters.y);
    public static float height = 3.2f;

    /// <summary>
    /// Corner coordinates are normalized, with back-left at (0, 0) and front-right at (1, 1).
    /// </summary>
    public static Vector2 coord_frontLeft = new Vector2(0, 1);
    public static Vector2 coord_frontRight = new Vector2(1, 1);
    public static Vector2 coord_backLeft = new Vector2(0, 0);
    public static Vector2 coord_backRight = new Vector2(1, 0);
}
