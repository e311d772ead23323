/*
 * An enemy asset made up of its name, its icon and its stats.
 */
using UnityEngine;

public class Enemy : ScriptableObject
{
    public string Name;
    public Sprite Icon;
    public EnemyStats Stats;
}
