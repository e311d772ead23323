/*
 * Keeps the chosen gamemode and map, the results of the last game and the high scores for each
 * mode, so that other scenes can read them.
 */
using UnityEngine;

/// <summary>
/// Singleton that holds the chosen game and its results across scenes
/// </summary>
public class GameManager : Singleton<GameManager>
{
    public Gamemode Gamemode;
    public Map Map;

    public bool IsMustacheOn;

    /// <summary>
    /// A struct, so anyone reading it gets a copy; it is changed only through SetGameStats.
    /// </summary>
    public GameStats GameStats { get; private set; }
    public Enemy LastEnemyHit { get; private set; }
    public int LastAmountEnemiesKilled { get; set; }

    public int ClassicHighScore { get; set; }
    public int FunHighScore { get; set; }
    public int RushHighScore { get; set; }
    public int NightmareHighScore { get; set; }

    public int ClassicSubmittedHighScore { get; set; }
    public int FunSubmittedHighScore { get; set; }
    public int RushSubmittedHighScore { get; set; }
    public int NightmareSubmittedHighScore { get; set; }

    protected override void Init()
    {
    }

    /// <summary>
    /// LoadGame writes to ShopManager and SkillManager as well as to this object, so it can't run
    /// from Init.
    /// </summary>
    private void Start()
    {
        // every singleton is awake by now
        SaveSystem.LoadGame();
    }

    public void SetGameStats(GameStats stats)
    {
        GameStats = stats;
    }

    public void SetLastEnemyHit(Enemy enemy)
    {
        LastEnemyHit = enemy;
    }
}
