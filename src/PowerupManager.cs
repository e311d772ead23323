/*
 * Spawns a random powerup pickup every 42 seconds for as long as the object lives. Pickups are
 * relayed to the three PowerupHandler buttons through OnPowerupPickup, and each handler ignores
 * powerups that aren't its own. The manager also reads the powerup cap from the skill system and
 * supplies the materials that show a powerup as held or empty.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;


public class PowerupManager : MonoBehaviour
{
    /*
     * Inspecter Variables
     */
    [SerializeField] private PowerupPickup _pickupPrefab;

    [Space]
    [SerializeField] private PowerupHandler _doubleHandler;
    [SerializeField] private PowerupHandler _instaHandler;
    [SerializeField] private PowerupHandler _shieldHandler;

    [Space]
    [SerializeField] private Material _defaultSprite;
    [SerializeField] private Material _monochromeSprite;

    /// <summary>
    /// Seconds a pickup takes to fade out before it removes itself.
    /// </summary>
    public float PowerupPickupDecay { get; private set; } = 2.5f;

    /*
     * Singletons
     */
    AudioManager _audioManager;

    /* 
     * Variables
     */
    public PowerupHandler DoublePoints => _doubleHandler;   // Interface for external scripts
    public PowerupHandler InstaKill => _instaHandler;
    public PowerupHandler Shield => _shieldHandler;

    public int PowerupCap { get; private set; }
    

    WaitForSeconds _spawnDelay;

    public Action<Powerup> OnPowerupPickup;

    private void Awake()
    {
        _audioManager = AudioManager.Instance;
        // Created once and reused on every loop iteration; because it uses scaled time, it halts
        // while the game is paused.
        _spawnDelay = new WaitForSeconds(42f);

        PowerupCap = SkillFunctions.GetPowerupCap();
    }

    private void Start()
    {
        StartCoroutine(SpawnPowerups());
    }

    /*
     * Spawning
     */
    private IEnumerator SpawnPowerups()    
    {
        while (true)
        {
            yield return _spawnDelay;

            // X is drawn from -5.5 to 5.5 world units.
            Vector3 randomPos = new Vector3(UnityEngine.Random.Range(-5.5f, 5.5f), UnityEngine.Random.Range(2.05f, -1.6f), 0f);
            PowerupPickup pickup = Instantiate(_pickupPrefab, randomPos, Quaternion.identity);

            // The int overload excludes the maximum, so each of the three cases is equally likely.
            switch (UnityEngine.Random.Range(0, 3))
            {
                case 0:
                    pickup.Setup(_doubleHandler.Data, this);
                    break;

                case 1: 
                    pickup.Setup(_instaHandler.Data, this);
                    break;

                case 2:
                    pickup.Setup(_shieldHandler.Data, this);
                    break;
            }
        }
    }

    public void PickupPowerup(Powerup powerup)
    {
        // Every handler receives the event and filters on its own data. The sound plays even when
        // the matching handler is already at its cap.
        OnPowerupPickup?.Invoke(powerup);
        _audioManager.PlaySFX("PowerupPickup");
    }

    public void SetSpriteDefault(Image image)
    {
        image.material = _defaultSprite;
    }

    public void SetSpriteMonochrome(Image image)
    {
        image.material = _monochromeSprite;
    }

    private void OnDestroy()
    {
        StopAllCoroutines();
    }
}
