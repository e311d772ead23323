/// <summary>
/// Where a skill sits within its branch of the skill tree.
/// </summary>
public enum SkillTreePosition
{
    First,
    Second,
    DIRECT
}
