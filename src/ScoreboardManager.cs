/*
 * Runs the leaderboard scene: it shows GameJolt tables through GameJoltUI and posts scores with
 * Scores.Add. There is one submit button per mode (classic, fun, rush, nightmare). Each button is
 * enabled only while that mode has a new, unsubmitted high score. curTable holds the table ID on
 * show. Each Switch method sets curTable from the inspector table IDs and reopens the view, and
 * Refresh reopens the same table. After each reopen, a coroutine waits for loading to finish and
 * then resets the list's scroll. High scores and their submitted copies live on GameManager.
 */
using GameJolt.API;
using GameJolt.UI;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Handles the GameJolt leaderboard screen and score submission.
/// </summary>
public class ScoreboardManager : MonoBehaviour
{
    /// <summary>
    /// This is the table ID passed to the GameJolt view; its inspector value picks the table shown
    /// when the scene opens.
    /// </summary>
    public int curTable;

    [SerializeField]
    private GameObject activeLoading;

    [SerializeField]
    private RectTransform content;

    [Header("Table IDs")]
    [SerializeField]
    private int classicID;

    [SerializeField]
    private int funID;

    [SerializeField]
    private int rushID;

    [SerializeField]
    private int nightmareID;

    [Header("Add Buttons")]
    [SerializeField]
    private Button classicAdd;

    [SerializeField]
    private Button funAdd;

    [SerializeField]
    private Button rushAdd;

    [SerializeField]
    private Button nightmareAdd;

    private GameManager gameManager;

    private void Awake()
    {
        gameManager = GameManager.Instance;

        // The view opens on the starting table without the scroll reset that the Switch methods
        // and Refresh add.
        GameJoltUI.Instance.ShowLeaderboards(null, curTable);
    }

    /// <summary>
    /// Button states are polled every frame, so they follow sign-in changes and new submissions
    /// without any event.
    /// </summary>
    private void Update()
    {
        CheckClassicAdd();
        CheckFunAdd();
        CheckRushAdd();
        CheckNightmareAdd();
    }

    /// <summary>
    /// Function to go back to the menu scene
    /// </summary>
    public void GotoMenu()
    {
        SceneLoader.Instance.LoadScene(Scenes.Menu, true, true, true);
    }

    public void SwitchClassic()
    {
        curTable = classicID;
        GameJoltUI.Instance.ShowLeaderboards(null, curTable);
        StartCoroutine(WaitForEndOfLoading());
    }

    public void SwitchFun()
    {
        curTable = funID;
        GameJoltUI.Instance.ShowLeaderboards(null, curTable);
        StartCoroutine(WaitForEndOfLoading());
    }

    public void SwitchRush()
    {
        curTable = rushID;
        GameJoltUI.Instance.ShowLeaderboards(null, curTable);
        StartCoroutine(WaitForEndOfLoading());
    }

    public void SwitchNightmare()
    {
        curTable = nightmareID;
        GameJoltUI.Instance.ShowLeaderboards(null, curTable);
        StartCoroutine(WaitForEndOfLoading());
    }

    public void Refresh()
    {
        GameJoltUI.Instance.ShowLeaderboards(null, curTable);
        StartCoroutine(WaitForEndOfLoading());
    }

    private void CheckClassicAdd()
    {
        // The button is on only when three things hold: the high score differs from the last
        // submitted one, a user is signed in, and the score is nonzero. For example, a high score
        // of 12 with 9 submitted turns it on; once 12 is submitted it turns off.
        if (gameManager.ClassicHighScore != gameManager.ClassicSubmittedHighScore &&
            GameJoltAPI.Instance.HasSignedInUser && gameManager.ClassicHighScore != 0)
        {
            classicAdd.interactable = true;
        }
        else
        {
            classicAdd.interactable = false;
        }
    }

    private void CheckFunAdd()
    {
        if (gameManager.FunHighScore != gameManager.FunSubmittedHighScore &&
            GameJoltAPI.Instance.HasSignedInUser && gameManager.FunHighScore != 0)
        {
            funAdd.interactable = true;
        }
        else
        {
            funAdd.interactable = false;
        }
    }

    private void CheckRushAdd()
    {
        if (gameManager.RushHighScore != gameManager.RushSubmittedHighScore &&
            GameJoltAPI.Instance.HasSignedInUser && gameManager.RushHighScore != 0)
        {
            rushAdd.interactable = true;
        }
        else
        {
            rushAdd.interactable = false;
        }
    }

    private void CheckNightmareAdd()
    {
        if (gameManager.NightmareHighScore != gameManager.NightmareSubmittedHighScore &&
            GameJoltAPI.Instance.HasSignedInUser && gameManager.NightmareHighScore != 0)
        {
            nightmareAdd.interactable = true;
        }
        else
        {
            nightmareAdd.interactable = false;
        }
    }

    /// <summary>
    /// Adds classic score to leaderboard
    /// </summary>
    public void AddClassic()
    {
        // These guards repeat the button conditions except the zero test, so a direct call cannot
        // resend the same score or post without a signed-in user.
        if (gameManager.ClassicHighScore == gameManager.ClassicSubmittedHighScore)
        {
            return;
        }

        if (!GameJoltAPI.Instance.HasSignedInUser)
        {
            return;
        }

        // The submitted copy is updated before sending, so the next Update disables the button and
        // a second click finds nothing new. The table text reads like "12 Rounds".
        gameManager.ClassicSubmittedHighScore = gameManager.ClassicHighScore;
        var score = gameManager.ClassicHighScore;
        Scores.Add(score, $"{score} Rounds", classicID);

        SaveSystem.SaveGame();
    }

    public void AddFun()
    {
        if (gameManager.FunHighScore == gameManager.FunSubmittedHighScore)
        {
            return;
        }

        if (!GameJoltAPI.Instance.HasSignedInUser)
        {
            return;
        }

        gameManager.FunSubmittedHighScore = gameManager.FunHighScore;
        var score = gameManager.FunHighScore;
        Scores.Add(score, $"{score} Rounds", funID);

        SaveSystem.SaveGame();
    }

    public void AddRush()
    {
        if (gameManager.RushHighScore == gameManager.RushSubmittedHighScore)
        {
            return;
        }

        if (!GameJoltAPI.Instance.HasSignedInUser)
        {
            return;
        }

        gameManager.RushSubmittedHighScore = gameManager.RushHighScore;
        var score = gameManager.RushHighScore;
        Scores.Add(score, $"{score} Rounds", rushID);

        SaveSystem.SaveGame();
    }

    public void AddNightmare()
    {
        if (gameManager.NightmareHighScore == gameManager.NightmareSubmittedHighScore)
        {
            return;
        }

        if (!GameJoltAPI.Instance.HasSignedInUser)
        {
            return;
        }

        gameManager.NightmareSubmittedHighScore = gameManager.NightmareHighScore;
        var score = gameManager.NightmareHighScore;
        Scores.Add(score, $"{score} Rounds", nightmareID);

        SaveSystem.SaveGame();
    }

    private IEnumerator WaitForEndOfLoading()
    {
        // Waits frame by frame while the loading indicator is active in the hierarchy; if it never
        // turns off, the coroutine keeps waiting.
        while (activeLoading.activeInHierarchy)
        {
            yield return null;
        }
        // Sets the content's vertical anchored position to 0 and keeps x, so each newly loaded
        // table starts from the same scroll position.
        content.anchoredPosition = new Vector3(content.anchoredPosition.x, 0, 0);
    }
}
