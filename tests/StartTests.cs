using Xunit;

public class StartTests
{
    [Fact]
    public void ClassicGameOnPartyRoomPlaysRoundOne()
    {
        using Play play = new Play();
        play.StartGame();
        Assert.Contains("scene Game | Classic on PartyRoom | money $300 | HP 100", play.Run("show"));

        play.Run("wait 8", "mouse -2 0", "press Tower.Cupcake", "mouse -2 0", "click", "wait 0.2");
        Assert.Contains("money $200", play.Run("show"));
        Assert.Contains("sound: Shoot", play.Run("wait 10"));
    }
}
