/*
 * Builds the two scenes that follow a game, each on the camera from WarningScene.Camera: the
 * game-over screen with its stats, last-hit read-out, navigation buttons and score submission, and
 * the scoreboard with per-gamemode add and table buttons. Each manager is created first so that
 * its methods can be wired to the buttons made after it.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Build;

/// <summary>
/// Game over and the scoreboard
/// </summary>
public static class AfterGameScenes
{
    public static void GameOver()
    {
        WarningScene.Camera();
        GameOverManager manager = Go("GameOverManager", null).AddComponent<GameOverManager>();
        Setup(manager, new
        {
            _levelUpTrail = Ui<TextMeshProUGUI>("LevelUpTrail", null, false).gameObject.AddComponent<LevelUpGhostTrail>(),
            newHStext = Ui<Text>("NewHighscore", null, false)
        });
        // Makes one stat read-out for each value of GameStatType, named "Stat." plus the value, so
        // a new enum value gets its own object here.
        foreach (GetGameStat.GameStatType type in Enum.GetValues(typeof(GetGameStat.GameStatType)))
            Setup(Ui<TextMeshProUGUI>("Stat." + type, null).gameObject.AddComponent<GetGameStat>(), new { _type = type });
        Ui<TextMeshProUGUI>("LastEnemyHit", null).gameObject.AddComponent<GetLastEnemyHit>();

        Button("Menu", null, manager.GotoMenu);
        Button("Scoreboard", null, manager.GotoScoreboard);
        Button("PlayAgain", null, manager.GotoGame);
        Button submit = Ui<Button>("SubmitScore", null);
        // The AddScore component lives on the submit button itself, and its Add runs on each
        // click.
        submit.onClick.AddListener(submit.gameObject.AddComponent<AddScore>().Add);
    }

    public static void Scoreboard()
    {
        WarningScene.Camera();
        ScoreboardManager board = Go("ScoreboardManager", null).AddComponent<ScoreboardManager>();
        Setup(board, new
        {
            classicAdd = Button("Add.Classic", null, board.AddClassic),
            funAdd = Button("Add.Fun", null, board.AddFun),
            rushAdd = Button("Add.Rush", null, board.AddRush),
            nightmareAdd = Button("Add.Nightmare", null, board.AddNightmare)
        });
        Button("Table.Classic", null, board.SwitchClassic);
        Button("Table.Fun", null, board.SwitchFun);
        Button("Table.Rush", null, board.SwitchRush);
        Button("Table.Nightmare", null, board.SwitchNightmare);
        Button("Refresh", null, board.Refresh);
        Button("Back", null, board.GotoMenu);
    }
}
