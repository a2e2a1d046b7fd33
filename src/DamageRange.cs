/// <summary>
/// The lowest and highest base damage of an attack.
/// </summary>
[System.Serializable]
public struct DamageRange
{
    public int min;
    public int max;
}
