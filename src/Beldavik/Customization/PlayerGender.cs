namespace Beldavik.Customization
{
    /// <summary>
    /// The gender of a player character. The creation screen's gender control sends these values
    /// as ints.
    /// </summary>
    public enum PlayerGender
    {
        Male,
        Female
    }
}
