using System;
using UnityEngine;

[Serializable]
public class Skill
{
    /// <summary>
    /// Starts with a 3 character prefix that is cut off for display
    /// </summary>
    public string Name;
    [Multiline(3)]
    public string BasicDescription;
    [Multiline(3)]
    public string MasteredDescription;
    public int BasicCost;
    public int MasteredCost;
    public SkillProficiency Proficiency;
    public SkillTreeGroup Group;
    public SkillTreePosition Position;
}
