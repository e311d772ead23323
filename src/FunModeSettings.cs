/// <summary>
/// Values of the Fun gamemode
/// </summary>
public static class FunModeSettings
{
    /// <summary>
    /// Multiplies the money earned in Fun mode
    /// </summary>
    public static int pointModifier = 2;
}
