/// <summary>
/// What the horse is doing: standing free, carrying its rider, or playing the mount or dismount.
/// </summary>
public enum HorseState
{
    Idle,
    Exploration,
    Mounting,
    Dismounting
}
