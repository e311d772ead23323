/// <summary>
/// The map a game is played on, chosen on the main menu.
/// </summary>
public enum Map
{
    PartyRoom,
    Fright,
    Bedroom,
    Hallway,
    Scooping
}
