/// <summary>
/// Which turn signal is lit: left, right, both, or none.
/// </summary>
public enum blinkerSide
{
    left,
    right,
    both,
    none
}
