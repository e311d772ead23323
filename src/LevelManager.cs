/// <summary>
/// Holds the player level and XP; levelling up is the only source of skill points
/// </summary>
public static class LevelManager
{
    public const int MaxLevel = 100;

    public static int PlayerLevel { get; set; } = 1;
    public static float PlayerXP { get; set; }
    public static float XPToNextLevel => 100f * PlayerLevel;
    public static int LastLevel { get; private set; } = 1;

    public static void LevelUp(int roundsSurvived, int enemiesKilled)
    {
        LastLevel = PlayerLevel;
        PlayerXP += 10 * roundsSurvived + enemiesKilled;

        while (PlayerLevel < MaxLevel && PlayerXP >= XPToNextLevel)
        {
            PlayerXP -= XPToNextLevel;
            PlayerLevel++;
            SkillManager.Instance.AddSkillPoints(1);
        }

        if (PlayerLevel >= MaxLevel && PlayerXP > XPToNextLevel)
        {
            PlayerXP = XPToNextLevel;
        }
    }
}
