/*
 * Runs the game-over screen: it records any new high score, grants level progress, shows the coins
 * earned and then plays a chain of tweens. The red overlay fade leads to the game-over text fade,
 * then the stats panel slide, then the level bar animation. Clicking while the level UI is visible
 * skips to the final state. CompleteLevelTween reveals the buttons and saves, and the navigation
 * buttons work only after their fade reaches full opacity.
 */
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GameOverManager : MonoBehaviour
{
	[SerializeField]
	private LevelUpGhostTrail _levelUpTrail;
	[SerializeField]
	private Image _redOverlay;
	[SerializeField]
	private Text newHStext;
	[SerializeField]
	private CanvasGroup _buttonsFade;
	[SerializeField]
	private RectTransform _buttonRect;
	[SerializeField]
	private RectTransform _statsScreenPos;
	[SerializeField]
	private CanvasGroup _statsScreenFade;
	[SerializeField]
	private RectTransform _levelUIRect;
	[SerializeField]
	private CanvasGroup _levelUI;
	[SerializeField]
	private Image _levelSlider;
	[SerializeField]
	private TextMeshProUGUI _levelAmountText;
	[SerializeField]
	private Transform _backgroundTransform;
	[SerializeField]
	private TextMeshProUGUI _fazCoinsAmounText;
	[SerializeField]
	private CanvasGroup _gameOverTextScreen;

	private GameManager gameManager;
	private ShopManager _shopManager;
	private Settings settings;
	private AudioManager _audioManager;

	private bool _skippedTween;

	private int _lastLevel;

	private void Awake()
	{
		// The stats panel starts hidden, transparent and offset, so PlayTween can later fade and
		// slide it in.
		_statsScreenFade.alpha = 0;
		_levelUI.alpha = 0;
		_statsScreenPos.DOAnchorPosX(100, 0);
		_statsScreenPos.gameObject.SetActive(false);
	}

	private void Start()
	{
		Time.timeScale = 1;
		_buttonsFade.alpha = 0;
		_buttonRect.DOAnchorPosY(-40, 0);
		gameManager = Singleton<GameManager>.Instance;
		settings = Singleton<Settings>.Instance;
		_audioManager = Singleton<AudioManager>.Instance;
		_shopManager = Singleton<ShopManager>.Instance;
		if (gameManager.Gamemode != Gamemode.Custom)
		{
			// Custom games earn no coins, so the amount is shown only for the other modes.
			_fazCoinsAmounText.SetText($"{_shopManager.CalculateFazCoins(gameManager.GameStats, gameManager.Gamemode)}");
		}
		else
		{
			_fazCoinsAmounText.SetText("NONE");
		}
		_levelAmountText.SetText($"{LevelManager.PlayerLevel}");
		_audioManager.StopMusic("GameMusic");
		_audioManager.PlaySFX("GameOver");
		_levelSlider.fillAmount = 0;
		// This must run before the tweens, because it sets _lastLevel, which the level bar counts
		// up from.
		CheckForHighscore();
		_redOverlay.DOFade(0, 0.6f).SetDelay(0.25f).OnComplete(PlayTween);
	}

	private void Update()
	{
		// A click skips only once the level UI has started to appear, and only once, since Skip
		// and CompleteLevelTween both set the flag.
		if (!_skippedTween && _levelUI.alpha > 0.1f && Input.GetMouseButtonDown(0))
		{
			Skip();
		}
	}

	private void Skip()
	{
		_skippedTween = true;
		_levelUI.alpha = 1;
		// This kills every running DOTween tween, not just this screen's, so pending OnComplete
		// callbacks in the chain never fire.
		DOTween.KillAll();
		_levelUpTrail.gameObject.SetActive(false);
		_levelSlider.DOFillAmount(LevelManager.PlayerXP / LevelManager.XPToNextLevel, 0f);
		_levelAmountText.SetText($"{LevelManager.PlayerLevel}");
		CompleteLevelTween();
	}

	private void CheckForHighscore()
	{
		switch (gameManager.Gamemode)
		{
		case Gamemode.Classic:
			// Only a strictly greater round count replaces a stored record, so tying the best
			// score shows no new-high-score text.
			if (gameManager.GameStats.RoundsSurvived > gameManager.ClassicHighScore)
			{
				gameManager.ClassicHighScore = gameManager.GameStats.RoundsSurvived;
				newHStext.gameObject.SetActive(true);
			}
			break;
		case Gamemode.Fun:
			if (gameManager.GameStats.RoundsSurvived > gameManager.FunHighScore)
			{
				gameManager.FunHighScore = gameManager.GameStats.RoundsSurvived;
				newHStext.gameObject.SetActive(true);
			}
			break;
		case Gamemode.Rush:
			if (gameManager.GameStats.RoundsSurvived > gameManager.RushHighScore)
			{
				gameManager.RushHighScore = gameManager.GameStats.RoundsSurvived;
				newHStext.gameObject.SetActive(true);
			}
			break;
		case Gamemode.Nightmare:
			if (gameManager.GameStats.RoundsSurvived > gameManager.NightmareHighScore)
			{
				gameManager.NightmareHighScore = gameManager.GameStats.RoundsSurvived;
				newHStext.gameObject.SetActive(true);
			}
			break;
		}
		if (gameManager.Gamemode != Gamemode.Custom)
		{
			// LevelUp adds the progress from this game, and LastLevel gives the level before it,
			// which the slider animation climbs from.
			LevelManager.LevelUp(gameManager.GameStats.RoundsSurvived, gameManager.LastAmountEnemiesKilled);
			_lastLevel = LevelManager.LastLevel;
			_levelAmountText.SetText($"{_lastLevel}");
		}
		else
		{
			_levelAmountText.SetText($"{LevelManager.PlayerLevel}");
			// Custom games grant no progress, so the bar just shows the current state.
			_levelSlider.fillAmount = LevelManager.PlayerXP / LevelManager.XPToNextLevel;
		}
	}

	public void GotoMenu()
	{
		// Buttons respond only after CompleteLevelTween has faded them fully in.
		if (_buttonsFade.alpha >= 1f)
		{
			Singleton<SceneLoader>.Instance.LoadScene(Scenes.Menu);
		}
	}

	public void GotoScoreboard()
	{
		if (_buttonsFade.alpha >= 1f)
		{
			Singleton<SceneLoader>.Instance.LoadScene(Scenes.Scoreboard);
		}
	}

	public void GotoGame()
	{
		if (_buttonsFade.alpha >= 1f)
		{
			Singleton<SceneLoader>.Instance.LoadScene(Scenes.Game);
		}
	}

	private void PlayTween()
	{
		_gameOverTextScreen.DOFade(0f, 0.3f).SetDelay(2.2f).OnComplete(delegate
		{
			_statsScreenPos.gameObject.SetActive(true);
			_backgroundTransform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.45f).SetDelay(0.25f).SetEase(Ease.OutCirc);
			_statsScreenFade.DOFade(1f, 0.15f).SetDelay(0.25f);
			_statsScreenPos.DOAnchorPosX(320f, 0.5f).SetDelay(0.25f).SetEase(Ease.OutCirc)
				.OnComplete(delegate
				{
					// At level 100 or above with no level gained, the bar is shown full instead of
					// as a partial XP fraction.
					if (_lastLevel == LevelManager.PlayerLevel && LevelManager.PlayerLevel >= 100)
					{
						_levelSlider.fillAmount = 1f;
					}
					_levelUI.DOFade(1f, 0.5f).SetDelay(0.2f).OnComplete(delegate
					{
						StartCoroutine(DelayedLevelUpTween());
					});
				});
		});
	}

	private void LevelUpTween()
	{
		// This guard stops the delayed coroutine or a level-up callback from restarting the
		// animation after a skip.
		if (_skippedTween)
		{
			return;
		}
		if (_lastLevel == LevelManager.PlayerLevel && LevelManager.PlayerLevel >= 100)
		{
			CompleteLevelTween();
		}
		else if (gameManager.Gamemode == Gamemode.Custom)
		{
			CompleteLevelTween();
		}
		else
		{
			_levelSlider.fillAmount = 0f;
			// Each pass fills the bar once in 1.2 s, raises _lastLevel by one and recurses. For
			// example, going from level 3 to 5 fills it twice, then fills to the XP fraction of
			// level 5.
			if (_lastLevel != LevelManager.PlayerLevel)
			{
				_levelSlider.DOFillAmount(1f, 1.2f).SetEase(Ease.Linear).OnComplete(delegate
				{
					_lastLevel++;
					_levelAmountText.SetText($"{_lastLevel}");
					_levelUpTrail.Trail($"{_lastLevel}");
					_audioManager.PlaySFX("LevelUp");
					LevelUpTween();
				});
			}
			else if (_lastLevel >= 100)
			{
				// The bar holds full for one second before finishing.
				_levelSlider.DOFillAmount(1f, 0f);
				_levelSlider.DOFillAmount(1f, 0f).SetDelay(1f).OnComplete(CompleteLevelTween);
			}
			else
			{
				_levelSlider.DOFillAmount(LevelManager.PlayerXP / LevelManager.XPToNextLevel, 1.2f).SetEase(Ease.Linear).OnComplete(CompleteLevelTween);
			}
		}
	}

	private void CompleteLevelTween()
	{
		// Setting the flag here stops Update from calling Skip after the animation ends.
		_skippedTween = true;
		_buttonsFade.DOFade(1f, 0.2f);
		_buttonRect.DOAnchorPosY(40f, 0.4f).SetEase(Ease.OutCirc);
		_levelSlider.fillAmount = LevelManager.PlayerXP / LevelManager.XPToNextLevel;
		SaveSystem.SaveGame();
	}

	private IEnumerator DelayedLevelUpTween()
	{
		yield return new WaitForSeconds(0.5f);
		LevelUpTween();
	}
}
