using System.IO;
using UnityEngine;
using Xunit;

public class AfterGameTests
{
    /// <summary>From the menu, a game of the mode on the Party Room, lost after the given seconds of play.</summary>
    private static string Lose(Play play, string mode, float seconds = 9)
    {
        string said = play.Run("press Play", "press Map.PartyRoom", "press Mode." + mode);
        if (mode == "Custom") said += play.Run("press CustomNight.Play");
        said += play.Run("wait " + seconds);
        Object.FindObjectOfType<PlayerManager>().SetHP(0);
        return said + play.Run("wait 1.5");
    }

    /// <summary>What the save holds, read from the live objects.</summary>
    private static string Saved()
    {
        GameManager game = GameManager.Instance;
        return string.Join(",", ShopManager.Instance.GetShopPurchases()) + string.Join(",", SkillManager.Instance.GetSkillProficiencies())
            + $" {game.ClassicHighScore} {game.FunHighScore} {game.FunSubmittedHighScore} {ShopManager.Instance.FazCoins}"
            + $" {SkillManager.Instance.SkillPoints} {LevelManager.PlayerLevel} {LevelManager.PlayerXP}";
    }

    [Fact]
    public void LostClassicGameShowsItsStatsAndTheButtonsWorkOnceShown()
    {
        using Play play = new Play();
        play.StartGame();
        for (int i = 0; i < 200 && !play.Run("show").Contains("scene GameOver"); i++) play.Run("wait 0.5");

        GameStats stats = GameManager.Instance.GameStats;
        Assert.True(stats.RoundsSurvived >= 1 && stats.DamageTaken >= 100);
        Assert.Contains($"text \"{stats.RoundsSurvived}\"", play.Run("show Stat.RoundsSurvived"));
        Assert.Contains($"text \"{stats.DamageTaken}\"", play.Run("show Stat.DamageTaken"));
        Assert.Contains("Killed by <color=red>", play.Run("show LastEnemyHit"));
        Assert.Contains($"text \"{65 * stats.RoundsSurvived}\"", play.Run("show GameOverManager._fazCoinsAmounText"));
        Assert.Equal(65 * stats.RoundsSurvived, ShopManager.Instance.FazCoins);
        Assert.Contains("NewHighscore: active", play.Run("show NewHighscore"));
        Assert.Equal(stats.RoundsSurvived, GameManager.Instance.ClassicHighScore);

        play.Run("press Menu", "wait 4.6");
        Assert.Contains("scene GameOver", play.Run("show"));
        play.Run("click", "wait 0.3");
        Assert.Contains("alpha 1", play.Run("show GameOverManager._buttonsFade"));
        Assert.Contains($"fill {LevelManager.PlayerXP / LevelManager.XPToNextLevel}", play.Run("show GameOverManager._levelSlider"));

        play.Run("press Menu", "wait 1.2");
        Assert.Contains("scene Menu", play.Run("show"));
        Assert.Contains($"text \"{stats.RoundsSurvived}\"", play.Run("show Highscore.Classic"));

        // After a game over, the music plays again in a game from the Menu, and in one from PlayAgain.
        Assert.Contains("music: GameMusic", Lose(play, "Classic", 9.5f));
        Assert.Contains("music: GameMusic", play.Run("wait 8", "press PlayAgain", "wait 9.5"));
    }

    [Fact]
    public void FazCoinsEarnedDependOnTheMode()
    {
        using Play play = new Play();
        ShopManager shop = ShopManager.Instance;
        GameStats stats = new GameStats { RoundsSurvived = 1, EnemiesKilled = 5 };
        Assert.Equal(72, shop.CalculateFazCoins(stats, Gamemode.Classic));
        Assert.Equal(72, shop.CalculateFazCoins(stats, Gamemode.Rush));
        Assert.Equal(36, shop.CalculateFazCoins(stats, Gamemode.Fun));
        Assert.Equal(108, shop.CalculateFazCoins(stats, Gamemode.Nightmare));
        Assert.Equal(288, shop.FazCoins);
    }

