/*
 * Holds the skill point balance and each skill's proficiency, indexed by position in _skills.
 * Learn moves a skill up one step (Locked to Basic, Basic to Mastered) when points cover that
 * step's cost, and Unlearn moves it down one step with a refund; both raise OnSkillStatusChange
 * when something changes. IsSkillLocked reads proficiencies by tree group and position.
 * GetSkillProficiencies and LoadSkills save and restore proficiencies in array order.
 */
using UnityEngine;

public class SkillManager : Singleton<SkillManager> {
    [SerializeField]
    private int _skillPoints = 0;

    public int SkillPoints { get { return _skillPoints; } }

    public Color InaccessibleSkillColor;
    public Color LockedSkillColor;
    public Color BasicSkillColor;
    public Color MasteredSkillColor;

    [SerializeField]
    private Skill[] _skills;
    /// <summary>
    /// Reused two-slot buffer for IsSkillLocked, cleared at the start of each non-DIRECT check.
    /// </summary>
    private Skill[] _lockedSkillCheck = new Skill[2];

    public System.Action<Skill> OnSkillStatusChange;

    protected override void Init() {
        SkillFunctions.Init();
    }

    /// <summary>
    /// No bounds in either direction; RemoveSkillPoints can take the balance below zero.
    /// </summary>
    public void AddSkillPoints(int value) {
        _skillPoints += value;
    }

    public void RemoveSkillPoints(int value) {
        _skillPoints -= value;
    }

    /// <summary>
    /// Cost checks happen before any change, so a refused step leaves points and proficiency
    /// untouched. Example: 5 points, BasicCost 3, Locked skill becomes Basic, 2 points remain,
    /// returns true.
    /// </summary>
    public bool Learn(int ID) {
        Skill skill = GetSkill(ID);

        bool LearnBasic() {
            if (_skillPoints < skill.BasicCost) {
                return false;
            }

            skill.Proficiency = SkillProficiency.Basic;
            RemoveSkillPoints(skill.BasicCost);
            OnSkillStatusChange?.Invoke(skill);
            return true;
        }

        bool LearnMaster() {
            if (_skillPoints < skill.MasteredCost) {
                return false;
            }

            skill.Proficiency = SkillProficiency.Mastered;
            RemoveSkillPoints(skill.MasteredCost);
            OnSkillStatusChange?.Invoke(skill);
            return true;
        }

        // Any proficiency not matched here, Basic included, takes the mastery path.
        if (skill.Proficiency == SkillProficiency.Inaccessible) { return false; }
        else if (skill.Proficiency == SkillProficiency.Mastered) { return false; }
        else if (skill.Proficiency == SkillProficiency.Locked) { return LearnBasic(); }
        else { return LearnMaster(); }
    }

    /// <summary>
    /// The refund matches the cost of the step being undone: Basic to Locked returns BasicCost,
    /// Mastered to Basic returns MasteredCost.
    /// </summary>
    public void Unlearn(int ID) {
        Skill skill = GetSkill(ID);

        if (skill.Proficiency == SkillProficiency.Inaccessible) { return; }
        else if (skill.Proficiency == SkillProficiency.Locked) { return; }
        else if (skill.Proficiency == SkillProficiency.Basic) { 
            skill.Proficiency = SkillProficiency.Locked;
            AddSkillPoints(skill.BasicCost);
            OnSkillStatusChange?.Invoke(skill);
        }
        else {
            skill.Proficiency = SkillProficiency.Basic;
            AddSkillPoints(skill.MasteredCost);
            OnSkillStatusChange?.Invoke(skill);
        }
    }

    /// <summary>
    /// ID is the array index; an out-of-range ID throws IndexOutOfRangeException.
    /// </summary>
    public Skill GetSkill(int ID) {
        return _skills[ID];
    }

    public bool IsSkillLocked(SkillTreeGroup group, SkillTreePosition position) {
        // Only the first skill matching group and position counts; if none matches, control falls
        // through to return true.
        if (position == SkillTreePosition.DIRECT) {
            foreach (var skill in _skills) {
                if (skill.Group == group && skill.Position == position) {
                    if (skill.Proficiency == SkillProficiency.Locked) {
                        return true;
                    }
                    else {
                        return false;
                    }
                }
            }
        }
        else {
            System.Array.Clear(_lockedSkillCheck, 0, _lockedSkillCheck.Length);

            // The first match goes to slot 0 and each later one overwrites slot 1, so with three
            // matches slot 1 holds the last.
            foreach (var skill in _skills) {
                if (skill.Group == group && skill.Position == position) {
                    if (_lockedSkillCheck[0] == null) {
                        _lockedSkillCheck[0] = skill;
                    }
                    else {
                        _lockedSkillCheck[1] = skill;
                    }
                }
            }

            // Unlocked if either skill is Mastered, locked if either is Locked or Inaccessible,
            // otherwise (both Basic) unlocked. Slot 1 is read unless slot 0 is Mastered, so at
            // least two matching skills are expected.
            if (_lockedSkillCheck[0].Proficiency == SkillProficiency.Mastered) { return false; }
            else if (_lockedSkillCheck[1].Proficiency == SkillProficiency.Mastered) { return false; }
            else if (_lockedSkillCheck[0].Proficiency == SkillProficiency.Locked || _lockedSkillCheck[0].Proficiency == SkillProficiency.Inaccessible) {
                return true;
            }
            else if (_lockedSkillCheck[1].Proficiency == SkillProficiency.Locked || _lockedSkillCheck[1].Proficiency == SkillProficiency.Inaccessible) {
                return true;
            }
            else {
                return false;
            }
        }

        return true;
    }

    public SkillProficiency[] GetSkillProficiencies() {
        SkillProficiency[] proficiencies = new SkillProficiency[_skills.Length];

        for (int i = 0; i < _skills.Length; i++) {
            proficiencies[i] = _skills[i].Proficiency;
        }

        return proficiencies;
    }

    /// <summary>
    /// proficiencies must be at least _skills.Length long; no OnSkillStatusChange events fire here.
    /// </summary>
    public void LoadSkills(SkillProficiency[] proficiencies) {
        for (int i = 0; i < _skills.Length; i++) {
            _skills[i].Proficiency = proficiencies[i];
        }
    }

    public void LoadSkillPoints(int amount) {
        _skillPoints = amount;
    }
}
