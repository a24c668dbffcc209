using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class PlayTests
{
	[Fact]
	public void StageOneIsLaidAndPlayable()
	{
		UnityEngine.Random.InitState(1);
		Player.PickStage(1);
		Assert.Equal("training banner", Player.ShowingWindow());
		Player.Click(MessageWindow.GetInstance().trainingBanner.transform.Find("Blank").gameObject);
		Player.Frames(Player.SETTLE_FRAMES);
		Assert.True(GameEngine.GetInstance().GameTimePlaying());
		for (int x = 0; x < 9; x++)
		{
			for (int y = 0; y < 9; y++)
			{
				Assert.True(GameEngine.GetInstance().HasCubeObject(x, y));
			}
		}
	}
}
