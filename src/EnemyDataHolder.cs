using System.Collections.Generic;

/// <summary>
/// Singleton that holds every enemy and the stats set for them on the custom night screen
/// </summary>
public class EnemyDataHolder : Singleton<EnemyDataHolder>
{
    public Enemy[] Enemies;

    public Dictionary<Enemy, EnemyStats> CustomData = new Dictionary<Enemy, EnemyStats>();

    protected override void Init()
    {
    }
}
