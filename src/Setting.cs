/*
 * One player setting, held either as a number or as a flag and found by its Type.
 */
using System;

[Serializable]
public class Setting
{
    public enum SettingType
    {
        /// <summary>
        /// These explicit values are what Settings.GetSetting(int) compares against.
        /// </summary>
        MasterVolume = 8,
        SoundVolume = 9,
        MusicVolume = 10,
        Scanlines = 11
    }

    public SettingType Type;
    public float FloatingPoint;
    public bool Toggle;

    [NonSerialized]
    public Action OnChange;
}
