/// <summary>
/// How far a skill is unlocked, saved for each skill by SaveSystem.
/// </summary>
public enum SkillProficiency
{
    Inaccessible,
    Locked,
    Basic,
    Mastered
}
