/*
 * The numbers for one enemy, serializable so that customnight.json can store them.
 */
using System;

[Serializable]
public class EnemyStats
{
    public int ID;
    public int Health;
    public int Damage;
    public int PointValue;
    public int StartingRound;
    public float Speed;
}
