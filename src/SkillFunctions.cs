using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds all skill functions and logic
/// </summary>
public static class SkillFunctions
{
    #region Skill Float/Percentile Variables

    /// <summary>
    /// Set only by Init. Every skill method below dereferences it, so Init must run before any of
    /// them.
    /// </summary>
    private static SkillManager _skillManager;

    /// <summary>
    /// Chances are out of 100. Next(0, 100) yields 0 to 99, so 20 means 20 of the 100 possible
    /// values succeed.
    /// </summary>
    private static int BasicDodgeChance = 20;
    private static int MasteredDodgeChance = 35;

    //market man
    public static int BasicStartingMoney
    {
        get;
        private set;
    } = 500;

    public static int MasteredStartingMoney
    {
        get;
        private set;
    } = 900;

    //heavy duty starting hp
    public static int BasicStartingHP
    {
        get;
        private set;
    } = 125;

    public static int MasteredStartingHP
    {
        get;
        private set;
    } = 150;

    /// <summary>
    /// Fractions taken off the upgrade price.
    /// </summary>
    private static float BasicHardBargain = 0.15f;
    private static float MasteredHardBargain = 0.3f;

    //bulky armor
    public static int BasicArmor
    {
        get;
        private set;
    } = 3;

    public static int MasteredArmor
    {
        get;
        private set;
    } = 6;

    //second lifeinfinity regen
    public static int BasicSecondLifeRegen
    {
        get;
        private set;
    } = 20;

    public static int MasteredSecondLifeRegen
    {
        get;
        private set;
    } = 75;

    //party melee
    public static int BasicMouseDamage
    {
        get;
        private set;
    } = 1;

    public static int MasteredMouseDamage
    {
        get;
        private set;
    } = 4;

    //repeat pay
    public static float BasicPaycheck
    {
        get;
        private set;
    } = 0.1f;

    public static float MasteredPaycheck
    {
        get;
        private set;
    } = 0.25f;

    //sugar rush
    public static float BasicInfiniteMoney
    {
        get;
        private set;
    } = 4f;

    public static float MasteredInfiniteMoney
    {
        get;
        private set;
    } = 6f;

    //club nobunny
    public static int BasicCounterStrike
    {
        get;
        private set;
    } = 2;

    public static int MasteredCounterStrike
    {
        get;
        private set;
    } = 5;

    //fresh paint
    public static int BasicDoorHealth
    {
        get;
        private set;
    } = 10;

    public static int MasteredDoorHealth
    {
        get;
        private set;
    } = 15;

    /// <summary>
    /// Damage multipliers applied with floor.
    /// </summary>
    private static float BasicMoreTowerDamage = 1.4f;
    private static float MasteredMoreTowerDamage = 1.8f;
    private static int BasicRandomUpgradeChance = 15;
    private static int MasteredRandomUpgradeChance = 30;
    private static int BasicCritChance = 3;
    private static int MasteredCritChance = 8;

    private static int BasicPierceCount = 2;
    private static int MasteredPierceCount = 3;

    private static float BasicPowerupDurationModifer = 1.2f;
    private static float MasteredPowerupDurationModifer = 1.6f;

    private static int BasicPowerupCap = 4;
    private static int MasteredPowerupCap = 6;

    //nuke count
    private static int BasicNukeUseCap = 1;
    private static int MasteredNukeUseCap = 2;

    //duty health
    private static int BasicHeavyDuty = 3;
    private static int MasteredHeavyDuty = 8;

    private static int BasicPartyHats = 8;
    private static int MasteredPartyHats = 20;

    #endregion Skill Float/Percentile Variables

    #region Skill Functions

    public static void Init()
    {
        _skillManager = SkillManager.Instance;
    }

    public static bool Dodge()
    {
        //sloppy thiefs skill just in case it's not valid
        if (!IsSkillValid(_skillManager.GetSkill(0)))
        {
            // Any usable proficiency other than Basic falls through to the mastered chance.
            return false;
        }

        int chance = 0;

        if (_skillManager.GetSkill(0).Proficiency == SkillProficiency.Basic)
        {
            chance = BasicDodgeChance;
        }
        else
        {
            chance = MasteredDodgeChance;
        }

        var rand = new System.Random();

        if (rand.Next(0, 100) < chance)
        {
            return true;
        }

        return false;
    }

