/*
 * Shows or hides a scanline overlay image to match the Scanlines setting, both when it wakes and
 * whenever that setting changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class Scanlines : MonoBehaviour
{
	private Image _image;

	private Settings _settings;

	private void Awake()
	{
		_image = GetComponent<Image>();
		_settings = Singleton<Settings>.Instance;
		_image.enabled = _settings.GetSetting(Setting.SettingType.Scanlines).Toggle;
		_settings.GetSetting(Setting.SettingType.Scanlines).OnChange += OnSettingChange;
	}

	private void OnSettingChange()
	{
		_image.enabled = _settings.GetSetting(Setting.SettingType.Scanlines).Toggle;
	}

	private void OnDestroy()
	{
		// Unsubscribing keeps the setting from calling back into a destroyed object.
		_settings.GetSetting(Setting.SettingType.Scanlines).OnChange -= OnSettingChange;
	}
}
