/// <summary>
/// The phase of a round: starting, being played, or done.
/// </summary>
public enum RoundState
{
    Starting,
    PlayingRound,
    RoundDone
}
