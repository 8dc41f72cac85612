using UnityEngine;

namespace LOS
{
    /// <summary>
    /// A patient position on the plane of the LOS area (1 is Variables.MaxTheoryReachable degrees of lean)
    /// at a time in seconds since the level loaded.
    /// </summary>
    public struct Record
    {
        public Vector2 position;
        public float time;
    }

    /// <summary>
    /// The patient's velocity in degrees per second, reached at the given time.
    /// </summary>
    public struct VelocityRecord
    {
        public float time;
        public float velocity;
    }
}
