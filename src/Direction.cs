/// <summary>
/// The eight outer directions clockwise from front (0 to 7), then the centre.
/// </summary>
public enum Direction
{
    Front,
    FrontRight,
    Right,
    BackRight,
    Back,
    BackLeft,
    Left,
    FrontLeft,
    Center
}
