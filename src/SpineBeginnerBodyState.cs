/// <summary>
/// Lists three body states: idle, running and jumping.
/// </summary>
public enum SpineBeginnerBodyState
{
    Idle,
    Running,
    Jumping,
}
