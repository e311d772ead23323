/// <summary>
/// The mode a game is played in, chosen on the main menu.
/// </summary>
public enum Gamemode
{
    Classic,
    Fun,
    Rush,
    Nightmare,
    Custom
}