    public static int CalculateTowerUpgradeCost(int price)
    {
        //hard bargain
        if (!IsSkillValid(_skillManager.GetSkill(8)))
        {
            return price;
        }

        if (_skillManager.GetSkill(8).Proficiency == SkillProficiency.Basic)
        {
            // For price 200: Basic gives 170 and Mastered gives 140. For price 99: 99 - 14.85 =
            // 84.15, floored to 84.
            return Mathf.FloorToInt(price - (price * BasicHardBargain));
        }
        else
        {
            return Mathf.FloorToInt(price - (price * MasteredHardBargain));
        }
    }

    public static int CalculateBulletDamage(int dmg)
    {
        //additive bullets
        if (!IsSkillValid(_skillManager.GetSkill(9)))
        {
            return dmg;
        }

        if (_skillManager.GetSkill(9).Proficiency == SkillProficiency.Basic)
        {
            // For damage 5: Basic gives floor(7.0) = 7 and Mastered gives floor(9.0) = 9.
            return Mathf.FloorToInt(dmg * BasicMoreTowerDamage);
        }
        else
        {
            return Mathf.FloorToInt(dmg * MasteredMoreTowerDamage);
        }
    }

    public static void RandomUpgradeTower(List<Tower> towers, TowerManager towerManager)
    {
        //if no tower, no good
        if (towers.Count <= 0)
        {
            // Returns before any roll, which also keeps Next(0, 0) from choosing an index in an
            // empty list.
            return;
        }

        if (!IsSkillValid(_skillManager.GetSkill(10)))
        {
            return;
        }

        int chance = 0;

        if (_skillManager.GetSkill(10).Proficiency == SkillProficiency.Basic)
        {
            chance = BasicRandomUpgradeChance;
        }
        else
        {
            chance = MasteredRandomUpgradeChance;
        }

        var rand = new System.Random();
        // One roll decides. Then one tower is picked uniformly, and if that tower is maxed, no
        // other tower is tried.
        if (rand.Next(0, 100) < chance)
        {
            //select random tower
            var tower = towers[rand.Next(0, towers.Count)];

            //if tower is max level, don't
            if (tower.CurrentTowerLevel >= 3)
            {
                // Level 3 or above counts as maxed.
                return;
            }

            tower.Upgrade();
            // Lets the manager refresh the upgrade cost after the level changed.
            towerManager.CheckForUpgradeCost(tower);
        }
    }

