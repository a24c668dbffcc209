/*
 * Plays fixed levels through PlayTests.Start and Player drags, then checks which powers the engine
 * grants and which cubes its clears destroy. Cubes scans the 9 by 9 board through the engine
 * singleton and gathers the cubes that pass a predicate. Tests gather their targets before acting,
 * because clearing makes those references compare equal to null. They then run settle frames and
 * check the targets with AssertAllGone.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class PowerTests
{
	static GameEngine Engine
	{
		get { return GameEngine.GetInstance(); }
	}

	// The cubes standing in the window's cells that pass the test.
	static List<GameCube> Cubes(System.Func<int, int, GameCube, bool> test)
	{
		List<GameCube> cubes = new List<GameCube>();
		for (int x = 0; x < 9; x++)
		{
			for (int y = 0; y < 9; y++)
			{
				GameCube c = Engine.GetCubeScriptWithTarget(x, y);
				if (c != null && test(x, y, c))
				{
					cubes.Add(c);
				}
			}
		}
		return cubes;
	}

	static void AssertAllGone(List<GameCube> cubes)
	{
		// Without this check, an empty list would pass Assert.All with nothing tested.
		Assert.NotEmpty(cubes);
		Assert.All(cubes, c => Assert.True(c == null));
	}

	[Fact]
	public void SwapEarnsAPowerAndTheNextSwapFiresIt()
	{
		PlayTests.Start(2);
		GameCube kept = Engine.GetCubeScriptWithTarget(0, 3);
		Player.Drag(0, 3, 1);
		Player.Frames(Player.SETTLE_FRAMES);
		// The cube dragged from 0,3 is the one promoted to a power, and it ends at x 1.
		Assert.Contains(kept.GetPowerType(), new int[] { GameCube.POWER_TYPE_ROW, GameCube.POWER_TYPE_COLUM });
		Assert.Equal(1, kept.GetCOX());
		// The kept power swaps with the column power above it: both fire.
		List<GameCube> column = Cubes((x, y, c) => y == 3);
		// The first coordinate is the row, as the check below on x == 4 shows. A row power moved
		// to x 2 by the next drag clears x == 2, and a column power clears y == 3.
		List<GameCube> keptLine = Cubes((x, y, c) => kept.GetPowerType() == GameCube.POWER_TYPE_ROW ? x == 2 : y == 3);
		Player.Drag(1, 3, 1);
		Player.Frames(Player.SETTLE_FRAMES);
		AssertAllGone(column);
		AssertAllGone(keptLine);
	}

	[Fact]
	public void TheGroupSizeEarnsThePowerItsStageAllows()
	{
		// Indexed by stage - 1: stage 1 allows only 0, meaning no power.
		int[][] allowed = { new int[] { 0 }, new int[] { 1, 2 }, new int[] { 3 }, new int[] { 5 }, new int[] { 4 } };
		for (int stage = 1; stage <= 5; stage++)
		{
			PlayTests.Start(92);
			if (stage == 1)
			{
				// At rest, the group of eight shows the tip of seven or more; smaller groups none.
				Assert.Equal(1, Engine.GetCubeScriptWithTarget(3, 7).PowerTipsType);
				Assert.Equal(0, Engine.GetCubeScriptWithTarget(0, 0).PowerTipsType);
			}
			UserManager.GetInstance().Stage = stage;
			GameCube kept = Engine.GetCubeScriptWithTarget(1, 2);
			Player.Drag(1, 2, 2);
			Player.Frames(40);
			Assert.Contains(kept.GetPowerType(), allowed[stage - 1]);
			// At stage 1 the kept cube clears with its group and reads null. From stage 2 it
			// survives as a power.
			Assert.Equal(stage > 1, kept != null);
		}
	}

	[Fact]
	public void PowersClearTheirRowColumnSquareALineOrTheirColour()
	{
		PlayTests.Start(1);
		for (int power = GameCube.POWER_TYPE_ROW; power <= GameCube.POWER_TYPE_RANDOM; power++)
		{
			int colour = Engine.GetCubeScriptWithTarget(4, 4).GetCubeType();
			bool[,] colourCells = new bool[9, 9];
			// Used only for its side effect: it records each cell's colour before the power
			// destroys cubes.
			Cubes((x, y, c) => colourCells[x, y] = c.GetCubeType() == colour);
			Engine.InvokeCubePowerAt(4, 4, power, colour);
			bool[,] hit = new bool[9, 9];
			bool row = true;
			bool colum = true;
			for (int x = 0; x < 9; x++)
			{
				for (int y = 0; y < 9; y++)
				{
					hit[x, y] = Engine.ISDestroying(x, y);
					// The row flag stays true only if the hit cells are exactly those with x == 4.
					row &= hit[x, y] == (x == 4);
					colum &= hit[x, y] == (y == 4);
				}
			}
			for (int x = 0; x < 9; x++)
			{
				for (int y = 0; y < 9; y++)
				{
					if (power == GameCube.POWER_TYPE_WRAP)
					{
						Assert.Equal(System.Math.Abs(x - 4) <= 1 && System.Math.Abs(y - 4) <= 1, hit[x, y]);
					}
					if (power == GameCube.POWER_TYPE_SUPER_POWER)
					{
						Assert.Equal(colourCells[x, y], hit[x, y]);
					}
				}
			}
			// A random power must match either a row or a column. Square and colour powers were
			// checked in the loop above, so they pass here.
			Assert.True(power == GameCube.POWER_TYPE_ROW ? row : power == GameCube.POWER_TYPE_COLUM ? colum : power != GameCube.POWER_TYPE_RANDOM || row || colum);
			Player.Frames(Player.SETTLE_FRAMES);
		}
	}

	[Fact]
	public void SuperPowerSwappedWithAColourClearsItAndSetsOffPowers()
	{
		PlayTests.Start(93);
		List<GameCube> twos = Cubes((x, y, c) => c.GetCubeType() == 2);
		// Power cubes are left out because the powers set off may clear them.
		List<GameCube> threes = Cubes((x, y, c) => c.GetCubeType() == 3 && !c.IsPowerCube());
		// The row power at 0,0 is a 2: clearing it clears its row.
		List<GameCube> bottomRow = Cubes((x, y, c) => x == 0);
		Player.Drag(4, 4, 4);
		Player.Frames(Player.SETTLE_FRAMES);
		AssertAllGone(twos);
		AssertAllGone(bottomRow);
		Assert.Contains(threes, c => c != null);
	}
}
