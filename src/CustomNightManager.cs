/*
 * Runs the custom night screen. On Awake it makes one profile per enemy in EnemyDataHolder,
 * restores any stats saved in customnight.json and shows the first profile in the text fields.
 * Each field edit parses its text, applies the value to the selected profile and then redraws the
 * fields, whether or not parsing worked. Save writes the stats of every profile back to the same
 * file, while AddData is how stats reach EnemyDataHolder.CustomData.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;

/// <summary>
/// Attached to the custom night screen of the main menu, where the stats of each enemy are set
/// </summary>
public class CustomNightManager : MonoBehaviour
{
    /// <summary>
    /// The array is wrapped in a class because JsonUtility can't serialize a bare array at the top
    /// level.
    /// </summary>
    [Serializable]
    private class SaveData
    {
        public EnemyStats[] Stats;
    }

    [SerializeField]
    private CustomNightEnemyProfile _profilePrefab;
    [SerializeField]
    private Transform _profileHolder;

    [Space]
    [SerializeField]
    private TextMeshProUGUI _nameText;
    [SerializeField]
    private TextMeshProUGUI _healthField;
    [SerializeField]
    private TextMeshProUGUI _damageField;
    [SerializeField]
    private TextMeshProUGUI _speedField;
    [SerializeField]
    private TextMeshProUGUI _pointField;
    [SerializeField]
    private TextMeshProUGUI _startField;

    /// <summary>
    /// Kept in the order of EnemyDataHolder.Enemies; index 0 is the profile selected on Awake.
    /// </summary>
    private readonly List<CustomNightEnemyProfile> _profiles = new List<CustomNightEnemyProfile>();
    private CustomNightEnemyProfile _selected;

    private EnemyDataHolder _enemyDataHolder;
    private AudioManager _audioManager;

    private static string SavePath => Path.Combine(Application.persistentDataPath, "customnight.json");

    private void Awake()
    {
        _enemyDataHolder = EnemyDataHolder.Instance;
        _audioManager = AudioManager.Instance;

        // Starts empty, so when there is no file Stats stays null and every profile goes to
        // Reset(false).
        SaveData saved = new SaveData();
        if (File.Exists(SavePath))
        {
            JsonUtility.FromJsonOverwrite(File.ReadAllText(SavePath), saved);
        }

        foreach (Enemy enemy in _enemyDataHolder.Enemies)
        {
            CustomNightEnemyProfile profile = Instantiate(_profilePrefab, _profileHolder);
            profile.Init(this, enemy);
            _profiles.Add(profile);

            // Saved stats are matched by ID rather than by list position, so a reordered enemy
            // list still finds its entries.
            EnemyStats stats = saved.Stats?.FirstOrDefault(s => s.ID == enemy.Stats.ID);
            if (stats != null)
            {
                profile.LoadJSONData(stats);
                // Only restored stats are put into CustomData at this point.
                AddData(enemy, profile.Stats);
            }
            else
            {
                profile.Reset(false);
            }
        }

        // Throws if EnemyDataHolder holds no enemies, because the list is then empty.
        SetFieldData(_profiles[0], _profiles[0].EnemyData, _profiles[0].Stats);
    }

    public void SetFieldData(CustomNightEnemyProfile profile, Enemy enemy, EnemyStats stats)
    {
        // On the first call nothing is selected yet, so only later calls deselect.
        if (_selected != null)
        {
            _selected.Deselect();
        }

        _selected = profile;
        profile.Select();

        _nameText.SetText(enemy.Name);
        _healthField.SetText($"{stats.Health}");
        _damageField.SetText($"{stats.Damage}");
        // Speed is printed with the invariant culture to match the invariant parse in SetSpeed, so
        // 1.5 reads back as 1.5 rather than 1,5.
        _speedField.SetText(stats.Speed.ToString(CultureInfo.InvariantCulture));
        _pointField.SetText($"{stats.PointValue}");
        _startField.SetText($"{stats.StartingRound}");
    }

    public void AddData(Enemy enemy, EnemyStats stats)
    {
        _enemyDataHolder.CustomData[enemy] = stats;
    }

    public void PlaySound(string sound)
    {
        _audioManager.PlaySFX(sound);
    }

    /*
     * Edits of the stat fields, each for the selected enemy
     */
    public void SetHealth(string value) => Edit(value, _selected.SetNewHealth);

    public void SetDamage(string value) => Edit(value, _selected.SetNewDamage);

    public void SetSpeed(string value)
    {
        // Text that doesn't parse leaves the speed alone, and the redraw then puts the stored
        // value back into the field.
        if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out float speed)) _selected.SetNewSpeed(speed);
        ShowSelected();
    }

    public void SetPoint(string value) => Edit(value, _selected.SetNewPoint);

    public void SetStart(string value) => Edit(value, _selected.SetNewStart);

    private void Edit(string value, Action<int> setStat)
    {
        // Uses the current culture. Text such as "abc", or a number too large for an int, leaves
        // the stat unchanged, and ShowSelected then overwrites the field with the stored value.
        if (int.TryParse(value, out int number)) setStat(number);
        ShowSelected();
    }

    private void ShowSelected()
    {
        SetFieldData(_selected, _selected.EnemyData, _selected.Stats);
    }

    public void ResetAll()
    {
        foreach (CustomNightEnemyProfile profile in _profiles)
        {
            profile.Reset(profile == _selected);
        }
    }

    public void Save()
    {
        // Writes the stats of every profile, not only the edited ones, so the next Awake finds a
        // saved entry for each enemy.
        SaveData data = new SaveData { Stats = _profiles.Select(p => p.Stats).ToArray() };
        // CreateDirectory does nothing if the folder already exists, and it makes sure the write
        // below has a folder to go into.
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(SavePath, JsonUtility.ToJson(data));
    }
}
