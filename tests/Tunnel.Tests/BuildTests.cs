/*
 * Plays the fastest run to its end and checks the game-over labels, a positive best time stored
 * under kBT35 and shown with two decimals, and that no script threw.
 */
using UnityEngine;
using Xunit;

public class BuildTests
{
	[Fact]
	public void FastestRunPlayedToTheEndShowsTheResultAndSavesTheBestTime()
	{
		Game game = new Game();
		game.PlayFastestRun();

		Assert.Equal("Run Completed", game.Label("GameOverLabel"));
		Assert.StartsWith("Time Completed:\n", game.Label("FinalScoreLabel"));
		float best = PlayerPrefs.GetFloat("kBT35", -1f);
		Assert.True(best > 0f);
		Assert.Contains(best.ToString("N2"), game.Label("FinalScoreLabel"));
		Assert.Empty(Engine.Exceptions);
	}
}
