/*
 * Displays the stored high score for the mode chosen in the inspector, read once when the object
 * wakes.
 */
using TMPro;
using UnityEngine;

public class GetHighscore : MonoBehaviour
{
	[SerializeField]
	private Gamemode gamemode;

	private TextMeshProUGUI score;

	private GameManager gameManager;

	private void Awake()
	{
		score = GetComponent<TextMeshProUGUI>();
		gameManager = Singleton<GameManager>.Instance;
		// Any mode without a case here, such as Custom, leaves the label's text unchanged.
		switch (gamemode)
		{
		case Gamemode.Classic:
			score.SetText($"{gameManager.ClassicHighScore}");
			break;
		case Gamemode.Fun:
			score.SetText($"{gameManager.FunHighScore}");
			break;
		case Gamemode.Rush:
			score.SetText($"{gameManager.RushHighScore}");
			break;
		case Gamemode.Nightmare:
			score.SetText($"{gameManager.NightmareHighScore}");
			break;
		}
	}
}
