/*
 * Handles pausing, the quit-confirmation dialog and fast-forward, all by setting Time.timeScale.
 * CurrentTimeScale remembers the chosen game speed, 1 or 2, so unpausing restores fast-forward
 * instead of resetting to normal speed.
 */
using UnityEngine;
using UnityEngine.UI;

public class PauseManager : MonoBehaviour
{
    [SerializeField] private GameObject _pauseScreen;
    [SerializeField] private GameObject _areYouSureScreen;
    [SerializeField] private Image _fastForwardIcon;

    [SerializeField] private Button _yesButton;
    [SerializeField] private Button _noButton;

    AudioManager _audioManager;
    SceneLoader _sceneLoader;

    Color _inactiveFastForwardColor;

    public float CurrentTimeScale { get; private set; } = 1f;

    public bool IsPaused { get; private set; }

    private void Awake()
    {
        _pauseScreen.SetActive(false);
        _audioManager = AudioManager.Instance;
        _sceneLoader = SceneLoader.Instance;

        // The icon's starting color is stored so it can be restored when fast-forward is turned
        // off.
        _inactiveFastForwardColor = _fastForwardIcon.color;
    }

    private void Update()
    {
        // Escape toggles pause. While the confirmation dialog is open, UnpauseGame only closes the
        // dialog, so a second press is needed to resume.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (!IsPaused)
                PauseGame();
            else
                UnpauseGame();
        }
        if (IsPaused && Input.GetKeyDown(KeyCode.F2))
            BackToMenu();
    }

    public void BackToMenu()
    {
        // Both dialog buttons are disabled so they can't be clicked again while the menu scene
        // loads.
        _yesButton.interactable = false;
        _noButton.interactable = false;

        _sceneLoader.LoadScene(Scenes.Menu, true, true, true);
    }

    public void PauseGame()
    {
        // Pause and unpause requests are ignored while a scene is loading.
        if (_sceneLoader.isLoading)
            return;

        IsPaused = true;

        _audioManager.PlaySFX("PauseIn");

        _pauseScreen.SetActive(true);
        // A time scale of 0 freezes scaled-time waits, such as the enemy spawn delay and the
        // powerup spawn delay.
        Time.timeScale = 0;
    }

    public void UnpauseGame()
    {
        if (_sceneLoader.isLoading)
            return;

        // Just close the "You Sure" menu
        if (_areYouSureScreen.gameObject.activeInHierarchy)
        {
            CloseAreYouSureMenu();
            return;
        }

        _audioManager.PlaySFX("PauseOut");

        Time.timeScale = CurrentTimeScale;
        _pauseScreen.SetActive(false);
        IsPaused = false;
    }

    public void FastForward()
    {
        // Toggles between speeds 1 and 2; any value other than 2 switches to 2.
        if (CurrentTimeScale == 2f)
        {
            CurrentTimeScale = 1f;
            _fastForwardIcon.color = _inactiveFastForwardColor;
        }
        else
        {
            CurrentTimeScale = 2f;
            _fastForwardIcon.color = Color.white;
        }

        Time.timeScale = CurrentTimeScale;
    }


    public void OpenAreYouSureMenu()
    {
        _areYouSureScreen.SetActive(true);
    }

    public void CloseAreYouSureMenu()
    {
        _areYouSureScreen.SetActive(false);
    }
}