    [Fact]
    public void HighscoreIsKeptPerModeOnlyWhenBeatenAndNeverInCustom()
    {
        using Play play = new Play();
        for (int item = 5; item <= 8; item++) ShopManager.Instance.GetShopItem(item).Purchased = true;
        play.ToMenu();
        GameManager game = GameManager.Instance;

        foreach (string mode in new[] { "Fun", "Rush", "Nightmare" })
        {
            Lose(play, mode);
            Assert.Contains("NewHighscore: active", play.Run("show NewHighscore"));
            play.Run("wait 8", "press Menu", "wait 1.2");
        }
        Assert.Equal((0, 1, 1, 1), (game.ClassicHighScore, game.FunHighScore, game.RushHighScore, game.NightmareHighScore));
        Assert.Equal(65 / 2 + 65 + 98, ShopManager.Instance.FazCoins);

        Lose(play, "Fun");
        Assert.Contains("NewHighscore: inactive", play.Run("show NewHighscore"));
        play.Run("wait 8", "press Menu", "wait 1.2");

        int coins = ShopManager.Instance.FazCoins;
        float xp = LevelManager.PlayerXP;
        Lose(play, "Custom");
        Assert.Contains("NewHighscore: inactive", play.Run("show NewHighscore"));
        Assert.Contains("text \"NONE\"", play.Run("show GameOverManager._fazCoinsAmounText"));
        Assert.Equal((coins, xp), (ShopManager.Instance.FazCoins, LevelManager.PlayerXP));
        Assert.Equal((0, 1, 1, 1), (game.ClassicHighScore, game.FunHighScore, game.RushHighScore, game.NightmareHighScore));
        play.Run("wait 8", "press PlayAgain", "wait 1.2");
        Assert.Contains("scene Game | Custom on PartyRoom", play.Run("show"));
    }

    [Fact]
    public void LevelUpCarriesXPOverLevelsAndStopsAtTheCap()
    {
        using Play play = new Play();
        play.ToMenu();
        LevelManager.PlayerXP = 95;
        Lose(play, "Classic");
        Assert.Contains("level 2 (XP 5/200) | skill points 1", play.Run("show"));
        Assert.Contains("text \"1\"", play.Run("show GameOverManager._levelAmountText"));
        Assert.Contains("sound: LevelUp", play.Run("wait 7"));
        Assert.Contains("text \"2\"", play.Run("show GameOverManager._levelAmountText"));
        Assert.Contains("text \"2\"", play.Run("show LevelUpTrail"));

        LevelManager.PlayerLevel = 98;
        LevelManager.LevelUp(1990, 0);
        Assert.Equal((100, 205f, 98, 3), (LevelManager.PlayerLevel, LevelManager.PlayerXP, LevelManager.LastLevel, SkillManager.Instance.SkillPoints));
        LevelManager.LevelUp(1000, 0);
        Assert.Equal((100, 10000f, 3), (LevelManager.PlayerLevel, LevelManager.PlayerXP, SkillManager.Instance.SkillPoints));
    }

    [Fact]
    public void GameOverSavesAndTheNextStartBringsItBack()
    {
        using Play play = new Play();
        play.ToMenu();
        ShopManager.Instance.LoadFazCoins(400);
        SkillManager.Instance.LoadSkillPoints(2);
        LevelManager.PlayerXP = 95;
        play.Run("press ShopButton", "press Shop.5.Buy", "press Shop.Back", "press SkillsButton", "press Skill.0", "press Skills.Back");
        Lose(play, "Fun");
        play.Run("wait 8");
        string saved = Saved();
        Assert.Equal(SkillProficiency.Basic, SkillManager.Instance.GetSkill(0).Proficiency);
        Assert.Contains("1 0 132 2 2 5", saved);

        play.Restart();
        play.ToMenu();
        Assert.Equal(saved, Saved());
        Assert.Contains("text \"1\"", play.Run("show Highscore.Fun"));
        Assert.Contains("pressed Mode.Fun", play.Run("press Play", "press Map.PartyRoom", "press Mode.Fun", "wait 1.2"));
        Assert.Contains("scene Game | Fun", play.Run("show"));
    }

