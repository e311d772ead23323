/*
 * Shows the player's level and how far the XP bar is filled.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GetLevel : MonoBehaviour
{
	[SerializeField]
	private TextMeshProUGUI _amount;
	[SerializeField]
	private Image _levelSlider;

	private void Awake()
	{
		_amount.SetText($"{LevelManager.PlayerLevel}");
		// A fresh player at level 1 with no XP is shown an empty bar without computing the ratio.
		if (LevelManager.PlayerLevel == 1 && LevelManager.PlayerXP <= 0f)
		{
			_levelSlider.fillAmount = 0f;
		}
		else
		{
			_levelSlider.fillAmount = LevelManager.PlayerXP / LevelManager.XPToNextLevel;
		}
	}
}
