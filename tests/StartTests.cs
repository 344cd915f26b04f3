using Xunit;

public class StartTests
{
	[Fact]
	public void FreshGameShowsThePrologueAndASaveShowsItsHeader()
	{
		string fresh = Game.Play(Game.Folder(), "wait 4", "screen");
		Assert.Contains("TalkEventCanvas(Clone): \"ワシは受験の先生じゃ\" \"よろしくおねがいします\"", fresh);
		Assert.DoesNotContain("回目", fresh);
		Assert.DoesNotContain("Exception", fresh);

		string data = Game.Saved(("PlayerLevel", 1), ("PlayerDeviation", "45.25"), ("PlayerDeadCount", 2), ("PlayerCoin", 130));
		string saved = Game.Play(data, "wait 4", "screen");
		Assert.Contains("FloorCanvas: \"45.\" \"250\" \"2回目\" \"130コイン\"", saved);
		Assert.DoesNotContain("TalkEventCanvas", saved);
		string again = Game.Play(data, "wait 4", "screen");
		Assert.Contains("FloorCanvas: \"45.\" \"250\" \"2回目\" \"130コイン\"", again);
		Assert.DoesNotContain("Exception", saved + again);
	}
}
