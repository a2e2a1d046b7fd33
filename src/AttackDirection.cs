/// <summary>
/// The side of the defender that an attack comes from.
/// </summary>
public enum AttackDirection
{
    Front,
    Back,
    Left,
    Right
}
