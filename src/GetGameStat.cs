using TMPro;
using UnityEngine;

public class GetGameStat : MonoBehaviour
{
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
		GameStats gameStats;
		switch (_type)
		{
		case GameStatType.RoundsSurvived:
			TextMeshProUGUI component = GetComponent<TextMeshProUGUI>();
			gameStats = Singleton<GameManager>.Instance.GameStats;
			component.SetText($"{gameStats.RoundsSurvived}");
			break;
		case GameStatType.EnemiesKilled:
			TextMeshProUGUI component2 = GetComponent<TextMeshProUGUI>();
			gameStats = Singleton<GameManager>.Instance.GameStats;
			component2.SetText($"{gameStats.EnemiesKilled}");
			break;
		case GameStatType.DamageTaken:
			TextMeshProUGUI component3 = GetComponent<TextMeshProUGUI>();
			gameStats = Singleton<GameManager>.Instance.GameStats;
			component3.SetText($"{gameStats.DamageTaken}");
			break;
		case GameStatType.TowersPlaced:
			TextMeshProUGUI component4 = GetComponent<TextMeshProUGUI>();
			gameStats = Singleton<GameManager>.Instance.GameStats;
			component4.SetText($"{gameStats.TowersPlaced}");
			break;
		case GameStatType.TowersSold:
			TextMeshProUGUI component5 = GetComponent<TextMeshProUGUI>();
			gameStats = Singleton<GameManager>.Instance.GameStats;
			component5.SetText($"{gameStats.TowersSold}");
			break;
		case GameStatType.PowerupsUsed:
			TextMeshProUGUI component6 = GetComponent<TextMeshProUGUI>();
			gameStats = Singleton<GameManager>.Instance.GameStats;
			component6.SetText($"{gameStats.PowerupsUsed}");
			break;
		}
	}
}
