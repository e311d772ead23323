/*
 * Spawns an expanding SpeakerWaves object at the tower every Firerate seconds while a round is
 * playing. It passes the damage, the TimeDelay and a square expansion size built from Range. Blast
 * and Wait take turns: Blast stops when the round leaves PlayingRound, and Wait restarts it when
 * the next round begins.
 */
using System;
using System.Collections;
using UnityEngine;

public class Cannon : Tower
{
    [SerializeField] private SpeakerWaves _waves;
    
    private WaitForSeconds _firerateDelay;
    private Vector2 _expansion;

    private void Start()
    {
        _firerateDelay = new WaitForSeconds(_currentTowerStats.Firerate);
        // Both axes use Range, so a Range of 4 gives an expansion of (4, 4).
        _expansion = new Vector2(_currentTowerStats.Range, _currentTowerStats.Range);
    }

    private IEnumerator Blast()
    {
        while (_waveManager.state == RoundState.PlayingRound)
        {
            yield return _firerateDelay;
            
            // The state is checked again after the delay so that no wave spawns if the round ended
            // during the wait.
            if (_waveManager.state != RoundState.PlayingRound) 
                break;

            var waves = Instantiate(_waves, transform.position, Quaternion.identity);
            waves.Init(_currentTowerStats.Damage, _currentTowerStats.TimeDelay, _expansion);
            
            yield return null;
        }
        // Wait for a new round to start
        StartCoroutine(Wait());
    }

    private IEnumerator Wait()
    {
        while (_waveManager.state != RoundState.PlayingRound)
        {
            yield return null;
        }

        StartCoroutine(Blast());
    }

    public override void OnPlace()
    {
        base.OnPlace();
        
        StartCoroutine(Blast());
    }

    public override void OnUpgrade()
    {
        _firerateDelay = new WaitForSeconds(_currentTowerStats.Firerate);
        _expansion = new Vector2(_currentTowerStats.Range, _currentTowerStats.Range);
    }
}
