/*
 * The counts from one game, handed to GameManager through SetGameStats.
 */
using System;

[Serializable]
public struct GameStats
{
    public int RoundsSurvived;
    public int EnemiesKilled;
    public int DamageTaken;
    public int TowersPlaced;
    public int TowersSold;
    public int PowerupsUsed;
}
