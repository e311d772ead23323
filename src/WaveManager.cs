/*
 * Runs the round cycle: a six-second opening countdown, then repeated rounds in which state moves
 * from PlayingRound to RoundDone and back. Along the way it updates UI text, plays sounds, and
 * raises the OnRoundStart and OnRoundEnd events that towers and PlayerManager follow. In modes
 * other than Rush, a round ends when EnemyManager reports all enemies killed. In Rush mode that
 * event is not subscribed, and a 15-second timer starts a new round each time it runs out, whether
 * or not enemies remain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class WaveManager : MonoBehaviour
{
    public int CurrentRound { get; private set; }
    public RoundState state;
    
    [Space]
    [SerializeField] private int newRoundDelay;

    [Space]
    [SerializeField] private Text _roundText;
    [SerializeField] private Text _countdownText;
    [SerializeField] private FlashText flashingText;

    [Space] 
    [SerializeField] private GameObject enemiesLeftPanel;
    [SerializeField] private GameObject rushModePanel;
    [SerializeField] private Text rushModeCountdown;
    
    public Action OnRoundStart;
    public Action OnRoundEnd;

    private float currentCountdown;

    private EnemyManager _enemyManager;
    private TowerManager _towerManager;
    private PlayerManager player;
    private AudioManager audioManager;
    private GameManager gameManager;

    private void Awake()
    {
        player = FindObjectOfType<PlayerManager>();
        _enemyManager = FindObjectOfType<EnemyManager>();
        _towerManager = FindObjectOfType<TowerManager>();
        gameManager = GameManager.Instance;
        audioManager = AudioManager.Instance;

        if (gameManager.Gamemode == Gamemode.Rush)
        {
            enemiesLeftPanel.SetActive(false);
            rushModePanel.SetActive(true);
        }
        else
        {
            enemiesLeftPanel.SetActive(true);
            rushModePanel.SetActive(false);
        }
        
        if(gameManager.Gamemode != Gamemode.Rush)
            _enemyManager.OnAllEnemiesKilled += EndRound;
    }

    /// <summary>
    /// Unity runs an IEnumerator Start as a coroutine, so the opening countdown spans many frames.
    /// </summary>
    IEnumerator Start()
    {
        state = RoundState.Starting;

        currentCountdown = 6f;
        _countdownText.gameObject.SetActive(true);
        
        string count = "6";
        while (currentCountdown > 0f)
        {
            currentCountdown -= Time.deltaTime;
            _countdownText.text = currentCountdown.ToString("0");
            // The Count sound plays whenever the rounded number shown changes, roughly once per
            // second. count starts at "6", so the first frames stay silent.
            if (_countdownText.text != count)
            {
                audioManager.PlaySFX("Count");
            }

            count = _countdownText.text;
            yield return null;
        }
        _countdownText.gameObject.SetActive(false);

        flashingText.gameObject.SetActive(true);
        flashingText.Flash("Game Start!");
        audioManager.PlaySFX("RoundDone");
        
        yield return new WaitForSeconds(0.9f);
        
        flashingText.gameObject.SetActive(false);

        audioManager.PlayMusic("GameMusic");

        if (gameManager.Gamemode == Gamemode.Rush)
        {
            StartCoroutine(RushMode());
        }

        NewRound();
    }

    private void EndRound()
    {
        // StartCoroutine runs RoundEnd up to its first yield straight away, so state is already
        // RoundDone when the OnRoundEnd subscribers run.
        StartCoroutine(RoundEnd());
        OnRoundEnd?.Invoke();
    }

    /// <summary>
    /// Only updates the countdown text; RoundEnd waits on its own timer of the same length.
    /// </summary>
    IEnumerator Countdown()
    {
        while (currentCountdown > 0f)
        {
            currentCountdown -= Time.deltaTime;
            _countdownText.text = currentCountdown.ToString("0");
            yield return null;
        }
    }

    private void NewRound()
    {
        state = RoundState.PlayingRound;
        
        // The round number goes up before OnRoundStart fires, and at every round start the player
        // is healed by the regeneration output TowerManager reports.
        CurrentRound++;
        _roundText.text = Mathf.Clamp(CurrentRound, 0, 99999).ToString();
        OnRoundStart?.Invoke();
        player.Heal(_towerManager.CalculateRegHubHPoutput());
    }

    IEnumerator RushMode()
    {
        while (true)
        {
            // Each cycle resets to 15 seconds, and the loop never exits, so rounds keep starting
            // for as long as this object runs.
            float countdown = 15;
            while (countdown > 0f)
            {
                countdown -= Time.deltaTime;
                rushModeCountdown.text = countdown.ToString("F1");
                yield return null;
            }
            
            NewRound();

            yield return null;
        }
    }

    IEnumerator RoundEnd()
    {
        state = RoundState.RoundDone;
        audioManager.PlaySFX("RoundDone");
        flashingText.gameObject.SetActive(true);
        flashingText.Flash("Round Complete!");
        yield return new WaitForSeconds(0.9f);
        
        // The text countdown and the WaitForSeconds below both use newRoundDelay, so the number
        // shown reaches zero when the next round begins.
        currentCountdown = newRoundDelay;
        StartCoroutine(Countdown());
        
        flashingText.gameObject.SetActive(false);
        _countdownText.gameObject.SetActive(true);

        yield return new WaitForSeconds(newRoundDelay);
        
        flashingText.gameObject.SetActive(true);
        flashingText.Flash("Next Round!");
        
        _countdownText.gameObject.SetActive(false);
        audioManager.PlaySFX("RoundStart");

        yield return new WaitForSeconds(0.9f);
        
        flashingText.gameObject.SetActive(false);

        yield return null;
        
        NewRound();

        if (gameManager.Gamemode == Gamemode.Rush)
        {
            StartCoroutine(RushMode());
        }
    }

    private void OnDestroy()
    {
        _enemyManager.OnAllEnemiesKilled -= EndRound;
    }

    /// <summary>
    /// Sets the round counter without starting a round or updating the round text.
    /// </summary>
    public void SetRound(int value)
    {
        CurrentRound = value;
    }
}
