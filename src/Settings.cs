/*
 * Looks a setting up by type with a linear search. On each change it stores the new value and then
 * calls that setting's OnChange.
 */
using UnityEngine;

/// <summary>
/// Singleton that holds the player settings and tells listeners when one changes
/// </summary>
public class Settings : Singleton<Settings>
{
    [SerializeField]
    private Setting[] _settings;

    protected override void Init()
    {
    }

    public Setting GetSetting(int type)
    {
        foreach (Setting setting in _settings)
        {
            if ((int)setting.Type == type)
            {
                return setting;
            }
        }

        // Returns null when no setting has that type, and SetFloatingPoint or SetToggle then
        // throws on its next line.
        return null;
    }

    public Setting GetSetting(Setting.SettingType type)
    {
        return GetSetting((int)type);
    }

    public void SetFloatingPoint(int type, float value)
    {
        Setting setting = GetSetting(type);
        setting.FloatingPoint = value;
        // Listeners are called after the value is stored, so they read the new one.
        setting.OnChange?.Invoke();
    }

    public void SetToggle(int type, bool value)
    {
        Setting setting = GetSetting(type);
        setting.Toggle = value;
        setting.OnChange?.Invoke();
    }
}
