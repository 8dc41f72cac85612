/// <summary>
/// The order in which the objectives are presented; the values follow the ghost dropdown's entries.
/// </summary>
public enum OrderMode
{
    OrderedCW,
    OrderedCCW,
    Random
}
