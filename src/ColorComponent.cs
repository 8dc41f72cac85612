/// <summary>
/// A colour component, in the order of Color's indexer.
/// </summary>
public enum ColorComponent
{
    R,
    G,
    B,
    A
}
