/*
 * Submits the player's classic-mode high score to Game Jolt and saves the game, skipping the
 * upload when that score was already submitted or no user is signed in.
 */
using GameJolt.API;
using GameJolt.API.Core;
using UnityEngine;
using UnityEngine.UI;

public class AddScore : MonoBehaviour
{
	private GameManager gameManager;

	private Settings settings;

	private Button button;

	private void Start()
	{
		button = GetComponent<Button>();
		gameManager = Singleton<GameManager>.Instance;
		settings = Singleton<Settings>.Instance;
	}

	public void Add()
	{
		if (gameManager.ClassicHighScore == gameManager.ClassicSubmittedHighScore || !MonoSingleton<GameJoltAPI>.Instance.HasSignedInUser)
		{
			return;
		}
		// The score is marked as submitted before uploading, so a second call with the same score
		// returns early.
		gameManager.ClassicSubmittedHighScore = gameManager.ClassicHighScore;
		int score = gameManager.ClassicHighScore;
		Scores.Add(score, score + " Rounds");
		SaveSystem.SaveGame();
	}
}