    /// <summary>
    /// Checks the level of proficiency and returns if the kill count is under the pierce cap
    /// </summary>
    /// <param name="pierceCount">the kills made by the bullet</param>
    /// <returns>a boolean</returns>
    public static bool CanPierce(int pierceCount)
    {
        //deadshift
        if (!IsSkillValid(_skillManager.GetSkill(13)))
        {
            return false;
        }

        // pierceCount is the number of kills so far. Basic allows 0 and 1 and stops at 2, while
        // Mastered stops at 3. A usable proficiency other than these two has no cap.
        if (_skillManager.GetSkill(13).Proficiency == SkillProficiency.Basic)
        {
            if (pierceCount >= BasicPierceCount)
            {
                return false;
            }
        }
        else if (_skillManager.GetSkill(13).Proficiency == SkillProficiency.Mastered)
        {
            if (pierceCount >= MasteredPierceCount)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Handles the random crit of bullet
    /// </summary>
    /// <returns>True if a crit happens, false if dont</returns>
    public static bool Crit()
    {
        //lethal pistol
        if (!IsSkillValid(_skillManager.GetSkill(11)))
        {
            return false;
        }

        int chance = 0;

        // 3 in 100 for Basic and 8 in 100 otherwise.
        if (_skillManager.GetSkill(11).Proficiency == SkillProficiency.Basic)
        {
            chance = BasicCritChance;
        }
        else
        {
            chance = MasteredCritChance;
        }

        var rand = new System.Random();

        if (rand.Next(0, 100) < chance)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Gets a modifier of the powerup durations based on skill proficiency
    /// </summary>
    /// <returns>Modifier of the powerup durations</returns>
    public static float GetPowerupDurationModifier()
    {
        //long lasting
        if (!IsSkillValid(_skillManager.GetSkill(15)))
        {
            // 1 leaves durations unchanged. A 10 second powerup lasts 12 seconds with Basic and 16
            // with Mastered.
            return 1f;
        }

        if (_skillManager.GetSkill(15).Proficiency == SkillProficiency.Basic)
        {
            return BasicPowerupDurationModifer;
        }
        else if (_skillManager.GetSkill(15).Proficiency == SkillProficiency.Mastered)
        {
            return MasteredPowerupDurationModifer;
        }

        return 1f;
    }

    /// <summary>
    /// Gets the powerup cap based on the proficiency level
    /// </summary>
    /// <returns>Int value of the max powerups</returns>
    public static int GetPowerupCap()
    {
        //more stock
        if (!IsSkillValid(_skillManager.GetSkill(17)))
        {
            // The base cap without the skill is 2.
            return 2;
        }

        if (_skillManager.GetSkill(17).Proficiency == SkillProficiency.Basic)
        {
            return BasicPowerupCap;
        }
        else if (_skillManager.GetSkill(17).Proficiency == SkillProficiency.Mastered)
        {
            return MasteredPowerupCap;
        }

        return 2;
    }

    /// <summary>
    /// Gets the nuke use cap based on the proficiency level
    /// </summary>
    /// <returns>int value of the max nukes to use</returns>
    public static int GetNukeUseCap()
    {
        //greater bomb impact
        if (!IsSkillValid(_skillManager.GetSkill(19)))
        {
            // Without the skill, no nukes can be used.
            return 0;
        }

        if (_skillManager.GetSkill(19).Proficiency == SkillProficiency.Basic)
        {
            return BasicNukeUseCap;
        }
        else if (_skillManager.GetSkill(19).Proficiency == SkillProficiency.Mastered)
        {
            return MasteredNukeUseCap;
        }

        return 0;
    }

    /// <summary>
    /// Get the health of the towers based on proficiency level
    /// </summary>
    /// <returns>Int value of health</returns>
    public static int GetTowerHealth()
    {
        //heavy duty
        if (!IsSkillValid(_skillManager.GetSkill(7)))
        {
            // The base tower health without the skill is 1.
            return 1;
        }

        if (_skillManager.GetSkill(7).Proficiency == SkillProficiency.Basic)
        {
            return BasicHeavyDuty;
        }
        else if (_skillManager.GetSkill(7).Proficiency == SkillProficiency.Mastered)
        {
            return MasteredHeavyDuty;
        }

        return 1;
    }

    /// <summary>
    /// Gets the max party hats allowed based on proficiency level
    /// </summary>
    /// <returns>Int value of party hat cap</returns>
    public static int GetPartyHatsCap()
    {
        //party time
        if (!IsSkillValid(_skillManager.GetSkill(18)))
        {
            return 0; //default value of the cap
        }

        if (_skillManager.GetSkill(18).Proficiency == SkillProficiency.Basic)
        {
            return BasicPartyHats;
        }
        else if (_skillManager.GetSkill(18).Proficiency == SkillProficiency.Mastered)
        {
            return MasteredPartyHats;
        }

        return 0;
    }

    /// <summary>
    /// Checks the level of proficiency and returns if the Oplette(s) should spawn
    /// </summary>
    /// <returns>Boolean to decided if Oplette(s) should be spawned</returns>
    public static bool SpawnOplFreddy()
    {
        //unprepared trap 
        int chance = 2;

        // No skill is checked here, and the chance is fixed at 2 in 100.
        var rand = new System.Random();

        if (rand.Next(0, 100) < chance)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Boolean value of if the skill's proficiency is above 0, meaning it's valid to use
    /// </summary>
    /// <param name="skill">The skill</param>
    /// <returns>A boolean of the proficiency</returns>
    public static bool IsSkillValid(Skill skill)
    {
        // Relies on SkillProficiency ordering: Locked and every value below it are unusable, and
        // everything above it counts as learned.
        if (skill.Proficiency <= SkillProficiency.Locked)
        {
            return false;
        }

        return true;
    }

    #endregion Skill Functions
}
