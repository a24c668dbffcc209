/*
 * Tests the move hint, the training banner that holds play on stage 1, and the settings button.
 * The first two tests seed Random with 1 and drive the game only through Player and PlayerLoop
 * frames, so the hinted move and the banner's line repeat from run to run.
 */
using UnityEngine;
using Xunit;

public class HintTests
{
	[Fact]
	public void HintShowsAMoveAfterFiveSecondsAndHidesOnPress()
	{
		UnityEngine.Random.InitState(1);
		Player.PickStage(2);
		UISprite hint = GameHint.GetInstance().GetComponent<UISprite>();
		int frames = 0;
		while (hint.alpha == 0 && frames < 1000)
		{
			Player.Frames(1);
			frames++;
		}
		Assert.InRange(frames, 250, 300);
		Vector3 first = hint.transform.localPosition;
		Vector3 second = NextCell(hint.transform);
		// The marker goes from the first cell to the second and back, so the next cell it reaches
		// is the first again.
		Assert.Equal(first, NextCell(hint.transform));
		// The two cells are neighbours, and a drag from the first to the second is a move.
		int x = (int)(first.y / 80), y = (int)(first.x / 80);
		// Direction codes are 1 when the second cell has the larger row, 2 for the smaller row, 3
		// for the smaller column, and 4 otherwise.
		int d = second.y > first.y ? 1 : second.y < first.y ? 2 : second.x < first.x ? 3 : 4;
		Assert.Equal(80, Mathf.Abs(second.x - first.x) + Mathf.Abs(second.y - first.y));
		int moves = StageManager.GetInstance().StageMoves;
		Player.Drag(x, y, d);
		Assert.Equal(0, hint.alpha);
		Player.Frames(Player.SETTLE_FRAMES);
		Assert.Equal(moves - 1, StageManager.GetInstance().StageMoves);
	}

	// Runs frames until the marker reaches another cube's cell (a leg takes 0.88 s).
	static Vector3 NextCell(Transform marker)
	{
		Vector3 from = marker.localPosition;
		// Gives up after 60 frames and returns the start position, which then fails the neighbour
		// check.
		for (int i = 0; i < 60; i++)
		{
			Player.Frames(1);
			Vector3 p = marker.localPosition;
			if (p != from && p == GameEngine.GetInstance().GetCubePosition((int)(p.y / 80), (int)(p.x / 80)))
			{
				return p;
			}
		}
		return from;
	}

	[Fact]
	public void TrainingBannerBlocksPlayUntilItsBlankIsClicked()
	{
		UnityEngine.Random.InitState(1);
		Player.PickStage(1);
		int moves = StageManager.GetInstance().StageMoves;
		Player.Frames(Player.SETTLE_FRAMES);
		// 1,2,2 is the line that stage 1 pins.
		Player.Drag(1, 2, 2);
		Player.Frames(Player.SETTLE_FRAMES);
		Assert.False(GameEngine.GetInstance().GameTimePlaying());
		Assert.Equal(moves, StageManager.GetInstance().StageMoves);
		Player.ClickTrainingBlank();
		Assert.Equal("none", Player.ShowingWindow());
		// Play time resumes only after a frame has run following the click.
		Player.Frames(1);
		Assert.True(GameEngine.GetInstance().GameTimePlaying());
		Player.Drag(1, 2, 2);
		Player.Frames(Player.SETTLE_FRAMES);
		Assert.Equal(moves - 1, StageManager.GetInstance().StageMoves);
	}

	[Fact]
	public void SettingsButtonReadsConnectAndClicks()
	{
		GameObject button = Player.ShowSettings();
		Assert.Equal("Connect", button.GetComponent<JMSettingFacebookConnectButton>()._buttonLabel.text);
		Player.Click(button);
		Assert.Equal("button_click", MusicManager.GetInstance().channels[0].clip.name);
	}
}