    [Fact]
    public void FirstStartWithNoSaveFileHasTheDefaults()
    {
        using (new Play())
        {
            LevelManager.PlayerLevel = 7;
            LevelManager.PlayerXP = 40;
        }
        using Play play = new Play();
        Assert.Contains("FazCoins 0 | level 1 (XP 0/100) | skill points 0", play.Run("show"));
        Assert.False(File.Exists(Path.Combine(play.Folder, "save.json")));
        Assert.Equal(new[] { true, false, false }, ShopManager.Instance.GetShopPurchases()[..3]);
    }

    [Fact]
    public void ScoreboardSubmitsANewHighscoreOnlyForASignedInUser()
    {
        using Play play = new Play();
        play.ToMenu();
        Lose(play, "Classic");
        Assert.DoesNotContain("GameJolt: added", play.Run("wait 8", "press SubmitScore"));
        play.Run("press Scoreboard", "wait 1.2");
        Assert.Contains("interactable False", play.Run("show Add.Classic"));

        play.Run("signin alice", "wait 0.1");
        Assert.Contains("interactable True", play.Run("show Add.Classic"));
        Assert.Contains("GameJolt: added \"1 Rounds\" to table 0", play.Run("press Add.Classic"));
        Assert.Contains("not interactable", play.Run("press Add.Classic"));
        Assert.Contains("1. alice 1 Rounds", play.Run("press Table.Classic"));

        play.Run("press Back", "wait 1.2");
        Lose(play, "Classic", 38);
        Assert.Contains("GameJolt: added \"2 Rounds\" to table 0", play.Run("press SubmitScore"));
        play.Run("wait 8", "press Scoreboard", "wait 1.2");
        Assert.Contains("interactable False", play.Run("show Add.Classic"));
    }

    [Fact]
    public void AddButtonsNeedAUserAndANonZeroUnsubmittedHighscore()
    {
        using Play play = new Play();
        play.ToMenu();
        GameManager game = GameManager.Instance;
        (game.ClassicHighScore, game.FunHighScore, game.FunSubmittedHighScore, game.NightmareHighScore, game.NightmareSubmittedHighScore) = (2, 3, 3, 5, 2);
        SceneLoader.Instance.LoadScene(Scenes.Scoreboard);
        play.Run("wait 1.2");

        foreach (string mode in new[] { "Classic", "Fun", "Rush", "Nightmare" })
        {
            Assert.Contains("interactable False", play.Run("show Add." + mode));
            Assert.DoesNotContain("GameJolt: added", play.Run("call ScoreboardManager.Add" + mode));
        }

        play.Run("signin bob", "wait 0.1");
        Assert.Contains("interactable True", play.Run("show Add.Classic"));
        Assert.Contains("interactable False", play.Run("show Add.Fun"));
        Assert.Contains("interactable False", play.Run("show Add.Rush"));
        Assert.DoesNotContain("GameJolt: added", play.Run("call ScoreboardManager.AddFun", "call ScoreboardManager.AddRush"));
        Assert.Contains("GameJolt: added \"5 Rounds\" to table 3", play.Run("press Add.Nightmare"));
        Assert.Contains("interactable False", play.Run("show Add.Nightmare"));

        play.Restart();
        game = GameManager.Instance;
        Assert.Equal((2, 0, 5, 5), (game.ClassicHighScore, game.ClassicSubmittedHighScore, game.NightmareHighScore, game.NightmareSubmittedHighScore));
    }
}
