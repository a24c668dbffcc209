/*
 * Plays stages through Player drags and checks the outcome: moves left, gathered counts, score,
 * which window shows, and which clip each MusicManager channel holds. Start seeds Random, picks
 * the stage, clicks the training banner away and runs SETTLE_FRAMES frames, and DragAndSettle
 * waits the same number of frames after each drag. Board and CountCubes read the grid row by row
 * through GameEngine, so a test can compare the whole board before and after a refused move.
 * Parallel runs are turned off because PlayerLoop, Time.time and the singletons are static and
 * shared by every test.
 */
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class PlayTests
{
	static GameEngine Engine
	{
		get { return GameEngine.GetInstance(); }
	}

	static StageManager Stage
	{
		get { return StageManager.GetInstance(); }
	}

	// Picks the stage as the program does, clicks the training banner away and lets it settle.
	internal static void Start(int stage)
	{
		// Every Start uses one seed, so each stage deals the same pieces and the fixed drags below
		// hit the same lines.
		UnityEngine.Random.InitState(1);
		Player.PickStage(stage);
		Player.ClickTrainingBlank();
		Player.Frames(Player.SETTLE_FRAMES);
	}

	static void DragAndSettle(int x, int y, int direction)
	{
		Player.Drag(x, y, direction);
		Player.Frames(Player.SETTLE_FRAMES);
	}

	static string Board()
	{
		// Holds cube types row by row, separated by spaces, so two equal strings mean no cell
		// changed type.
		string board = "";
		for (int x = 0; x < Stage.GetRowNum(); x++)
		{
			for (int y = 0; y < Stage.GetColumNum(); y++)
			{
				board += Engine.GetCubeType(x, y) + " ";
			}
		}
		return board;
	}

	[Fact]
	public void SwapClearsRefillsAndPlaysToVictoryOrOutOfMoves()
	{
		Start(1);
		GameCube above = Engine.GetCubeScriptWithTarget(2, 2);
		DragAndSettle(1, 2, 2);
		// Stage 1 starts at 20 moves, as the no-line test shows, less the one this swap spent.
		Assert.Equal(19, Stage.StageMoves);
		Assert.True(Stage.GetGatherNum(1) >= 4);
		Assert.True(Stage.StageScore > 0);
		// The piece first at 2, 2 now reports GetCOX below 2, so pieces above the cleared line
		// moved to a lower row.
		Assert.True(above.GetCOX() < 2);
		Assert.Equal(81, CountCubes());

		Start(3);
		DragAndSettle(1, 4, 2);
		Assert.Equal(2, Stage.GetGatherNum(1));
		Assert.Equal("victory", Player.ShowingWindow());

		Start(3);
		DragAndSettle(5, 2, 1);
		DragAndSettle(5, 7, 1);
		Assert.Equal("out of moves", Player.ShowingWindow());
		// Closing the out-of-moves window through this handler name leads on to the stage failed
		// window.
		Player.Click(MessageWindow.GetInstance().gameObject, "OnOutMovesCloseClick");
		Assert.Equal("stage failed", Player.ShowingWindow());
	}

	[Fact]
	public void WinningWithTheLastMoveIsAVictory()
	{
		Start(91);
		DragAndSettle(1, 4, 2);
		// The swap that spends the last move and completes the goal shows victory, not out of
		// moves.
		Assert.Equal(0, Stage.StageMoves);
		Assert.Equal("victory", Player.ShowingWindow());
	}

	static int CountCubes()
	{
		int num = 0;
		for (int x = 0; x < Stage.GetRowNum(); x++)
		{
			for (int y = 0; y < Stage.GetColumNum(); y++)
			{
				num += Engine.HasCubeObject(x, y) ? 1 : 0;
			}
		}
		return num;
	}

	[Fact]
	public void NoLineSendsThePiecesBackWithTheWrongSound()
	{
		Start(1);
		string before = Board();
		DragAndSettle(8, 0, 4);
		Assert.Equal(before, Board());
		// A swap that makes no line is undone and costs no move, and channel 1 then holds the
		// wrong_move clip.
		Assert.Equal(20, Stage.StageMoves);
		Assert.Equal("wrong_move", MusicManager.GetInstance().channels[1].clip.name);
	}

	[Fact]
	public void RefusedDragsChangeNothing()
	{
		Start(2);
		string before = Board();
		// Across the right border of 6,3; out of the window (row 9); onto a wall.
		DragAndSettle(6, 4, 3);
		DragAndSettle(8, 0, 1);
		DragAndSettle(1, 0, 2);
		Assert.Equal(before, Board());
		Assert.Equal(25, Stage.StageMoves);

		Start(3);
		before = Board();
		// A diamond can't move; a drag while the pieces of another still travel is ignored.
		DragAndSettle(1, 3, 2);
		// No frames run between these drags, so the second arrives while the first's pieces still
		// travel and is ignored.
		Player.Drag(5, 2, 1);
		Player.Drag(1, 4, 2);
		Player.Frames(Player.SETTLE_FRAMES);
		Assert.Equal(1, Stage.StageMoves);
		Assert.Equal(0, Stage.GetGatherNum(1));
		// A null clip on channel 1 shows that none of these drags played the wrong_move sound.
		Assert.Null(MusicManager.GetInstance().channels[1].clip);
	}

	[Fact]
	public void FallsFillEveryPlayableCellButWallsAndBlanks()
	{
		Start(2);
		DragAndSettle(4, 4, 2);
		Assert.Equal(1, Stage.GetGatherNum(2));
		for (int x = 0; x < 11; x++)
		{
			for (int y = 0; y < 9; y++)
			{
				// Covers 11 rows by 9 columns: a cell holds a piece exactly when it is not a wall.
				Assert.Equal(!Stage.BackgroundBlockWall(x, y), Engine.HasCubeObject(x, y));
			}
		}
	}

	[Fact]
	public void CrossingRunsInvokeKingPiecesToTheWindowEdges()
	{
		Start(90);
		// Six 6s and six 7s lie outward from the cross's four ends, nothing else of theirs.
		Assert.Equal(6, Stage.GetGatherNum(1));
		Assert.Equal(6, Stage.GetGatherNum(2));
		Assert.Equal("king_piece", MusicManager.GetInstance().channels[4].clip.name);
	}

	[Fact]
	public void StageTokensAndBackgroundCodesAreRead()
	{
		UnityEngine.Random.InitState(1);
		// There is no banner click and no settle frames, so the checks read the board as the stage
		// is picked.
		Player.PickStage(90);
		GameCube power = Engine.GetCubeScriptWithTarget(8, 0);
		GameCube pan = Engine.GetCubeScriptWithTarget(8, 8);
		GameCube musked = Engine.GetCubeScriptWithTarget(7, 8);
		Assert.True(power.IsBombOfCubeType(2) && power.GetPowerType() == 1 && !power.IsNonClickableCube());
		Assert.True(pan.IsPanOfCubeType(3) && !pan.IsPanOfCubeType(2) && pan.IsChainedSingle() && pan.IsNonClickableCube());
		Assert.True(musked.IsMusked() && musked.IsNonDraggingCube() && !musked.IsChained());
		Assert.False(Engine.HasCubeObject(0, 0) || Engine.HasCubeObject(0, 8));
		Assert.True(Stage.BackgroundFrameMud4(8, 0) && Stage.BackgroundFrameMudAll(8, 0));
		Assert.Equal(4, Stage.GetBackgroundMud(8, 0));
		Assert.Equal(2, Stage.GetBackgroundMud(0, 8));
		Assert.True(Stage.BackgroundBlankNoCubeMud2(0, 8) && Stage.BackgroundBlockBlankNoCube(0, 8));
		Assert.True(Stage.BackgroundFrameBorderRight2(8, 8) && Stage.BackgroundFrameBorderBottom3(8, 8) && Stage.BackgroundFramePaoAll(8, 8));
		Assert.True(Stage.BackgroundSun(0, 0) && !Stage.BackgroundBlockBlank(0, 0));
		// Coordinates outside the board read as false instead of throwing.
		Assert.False(Stage.BackgroundBlockWall(-1, 0) || Stage.BackgroundSun(0, 9));

		// An unknown stage gives zero rows, and lookups on it read false.
		Stage.ReInitStageData(404);
		Assert.Equal(0, Stage.GetRowNum());
		Assert.False(Stage.BackgroundBlockBlank(0, 0));
	}
}
