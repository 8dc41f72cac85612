// Plain stand-in for the force platforms' package (a device): eight sensor weights fed by the player's
// `platform` command or a test. GetState answers AllPlatformsReading once the weights have been fed.
using UnityEngine;

namespace SolviraDevelopment.PlatformPackage.StaticVR
{
    public static class StaticVR_Manager
    {
        public enum PlatformState { NotConnected, AllPlatformsReading }

        public static StaticVR_Input Input { get; } = new StaticVR_Input();

        public static PlatformState GetState() => Input.fed ? PlatformState.AllPlatformsReading : PlatformState.NotConnected;
    }

    /// <summary>The weights of the left platform, then the right: front-left, front-right, rear-left, rear-right.</summary>
    public class StaticVR_Input
    {
        private float[] _weights = new float[8];
        internal bool fed;

        public void Feed(params float[] weights) { _weights = (float[])weights.Clone(); fed = true; }
        public void Disconnect() { _weights = new float[8]; fed = false; }

        public float GetLeftFrontLeftWeight(bool buffer) => _weights[0];
        public float GetLeftFrontRightWeight(bool buffer) => _weights[1];
        public float GetLeftRearLeftWeight(bool buffer) => _weights[2];
        public float GetLeftRearRightWeight(bool buffer) => _weights[3];
        public float GetRightFrontLeftWeight(bool buffer) => _weights[4];
        public float GetRightFrontRightWeight(bool buffer) => _weights[5];
        public float GetRightRearLeftWeight(bool buffer) => _weights[6];
        public float GetRightRearRightWeight(bool buffer) => _weights[7];
        public float GetLeftWeight(bool buffer) => _weights[0] + _weights[1] + _weights[2] + _weights[3];
        public float GetRightWeight(bool buffer) => _weights[4] + _weights[5] + _weights[6] + _weights[7];
        public float GetTotalWeight(bool buffer) => GetLeftWeight(buffer) + GetRightWeight(buffer);
    }

    /// <summary>A plausible platform, in millimetres: sensor centres 300 × 400 apart, platform centres 150 apart.</summary>
    public static class StaticVR_ModelInfo
    {
        public static Vector2 Size = new Vector2(300, 400);
        public static Vector2 GapBetweenCenters = new Vector2(150, 0);
    }
}

namespace SolviraDevelopment.PlatformPackage.StaticVR.Clients
{
    /// <summary>Only named by a using of the scripts.</summary>
    internal static class NamespaceMarker { }
}

namespace SolviraDevelopment.PlatformPackage.StaticVR.Communication
{
    /// <summary>Only named by a using of the scripts.</summary>
    internal static class NamespaceMarker { }
}
