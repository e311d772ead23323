/*
 * A button that spends a limited stock of party hats, read from a skill cap in Awake; the button
 * hides itself when the stock is zero. Buy, triggered by a click or the S key, switches the tower
 * manager into placing mode and spawns a hat, which later calls either Place or CancelPlacing.
 * Place lowers the stock and CancelPlacing only restores the UI. A right click on a placed, unhurt
 * hat destroys it and refunds one, and the tooltip's remaining count is refreshed after each
 * change.
 */
using UnityEngine;
using UnityEngine.UI;

public class PartyHatsHolder : MonoBehaviour
{
    [SerializeField] private TooltipUI _tooltip;
    [SerializeField] private PartyHats _prefab;
    [SerializeField, Multiline(3)] private string _description;

    private int _count;
    private Button _button;
    private TowerManager _towerManager;
    private AudioManager _audioManager;
    private TooltipHolder _tooltipHolder;

    private void Awake()
    {
        _count = SkillFunctions.GetPartyHatsCap();

        if (_count <= 0)
            gameObject.SetActive(false);
        else
            gameObject.SetActive(true);

        _towerManager = FindObjectOfType<TowerManager>();
        _audioManager = Singleton<AudioManager>.Instance;
        _tooltipHolder = GetComponent<TooltipHolder>();
        _button = GetComponent<Button>();
        _button.onClick.AddListener(Buy);
        UpdateTooltip();
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.S))
        {
            Buy();
        }

        if (Input.GetMouseButtonDown(1))
        {
            Remove();
        }
    }

    public void Buy()
    {
        // Buying is refused when the stock is empty, while paused at timeScale 0, when the parent
        // panel is inactive, or while upgrades are open.
        if (_count <= 0) return;
        if (Time.timeScale == 0) return;
        if (!gameObject.transform.parent.gameObject.activeInHierarchy) return;
        if (_towerManager.isUpgradesOpened) return;

        _tooltip.Hide();

        _towerManager.ToggleButtons(false);
        _towerManager.NoPlacementZone.gameObject.SetActive(true);
        _towerManager.PlaceTowerButtons.SetActive(true);
        PartyHats hats = Instantiate(_prefab);
        hats.Init(this, _towerManager);
        _audioManager.PlaySFX("BuyTower");
    }

    private void Remove()
    {
        RaycastHit2D hit;
        // The cursor's x and y are converted in separate calls to form a 2D world point; a raycast
        // with zero direction then returns the collider under that point.
        Vector2 cursorPos = new Vector2(_towerManager.Camera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, 0, 0)).x, _towerManager.Camera.ScreenToWorldPoint(new Vector3(0, Input.mousePosition.y, 0)).y);
        hit = Physics2D.Raycast(cursorPos, Vector2.zero);

        if (hit.collider != null)
        {
            PartyHats hats = hit.collider.GetComponent<PartyHats>();
            // Only hats still at full health of 5 can be refunded, so a hat that has hit an enemy
            // cannot be removed this way.
            if (hats != null && hats.Placed && hats.Health >= 5)
            {
                Destroy(hats.gameObject);
                _count++;
                UpdateTooltip();
                _audioManager.PlaySFX("SellTower");
            }
        }
    }

    private void UpdateTooltip()
    {
        _tooltipHolder.text = _description + $"\n<color=#0094FF>Remaining: {_count}</color>";
    }

    public void CancelPlacing(PartyHats hats)
    {
        _towerManager.ToggleButtons(true);
        _towerManager.NoPlacementZone.gameObject.SetActive(false);
        _towerManager.PlaceTowerButtons.SetActive(false);
        Destroy(hats.gameObject);
    }

    public void Place(PartyHats hats)
    {
        _towerManager.ToggleButtons(true);
        _towerManager.NoPlacementZone.gameObject.SetActive(false);
        _towerManager.PlaceTowerButtons.SetActive(false);
        _count--;
        UpdateTooltip();
        _audioManager.PlaySFX("PlaceTower");
    }
}
