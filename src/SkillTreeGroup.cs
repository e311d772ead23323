/// <summary>
/// The branch of the skill tree that a skill belongs to.
/// </summary>
public enum SkillTreeGroup
{
    Survival,
    Economy,
    Firepower,
    Party
}
