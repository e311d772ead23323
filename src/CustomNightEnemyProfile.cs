/*
 * A selectable enemy card for the custom night editor that keeps its own editable copy of an
 * enemy's stats. Init must run first: it stores the manager and enemy data, copies the stats, and
 * wires the button to send this profile, its data and the copy to the manager for display. Each
 * setter writes one field and re-sends the copy through AddData. Reset restores the enemy's
 * original stats and reports them the same way.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomNightEnemyProfile : MonoBehaviour
{
    [SerializeField]
    private Image _icon;

    [SerializeField]
    private GameObject _selectedBG;

    private Enemy _enemyData;
    public Enemy EnemyData { get { return _enemyData; } }

    private EnemyStats _stats;
    public EnemyStats Stats { get { return _stats; } }

    private Button _button;

    private CustomNightManager _customNightManager;

    public void Init(CustomNightManager manager, Enemy data) {
        // Starts unselected, so a card shows its highlight only after Select is called.
        Deselect();

        _button = GetComponent<Button>();

        _enemyData = data;
        _customNightManager = manager;

        // Field-by-field copy into a new EnemyStats, so the setters change this copy and not
        // data.Stats.
        _stats = new EnemyStats();
        _stats.ID = data.Stats.ID;
        _stats.Health = data.Stats.Health;
        _stats.Damage = data.Stats.Damage;
        _stats.Speed = data.Stats.Speed;
        _stats.PointValue = data.Stats.PointValue;
        _stats.StartingRound = data.Stats.StartingRound;

        //Set Icon
        _icon.sprite = _enemyData.Icon;

        _button.onClick.AddListener(() => {
            _customNightManager.SetFieldData(this, _enemyData, _stats);
            //play sound
            _customNightManager.PlaySound("BlueprintsClick");
        });
    }

    /// <summary>
    /// Rebuilds the copy from _enemyData.Stats, discarding edits, and reports it; showData also
    /// refreshes the displayed fields for this card.
    /// </summary>
    public void Reset(bool showData) {
        _stats = new EnemyStats();
        _stats.ID = _enemyData.Stats.ID;
        _stats.Health = _enemyData.Stats.Health;
        _stats.Damage = _enemyData.Stats.Damage;
        _stats.Speed = _enemyData.Stats.Speed;
        _stats.PointValue = _enemyData.Stats.PointValue;
        _stats.StartingRound = _enemyData.Stats.StartingRound;

        _customNightManager.AddData(_enemyData, _stats);

        if (showData) {
            _customNightManager.SetFieldData(this, _enemyData, _stats);
        }
    }

    /// <summary>
    /// Unlike Reset and the setters, this only replaces the local copy and does not call AddData.
    /// </summary>
    public void LoadJSONData(EnemyStats stats) {
        _stats = new EnemyStats();
        _stats.ID = stats.ID;
        _stats.Health = stats.Health;
        _stats.Damage = stats.Damage;
        _stats.Speed = stats.Speed;
        _stats.PointValue = stats.PointValue;
        _stats.StartingRound = stats.StartingRound;
    }

    public void SetNewHealth(int num) {
        _stats.Health = num;
        RefreshData();
    }

    public void SetNewDamage(int num) {
        _stats.Damage = num;
        RefreshData();
    }

    public void SetNewSpeed(float num) {
        _stats.Speed = num;
        RefreshData();
    }

    public void SetNewPoint(int num) {
        _stats.PointValue = num;
        RefreshData();
    }

    public void SetNewStart(int num) {
        _stats.StartingRound = num;
        RefreshData();
    }

    /// <summary>
    /// Re-sends the whole copy after each single-field change.
    /// </summary>
    private void RefreshData() {
        _customNightManager.AddData(_enemyData, _stats);
    }

    public void Select() {
        _selectedBG.SetActive(true);
    }

    public void Deselect() {
        _selectedBG.SetActive(false);
    }
}
