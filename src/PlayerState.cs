/// <summary>
/// What the player's class model is doing, which picks its motor and how input moves it.
/// </summary>
public enum PlayerState
{
    None,
    Exploration,
    Combat,
    HorseRiding,
    Swimming,
    Diving
}
