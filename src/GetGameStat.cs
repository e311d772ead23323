/*
 * Writes one statistic from the last game into a text label when the object wakes. The statistic
 * is chosen by the inspector value _type.
 */
using TMPro;
using UnityEngine;

public class GetGameStat : MonoBehaviour
{
	/// <summary>
	/// The explicit numbers are what the inspector stores, so reordering or renumbering these
	/// members would change which statistic existing scenes show.
	/// </summary>
	public enum GameStatType
	{
		RoundsSurvived = 0,
		EnemiesKilled = 1,
		DamageTaken = 2,
		TowersPlaced = 3,
		TowersSold = 4,
		PowerupsUsed = 5
	}

	[SerializeField]
	private GameStatType _type;

	private void Awake()
	{
		// The value is read once in Awake, so later changes to GameStats are not shown.
		switch (_type)
		{
		case GameStatType.RoundsSurvived:
			GetComponent<TextMeshProUGUI>().SetText($"{Singleton<GameManager>.Instance.GameStats.RoundsSurvived}");
			break;
		case GameStatType.EnemiesKilled:
			GetComponent<TextMeshProUGUI>().SetText($"{Singleton<GameManager>.Instance.GameStats.EnemiesKilled}");
			break;
		case GameStatType.DamageTaken:
			GetComponent<TextMeshProUGUI>().SetText($"{Singleton<GameManager>.Instance.GameStats.DamageTaken}");
			break;
		case GameStatType.TowersPlaced:
			GetComponent<TextMeshProUGUI>().SetText($"{Singleton<GameManager>.Instance.GameStats.TowersPlaced}");
			break;
		case GameStatType.TowersSold:
			GetComponent<TextMeshProUGUI>().SetText($"{Singleton<GameManager>.Instance.GameStats.TowersSold}");
			break;
		case GameStatType.PowerupsUsed:
			GetComponent<TextMeshProUGUI>().SetText($"{Singleton<GameManager>.Instance.GameStats.PowerupsUsed}");
			break;
		}
	}
}
