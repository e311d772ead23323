/// <summary>
/// The build index of each scene
/// </summary>
public enum Scenes
{
    Warning,
    Menu,
    Game,
    GameOver,
    Scoreboard
}
