/// <summary>
/// Selects which axes a random move may use: none, a plane, or all three.
/// </summary>
public enum RandomMoveCoordinates
{
    None = 0,
    XY = 1,
    XZ = 2,
    YZ = 3,
    XYZ = 4
}
