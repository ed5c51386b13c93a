/// <summary>
/// The kinds of entry in the movement loop, in the order of UIManager.MovementButtonPressed.
/// </summary>
public enum MovementType
{
    LINEAR,
    SINUSOID,
    ELLIPSOID,
    ARC,
    SPIRAL,
    LEMNISCATE,
    PAUSE,
    RANDOM
}
