/// <summary>
/// A tower listed in the manager's RegHubs from placement until destruction.
/// </summary>
public class RegHub : Tower
{
    private void OnDestroy()
    {
        _towerManager.RegHubs.Remove(this);
    }

    public override void OnPlace()
    {
        base.OnPlace();
        _towerManager.RegHubs.Add(this);
    }
}
