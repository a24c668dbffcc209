/*
 * Checks how stages are laid out and shown. Each test seeds Random with 1, picks a stage through
 * Player, runs frames, and inspects the children of panels found by name under the GameEngine
 * object. Positions follow an 80-unit grid, with the column times 80 in x and the row times 80 in
 * y, as the FrameColor check shows: cell (7, 2) sits at (160, 560).
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class BoardDisplayTests
{
	static List<Transform> Children(string panel)
	{
		// Find matches only a direct child of the GameEngine object by exact name, so each panel
		// name must be one of its children.
		return Player.Children(GameEngine.GetInstance().transform.Find(panel));
	}

	static string Sprite(Transform t)
	{
		return t.GetComponent<UISprite>().spriteName;
	}

	static float ClipY()
	{
		return GameEngine.GetInstance().transform.Find("GamePanel").GetComponent<UIPanel>().clipRange.y;
	}

	[Fact]
	public void StageTwoIsLaid()
	{
		UnityEngine.Random.InitState(1);
		Player.PickStage(2);
		Player.Frames(Player.SETTLE_FRAMES);
		List<Transform> tile = Children("BackgroundTilePanel");
		// 11 x 9 cells less the two walls; the board's outline and the walls' two inner sides.
		Assert.Equal(97, tile.FindAll(t => Sprite(t) == "tileBg1" || Sprite(t) == "tileBg2").Count);
		Assert.Equal(40, tile.FindAll(t => t.name == "GameBoarder").Count);
		Assert.Empty(tile.FindAll(t => Sprite(t).EndsWith("-Shadow")));
		Assert.Equal(1, StageManager.GetInstance().GetBackgroundMud(5, 3));
		Assert.Equal(4, Children("BackgroundPanel").FindAll(t => t.name == "FrameColor").Count);
		Assert.Equal(new Vector3(160, 560, 0), GameEngine.GetInstance().GetBackgroundFrameColorSprite(7, 2).transform.localPosition);
		Assert.Null(GameEngine.GetInstance().GetBackgroundFrameColorSprite(7, 3));
	}

	[Fact]
	public void DiamondTipsLieUnderTheBottomRowAndFlash()
	{
		UnityEngine.Random.InitState(1);
		Player.PickStage(3);
		Player.Frames(50);
		List<Transform> power = Children("PowerPanel");
		List<Transform> tips = power.FindAll(t => t.name == "DiamondTips");
		List<Transform> flashes = power.FindAll(t => t.name == "diamondTipsFlash");
		Assert.Equal(9, tips.Count);
		Assert.Equal(9, flashes.Count);
		for (int i = 0; i < 9; i++)
		{
			// There is one tip per 80-unit column: column 0 is at (25, -30) and column 8 at (665,
			// -30), and each flash is offset from its tip by +15 in both x and y.
			Assert.Equal(new Vector3(i * 80 + 25, -30, 1), tips[i].localPosition);
			Assert.Equal(new Vector3(i * 80 + 40, -15, 1), flashes[i].localPosition);
		}
	}

	// Stage 2's top left board corner (10, 0) and the wall corner at (0, 0).
	[Theory]
	[InlineData(-9, 880, 0, "TileBorder_2_1")]
	[InlineData(0, 791, 90, "TileBorder_1_2")]
	[InlineData(89, 80, 180, "TileBorder_3_2")]
	[InlineData(80, -9, 90, "TileBorder_2_3")]
	[InlineData(640, 89, 270, "TileBorder_3_2")]
	public void BorderStripsAtCorners(float x, float y, float angle, string sprite)
	{
		UnityEngine.Random.InitState(1);
		Player.PickStage(2);
		// Positions are matched with exact float equality, so each InlineData pair must equal a
		// strip's stored position.
		Transform strip = Children("BackgroundTilePanel").Find(t => t.name == "GameBoarder" && t.localPosition.x == x && t.localPosition.y == y);
		Assert.Equal(sprite, Sprite(strip));
		Assert.Equal(angle, strip.localRotation.zAngle);
	}

	[Fact]
	public void ElevenRowsSlideFromTheTopThenNineRowsStandAtOnce()
	{
		UnityEngine.Random.InitState(1);
		Player.PickStage(2);
		GameEngine engine = GameEngine.GetInstance();
		float clip = ClipY();
		Assert.True(engine.IsViewWindowMoving());
		// The clip starts above its resting 360 by at most 160, which is two 80-unit rows, and
		// play time waits until the clip stops.
		Assert.InRange(clip, 361, 520);
		Assert.False(engine.GameTimePlaying());
		while (engine.IsViewWindowMoving())
		{
			Player.Frames(1);
			// Each frame while the window moves must lower the clip, so a frame that holds it
			// still fails.
			Assert.True(ClipY() < clip);
			clip = ClipY();
		}
		Assert.Equal(360, clip);
		Assert.Equal(0, engine.transform.Find("BackgroundTilePanel").localPosition.y);
		Assert.True(engine.GameTimePlaying());

		// Teardown keeps only the NOT* children; the next stage, of 9 rows, stands at once.
		engine.GameDestroy();
		// One frame lets PlayerLoop.Step carry out the Destroy calls, which wait for the end of
		// the frame.
		Player.Frames(1);
		Assert.All(Children("BackgroundPanel"), t => Assert.StartsWith("NOT", t.name));
		Assert.Equal(4, Children("BackgroundPanel").Count);
		Assert.Equal("backgroundNot", Assert.Single(Children("BackgroundTilePanel")).name);
		Assert.Empty(Children("PowerPanel"));
		Assert.Equal("GameHint", Assert.Single(Children("GamePanel")).name);
		StageManager.GetInstance().ReInitStageData(3);
		// No frames run after ShowView, so the clip and the nine PowerPanel children must already
		// be in place when it returns.
		UIManager.GetInstance().ShowView(ViewCreator.ViewData.ViewType.VIEW_GAME);
		Assert.False(engine.IsViewWindowMoving());
		Assert.Equal(360, ClipY());
		Assert.Equal(9, Children("PowerPanel").Count);
	}
}
