/*
 * Makes a placed tower produce money. OnPlace starts a coroutine that waits the current stats'
 * delay, pays their potency and then starts itself again. OnUpgrade rebuilds the cached wait so
 * later cycles use the new delay.
 */
using System.Collections;
using UnityEngine;

public class Vending : Tower
{
    GameManager gameManager;
    private WaitForSeconds _delay;

    private void Start()
    {
        gameManager = Singleton<GameManager>.Instance;

        _delay = new WaitForSeconds(_currentTowerStats.TimeDelay);
    }

    private IEnumerator OutputMoney()
    {
        yield return _delay;

        var output = 0;

        // A potency of 5 pays 10 while double points is active, and Fun mode then multiplies the
        // result by the point modifier.
        if (_powerupManager.DoublePoints.IsActive)
            output += (int)_currentTowerStats.Potency * 2;
        else
            output += (int)_currentTowerStats.Potency;

        if (gameManager.Gamemode == Gamemode.Fun) output *= FunModeSettings.pointModifier;

        _playerManager.AddMoney(output);
        
        StartCoroutine(OutputMoney());
    }

    public override void OnPlace()
    {
        base.OnPlace();
   
        StartCoroutine(OutputMoney());
    }

    public override void OnUpgrade()
    {
        _delay = new WaitForSeconds(_currentTowerStats.TimeDelay);
    }
}
