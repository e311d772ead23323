/*
 * Holds the player's health, money, armor and game statistics, keeps their UI up to date, and
 * applies the skill effects that touch them. Start reads skill proficiencies from SkillManager to
 * set starting money, health and armor, and subscribes to WaveManager's round events. Health
 * changes pass through OnPlayerHPChanged, which clamps, refreshes the display and triggers second
 * life or death. Money changes pass through OnMoneyChanged, which refreshes the display, posts
 * alerts and rechecks tower costs. Clicking enemies, a timed infinite-money mode and an armor
 * refill every eighth round start are further skill effects handled here.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class PlayerManager : MonoBehaviour
{
    [SerializeField] private int hp;
    [SerializeField] private int maxHp;

    [Space] public int money;

    [Space]
    [SerializeField] private Text hpText;
    [SerializeField] private Text moneyText;
    [SerializeField] private GameObject _defaultMoneyPanel;
    [SerializeField] private GameObject _infiniteMoneyPanel;
    [SerializeField] private Slider _infiniteMoneySlider;
    [SerializeField] private Image _infiniteOverlay;
    [SerializeField] private CanvasGroup _infinitePopup;
    [SerializeField] private Slider UIPlayerHP;
    [SerializeField] private Slider UIPlayerHPExtra;
    [SerializeField] private Slider _UIArmorBar;
    [Space]
    [SerializeField] private CanvasGroup _secondLifePopup;
    [SerializeField] private Image _secondLifeOverlay;
    [SerializeField] private Image _heartIcon;
    [SerializeField] private Sprite _brokenHeartIcon;
    
    private GameStats _stats;
    
    private GameManager gameManager;
    private AudioManager _audioManager;
    private WaveManager waveManager;
    private TowerManager towerManager;
    private MoneyAlert moneyAlert;
    private SkillManager _skillManager;
    private DamageOverlay _damageOverlay;
    private CameraShake _cameraShake;
    private Camera cam;

    /// <summary>
    /// The balance last shown to the player, used to work out the amount in each alert. It stays
    /// frozen while infinite money is active, so the real balance can be restored afterwards.
    /// </summary>
    private int lastAmountMoney;
    /// <summary>
    /// Lets second life trigger only once per game.
    /// </summary>
    private bool _usedSecondLife;
    private bool _god;

    private bool _usingInfiniteMoney;
    
    private void Start()
    {
        _UIArmorBar.gameObject.SetActive(false);

        gameManager = GameManager.Instance;
        _audioManager = AudioManager.Instance;
        waveManager = FindObjectOfType<WaveManager>();
        towerManager = FindObjectOfType<TowerManager>();
        _damageOverlay = FindObjectOfType<DamageOverlay>();
        _cameraShake = Camera.main.GetComponent<CameraShake>();
        moneyAlert = FindObjectOfType<MoneyAlert>();
        _skillManager = SkillManager.Instance;
        cam = Camera.main;

        waveManager.OnRoundEnd += OnRoundEnd;
        
        _secondLifePopup.gameObject.SetActive(false);
        _secondLifeOverlay.gameObject.SetActive(false);
        _infiniteOverlay.gameObject.SetActive(false);
        _infinitePopup.gameObject.SetActive(false);
        _defaultMoneyPanel.gameObject.SetActive(true);
        _infiniteMoneyPanel.gameObject.SetActive(false);

        lastAmountMoney = money;
        
        // Proficiencies other than Basic or Mastered keep the serialized money and hp values.
        if(_skillManager.GetSkill(2).Proficiency == SkillProficiency.Basic)
            money = SkillFunctions.BasicStartingMoney;
        else if(_skillManager.GetSkill(2).Proficiency == SkillProficiency.Mastered)
            money = SkillFunctions.MasteredStartingMoney;
        
        if(_skillManager.GetSkill(1).Proficiency == SkillProficiency.Basic)
            hp = SkillFunctions.BasicStartingHP;
        else if(_skillManager.GetSkill(1).Proficiency == SkillProficiency.Mastered)
            hp = SkillFunctions.MasteredStartingHP;
        
        // Armor exists only when skill 3 is valid. Its bar doubles as the armor counter, and
        // whether the bar is active decides if TakeDamage uses it.
        if(SkillFunctions.IsSkillValid(_skillManager.GetSkill(3)))
        {
            _UIArmorBar.gameObject.SetActive(true);
            waveManager.OnRoundStart += AddArmor;
        }
        
        if(_skillManager.GetSkill(3).Proficiency == SkillProficiency.Basic)
        {
            _UIArmorBar.maxValue = SkillFunctions.BasicArmor;
            _UIArmorBar.value = SkillFunctions.BasicArmor;
        }
        else if(_skillManager.GetSkill(3).Proficiency == SkillProficiency.Mastered)
        {
            _UIArmorBar.maxValue = SkillFunctions.MasteredArmor;
            _UIArmorBar.value = SkillFunctions.MasteredArmor;
        }
        
        // Both setters run their change handlers, so the UI and tower affordability match the
        // starting values.
        SetHP(hp);
        SetMoney(money);
    }

    private void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            TryHitEnemy();
        }
    }

    public void SetGodMode(bool g)
    {
        _god = g;
    }
    
    public void TakeDamage(int dmg, Enemy enemy)
    {
        if(_god)
            return;
        
        // Armor absorbs a whole hit whatever dmg is: each hit removes one point. Only when the bar
        // is hidden or empty does dmg reach hp and the damage statistic. The overlay and shake
        // play in both cases, but not in god mode.
        if (!_UIArmorBar.gameObject.activeInHierarchy || _UIArmorBar.value <= 0)
        {
            hp -= dmg;
            _stats.DamageTaken += dmg;
            gameManager.SetLastEnemyHit(enemy);
            OnPlayerHPChanged();
        }
        else
        {
            _UIArmorBar.value--;
        }

        _damageOverlay.Show();
        _cameraShake.Shake(0.4f);
    }

    public void Heal(int newHp)
    {
        hp += newHp;
        OnPlayerHPChanged();
    }

    public void SetHP(int newHp)
    {
        hp = newHp;
        OnPlayerHPChanged();
    }

    private void OnPlayerHPChanged()
    {
        // Clamping keeps hp within 0 to maxHp, so excess healing from Heal and overkill from
        // TakeDamage are dropped before display.
        hp = Mathf.Clamp(hp, 0, maxHp);
        UIPlayerHP.value = hp;
        UIPlayerHPExtra.value = hp;
        hpText.text = hp.ToString();
        
        if (hp <= 0)
        {
            // Death follows unless the second-life skill is valid and still unused. Otherwise a
            // broken-heart popup fades, turns and grows over 1.3 seconds, and hp is set to the
            // regen amount for the proficiency. That SetHP call re-enters this method with the new
            // hp, and the flag is set afterwards, so the next time hp reaches zero the game ends.
            if (!SkillFunctions.IsSkillValid(_skillManager.GetSkill(5)) || _usedSecondLife)
            {
                Die();
            }
            else
            {
                _audioManager.PlaySFX("UseSecondLife");
                _heartIcon.sprite = _brokenHeartIcon;
                _secondLifePopup.gameObject.SetActive(true);
                _secondLifeOverlay.gameObject.SetActive(true);
                _secondLifePopup.DOFade(0f, 0.8f).SetDelay(0.3f);
                _secondLifeOverlay.DOFade(0f, 0.8f).SetDelay(0.3f);

                var rect = _secondLifePopup.GetComponent<RectTransform>();
                rect.DORotate(new Vector3(0,0,8.5f), 1.3f);
                rect.DOScale(new Vector3(2.1f, 2.1f, 2.1f), 1.3f);
                
                if (_skillManager.GetSkill(5).Proficiency == SkillProficiency.Basic && !_usedSecondLife)
                {
                    SetHP(SkillFunctions.BasicSecondLifeRegen);
                }
                else if (_skillManager.GetSkill(5).Proficiency == SkillProficiency.Mastered && !_usedSecondLife)
                {
                    SetHP(SkillFunctions.MasteredSecondLifeRegen);
                }
                _usedSecondLife = true;
            }
        }
    }

    private void OnRoundEnd()
    {
        // Works like interest on the current balance, rounded down. With 250 money and a
        // multiplier of 0.1, the player gains floor(25.0) = 25.
        if (!SkillFunctions.IsSkillValid(_skillManager.GetSkill(4)))
            return;
        
        if (_skillManager.GetSkill(4).Proficiency == SkillProficiency.Basic)
        {
            AddMoney(Mathf.FloorToInt(money * SkillFunctions.BasicPaycheck));
        }
        else if (_skillManager.GetSkill(4).Proficiency == SkillProficiency.Mastered)
        {
            AddMoney(Mathf.FloorToInt(money * SkillFunctions.MasteredPaycheck));
        }
    }

    ///Stats
    public void OnEnemyKilled()
    {
        _stats.EnemiesKilled++;
    }
    
    public void OnTowerPlace()
    {
        _stats.TowersPlaced++;
    }
    
    public void OnTowerSell()
    {
        _stats.TowersSold++;
    }
    
    public void OnPowerupUsed()
    {
        _stats.PowerupsUsed++;
    }
    
    private void Die()
    {
        // RoundsSurvived is recorded only when IsMustacheOn is false. The stats go to GameManager
        // before the game-over scene loads.
        if(!gameManager.IsMustacheOn)
            _stats.RoundsSurvived = waveManager.CurrentRound;
        
        gameManager.SetGameStats(_stats);
        SceneLoader.Instance.LoadScene(Scenes.GameOver);
    }

    public void AddMoney(int add)
    {
        // While infinite money is active, earning and spending both leave the balance unchanged,
        // so purchases cost nothing.
        if(_usingInfiniteMoney)
            return;
        
        money += add;
        OnMoneyChanged();
    }

    public void TakeAwayMoney(int subtract)
    {
        if(_usingInfiniteMoney)
            return;

        money -= subtract;
        OnMoneyChanged();
    }

    public void SetMoney(int newMoney)
    {
        money = newMoney;
        OnMoneyChanged();
    }

    private void OnMoneyChanged()
    {
        moneyText.text = money.ToString();
        // The display is capped at 9999999, so the 99999999 set by infinite money shows as
        // $9999999.
        moneyText.text = "$" + Mathf.Clamp(money, 0, 9999999);
        // Tower affordability is checked again on every change.
        towerManager.CheckTowerCosts();

        string alertText;
        // An unchanged balance takes the else branch and gives "-0".
        if (lastAmountMoney < money)
        {
            alertText = "+" + (money - lastAmountMoney);
        }
        else
        {
            alertText = "-" + (lastAmountMoney - money);
        }
        
        // During infinite money no alert is shown, and lastAmountMoney keeps the balance from
        // before activation.
        if(!_usingInfiniteMoney)
            moneyAlert.Create(alertText);

        if(!_usingInfiniteMoney)
            lastAmountMoney = money;
    }

    private int _armorControl;
    /// <summary>
    /// Runs at every round start when armor is enabled. Calls 1 to 7 only count; call 8 tweens the
    /// bar back to the proficiency maximum over 0.3 seconds and resets the counter.
    /// </summary>
    private void AddArmor()
    {
        _armorControl++;
        
        if(_armorControl < 8)
            return;
        
        if (_skillManager.GetSkill(3).Proficiency == SkillProficiency.Basic)
        {
            _UIArmorBar.DOValue(SkillFunctions.BasicArmor, 0.3f);
        }
        else if (_skillManager.GetSkill(3).Proficiency == SkillProficiency.Mastered)
        {
            _UIArmorBar.DOValue(SkillFunctions.MasteredArmor, 0.3f);
        }

        _armorControl = 0;
    }

    private void TryHitEnemy()
    {
        // The click skill does nothing while the game is paused with timeScale 0.
        if(!SkillFunctions.IsSkillValid(_skillManager.GetSkill(14)) || Time.timeScale == 0)
            return;
        
        // x and y are converted from two separate screen points and combined into one world
        // position.
        Vector2 pos = new Vector2(
            cam.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, 0, 0)).x,
            cam.ScreenToWorldPoint(new Vector3(0, Input.mousePosition.y, 0)).y
        );
        
        // A raycast with zero direction returns the collider lying under that point, if there is
        // one.
        RaycastHit2D hit = Physics2D.Raycast(pos, Vector2.zero);
        if (hit.collider != null && hit.collider.CompareTag("Enemy"))
        {
            // Any proficiency other than Basic deals the mastered damage.
            if(_skillManager.GetSkill(14).Proficiency == SkillProficiency.Basic)
                hit.collider.GetComponent<EnemyLogic>().TakeDamage(SkillFunctions.BasicMouseDamage, false);
            else
                hit.collider.GetComponent<EnemyLogic>().TakeDamage(SkillFunctions.MasteredMouseDamage, false);
        }
    }

    
    public void TryInfiniteMoney()
    {
        // Only one activation can run at a time; a call while one is active is ignored.
        if(!SkillFunctions.IsSkillValid(_skillManager.GetSkill(6)) || _usingInfiniteMoney)
            return;
        
        _usingInfiniteMoney = true;
        float duration = 0;
        
        if (_skillManager.GetSkill(6).Proficiency == SkillProficiency.Basic)
            duration = SkillFunctions.BasicInfiniteMoney;
        else
            duration = SkillFunctions.MasteredInfiniteMoney;
        
        _defaultMoneyPanel.gameObject.SetActive(false);
        _infiniteMoneyPanel.gameObject.SetActive(true);
        
        _infiniteMoneySlider.maxValue = duration;
        _infiniteMoneySlider.value = duration;
        // OnMoneyChanged runs with the flag already set, so no alert appears and lastAmountMoney
        // keeps the real balance.
        money = 99999999;
        OnMoneyChanged();

        _audioManager.PlaySFX("InfiniteMoneyGet");
        
        StartCoroutine(InfiniteMoneyActivate(duration));
        
        var rect = _infinitePopup.GetComponent<RectTransform>();
        // Zero-duration tweens reset the popup's rotation, scale and alpha at once, undoing the
        // turn, growth and fade left by a previous activation before it is shown again.
        rect.DORotate(Vector3.zero, 0);
        rect.DOScale(Vector3.one, 0);
        _infinitePopup.DOFade(1f, 0);
        _infiniteOverlay.DOFade(0.35f, 0);
        _infinitePopup.gameObject.SetActive(true);
        _infiniteOverlay.gameObject.SetActive(true);
        _infinitePopup.DOFade(0f, 0.5f).SetDelay(0.15f);
        _infiniteOverlay.DOFade(0f, 0.5f).SetDelay(0.15f).OnComplete(() =>
        {
            _infinitePopup.gameObject.SetActive(false);
            _infiniteOverlay.gameObject.SetActive(false);
        });

        rect.DORotate(new Vector3(0,0,8.5f), 1.3f);
        rect.DOScale(new Vector3(2.1f, 2.1f, 2.1f), 1.3f);
    }
    
    IEnumerator InfiniteMoneyActivate(float duration)
    {
        // Counts the duration down on the slider each frame. At zero it restores the saved balance
        // and calls OnMoneyChanged while the flag is still set, so no alert appears; then it
        // clears the flag and swaps the panels back.
        while (_usingInfiniteMoney)
        {
            duration -= Time.deltaTime;
            _infiniteMoneySlider.value = duration;
            if (duration <= 0f)
            {
                money = lastAmountMoney;
                OnMoneyChanged();
                _usingInfiniteMoney = false;
                _defaultMoneyPanel.gameObject.SetActive(true);
                _infiniteMoneyPanel.gameObject.SetActive(false);
                yield break;
            }
            yield return null;
        }
    }
}
