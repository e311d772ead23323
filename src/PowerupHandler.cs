/*
 * Drives one powerup button. It counts pickups of its own Powerup up to the manager's cap. A click
 * spends one, disables the button and tweens a duration bar from full to empty, after which the
 * button works again. The tooltip and icon material are refreshed after every change to the count.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

[RequireComponent(typeof(Button))]
public class PowerupHandler : MonoBehaviour
{
    /* 
     * Singletons 
     */
    private AudioManager _audioManager;

    /*
     * Variables
     */
    [SerializeField] private Powerup _data;
    public Powerup Data => _data;

    /// <summary>
    /// True from a use until the duration tween completes; while it is true, Use does nothing.
    /// </summary>
    public bool IsActive { get; private set; }

    private int _amount;

    /* 
     * Components, Objects 
     */
    private Button _button;

    private Image _icon;
    private GameObject _durationPanel;
    private Slider _durationBar;
    private TooltipHolder _tooltip;

    /*
     * External References
     */
    private PlayerManager _playerManager;
    private PowerupManager _powerupManager;

    private void Awake()
    {
        _audioManager = AudioManager.Instance;
        _button = GetComponent<Button>();
        _button.onClick.AddListener(Use);

        _tooltip = GetComponent<TooltipHolder>();

        // Expects the icon Image as child 0 and the duration panel as child 1, with the Slider as
        // the panel's first child.
        _icon = transform.GetChild(0).GetComponent<Image>();
        _durationPanel = transform.GetChild(1).gameObject;
        _durationBar = _durationPanel.transform.GetChild(0).GetComponent<Slider>();
        _durationPanel.SetActive(false);

        _powerupManager = FindObjectOfType<PowerupManager>();
        _playerManager = GameObject.FindObjectOfType<PlayerManager>();
        // Every pickup reaches this handler, and OnPowerupPickup filters by data. OnDestroy
        // unsubscribes the handler.
        _powerupManager.OnPowerupPickup += OnPowerupPickup;
    }

    private void Start()
    {
        // Called in Start, after every Awake has run, so the PowerupCap set in
        // PowerupManager.Awake is already available.
        UpdateTooltip();
    }

    private void OnPowerupPickup(Powerup powerup)
    {
        if (_data != powerup)
            return;

        // Pickups beyond the cap are discarded; with a cap of 3 and 3 stored, a fourth pickup is
        // lost.
        if (_amount >= _powerupManager.PowerupCap)
            return;

        _amount += 1;
        UpdateTooltip();
    }

    private void UpdateTooltip()
    {
        if (_amount > 0)
            _powerupManager.SetSpriteDefault(_icon);
        else
            _powerupManager.SetSpriteMonochrome(_icon);

        _tooltip.text =
            $"<size=1.3em>{_data.Name}</size>\n" +
            $"<color=grey>{_data.Description}</color>\n" +
            $"<color=#0094FF>Have: {_amount}/{_powerupManager.PowerupCap}</color>";
    }

    private void Use()
    {
        if (IsActive)
            return;

        if (_amount <= 0)
            return;

        IsActive = true;
        _button.interactable = false;

        _durationBar.value = 1;
        _durationPanel.SetActive(true);

        _amount -= 1;
        UpdateTooltip();

        _audioManager.PlaySFX("PowerupUse");
        _playerManager.OnPowerupUsed();

        // The bar runs for Duration times the skill modifier, for example 10 s × 1.5 = 15 s,
        // before the button is re-enabled.
        _durationBar.DOValue(0f, _data.Duration * SkillFunctions.GetPowerupDurationModifier()).OnComplete(() =>
        {
            IsActive = false;
            _button.interactable = true;
            _durationPanel.SetActive(false);
        });
    }

    private void OnDestroy()
    {
        _powerupManager.OnPowerupPickup -= OnPowerupPickup;

    }
}
