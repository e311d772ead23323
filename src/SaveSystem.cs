/*
 * Saves and loads save.json under the persistent data path. SaveGame gathers high scores from
 * GameManager, coins and purchases from ShopManager, skills and skill points from SkillManager,
 * and level and XP from LevelManager into one JsonUtility object. LoadGame reverses this, so both
 * need those singletons to be in place first. Even when there is no file, level and XP are still
 * set, from the class defaults of level 1 and 0 XP.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Writes and reads the save file of the player
/// </summary>
public static class SaveSystem
{
    [Serializable]
    private class SaveData
    {
        public int ClassicHighScore;
        public int FunHighScore;
        public int RushHighScore;
        public int NightmareHighScore;
        public int ClassicSubmittedHighScore;
        public int FunSubmittedHighScore;
        public int RushSubmittedHighScore;
        public int NightmareSubmittedHighScore;
        public int FazCoins;
        public bool[] Purchases;
        public SkillProficiency[] Skills;
        public int SkillPoints;
        /// <summary>
        /// Defaults to 1, so a missing file, or a file without this field, starts the player at
        /// level 1 rather than 0.
        /// </summary>
        public int PlayerLevel = 1;
        public float PlayerXP;
    }

    private static string SavePath => Path.Combine(Application.persistentDataPath, "save.json");

    public static void SaveGame()
    {
        GameManager gameManager = GameManager.Instance;

        SaveData data = new SaveData
        {
            ClassicHighScore = gameManager.ClassicHighScore,
            FunHighScore = gameManager.FunHighScore,
            RushHighScore = gameManager.RushHighScore,
            NightmareHighScore = gameManager.NightmareHighScore,
            ClassicSubmittedHighScore = gameManager.ClassicSubmittedHighScore,
            FunSubmittedHighScore = gameManager.FunSubmittedHighScore,
            RushSubmittedHighScore = gameManager.RushSubmittedHighScore,
            NightmareSubmittedHighScore = gameManager.NightmareSubmittedHighScore,
            FazCoins = ShopManager.Instance.FazCoins,
            Purchases = ShopManager.Instance.GetShopPurchases(),
            Skills = SkillManager.Instance.GetSkillProficiencies(),
            SkillPoints = SkillManager.Instance.SkillPoints,
            PlayerLevel = LevelManager.PlayerLevel,
            PlayerXP = LevelManager.PlayerXP
        };

        Directory.CreateDirectory(Application.persistentDataPath);
        // The true flag writes indented JSON, and WriteAllText replaces any existing file.
        File.WriteAllText(SavePath, JsonUtility.ToJson(data, true));
    }

    public static void LoadGame()
    {
        SaveData data = new SaveData();
        bool saved = File.Exists(SavePath);

        if (saved)
        {
            // FromJsonOverwrite keeps the defaults for any field the file lacks, so a file without
            // PlayerLevel still loads as level 1.
            JsonUtility.FromJsonOverwrite(File.ReadAllText(SavePath), data);
        }

        // Set before the saved check, so a fresh start also puts level and XP at 1 and 0.
        LevelManager.PlayerLevel = data.PlayerLevel;
        LevelManager.PlayerXP = data.PlayerXP;

        // no save: the managers keep their starting values
        if (!saved)
        {
            return;
        }

        GameManager gameManager = GameManager.Instance;
        gameManager.ClassicHighScore = data.ClassicHighScore;
        gameManager.FunHighScore = data.FunHighScore;
        gameManager.RushHighScore = data.RushHighScore;
        gameManager.NightmareHighScore = data.NightmareHighScore;
        gameManager.ClassicSubmittedHighScore = data.ClassicSubmittedHighScore;
        gameManager.FunSubmittedHighScore = data.FunSubmittedHighScore;
        gameManager.RushSubmittedHighScore = data.RushSubmittedHighScore;
        gameManager.NightmareSubmittedHighScore = data.NightmareSubmittedHighScore;

        ShopManager.Instance.LoadFazCoins(data.FazCoins);
        ShopManager.Instance.LoadPurchases(data.Purchases);
        SkillManager.Instance.LoadSkills(data.Skills);
        SkillManager.Instance.LoadSkillPoints(data.SkillPoints);
    }
}
