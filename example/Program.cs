// The start: does the Unity player's part and no more. It builds the scene, runs frames,
// delivers touches and clicks as NGUI would, and prints what the game shows.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	// Frames a player waits for the board to settle after a drag: 6 s of game time.
	const int SETTLE_FRAMES = 300;

	public static int Main(string[] args)
	{
		UnityEngine.Random.InitState(1);
		string job = args.Length > 0 ? args[0] : "";
		switch (job)
		{
			case "play":
				return Play(int.Parse(args[1]), args[2..]);
			default:
				Console.WriteLine("usage: play STAGE [x,y,d ...] [giveup]");
				return 2;
		}
	}

	static void Frames(int n)
	{
		for (int i = 0; i < n; i++)
		{
			PlayerLoop.Step();
		}
	}

	// The level pick, as StartNextTestLoop does it.
	static void PickStage(int stage)
	{
		Scene.Build();
		Frames(1);
		UserManager.GetInstance().Stage = stage;
		StageManager.GetInstance().ReInitStageData(stage);
		UIManager.GetInstance().ShowView(ViewCreator.ViewData.ViewType.VIEW_GAME);
		Frames(1);
	}

	static int Play(int stage, string[] steps)
	{
		PickStage(stage);
		Console.WriteLine("stage " + stage + ": " + ShowingWindow());
		if (MessageWindow.GetInstance().trainingBanner.activeSelf)
		{
			MessageWindow.GetInstance().trainingBanner.transform.Find("Blank").gameObject.SendMessage("OnClick");
		}
		Frames(SETTLE_FRAMES);
		PrintState();
		foreach (string step in steps)
		{
			if (step == "giveup")
			{
				Console.WriteLine("> giveup");
				MessageWindow.GetInstance().gameObject.SendMessage("OnOutMovesCloseClick");
			}
			else
			{
				string[] p = step.Split(',');
				Console.WriteLine("> drag " + step);
				Drag(int.Parse(p[0]), int.Parse(p[1]), int.Parse(p[2]));
			}
			Frames(SETTLE_FRAMES);
			PrintState();
		}
		return 0;
	}

	// A press on the cube, then a drag of 40 units in the direction: 1 up (x+1), 2 down, 3 left, 4 right.
	static void Drag(int x, int y, int direction)
	{
		GameCube cube = GameEngine.GetInstance().GetCubeScriptWithTarget(x, y);
		if (cube == null)
		{
			Console.WriteLine("no cube there");
			return;
		}
		Vector2 delta = direction == 1 ? new Vector2(0, 40) : direction == 2 ? new Vector2(0, -40) : direction == 3 ? new Vector2(-40, 0) : new Vector2(40, 0);
		cube.gameObject.SendMessage("OnPress", true);
		cube.gameObject.SendMessage("OnDrag", delta);
		cube.gameObject.SendMessage("OnPress", false);
	}

	static void PrintState()
	{
		StageManager stage = StageManager.GetInstance();
		for (int x = stage.GetRowNum() - 1; x >= 0; x--)
		{
			string line = x.ToString().PadLeft(2) + " |";
			for (int y = 0; y < stage.GetColumNum(); y++)
			{
				line += " " + GameEngine.GetInstance().GetCubeType(x, y).PadLeft(10);
			}
			Console.WriteLine(line);
		}
		string gathers = "";
		for (int i = 1; i <= 4 && stage.GetGatherTarget(i) > 0; i++)
		{
			gathers += " " + stage.GetGatherType(i) + ":" + stage.GetGatherNum(i) + "/" + stage.GetGatherTarget(i);
		}
		Console.WriteLine("moves " + stage.StageMoves + ", gathers" + gathers + ", score " + stage.StageScore + ", window: " + ShowingWindow());
	}

	static string ShowingWindow()
	{
		MessageWindow m = MessageWindow.GetInstance();
		if (m.trainingBanner.activeSelf) return "training banner";
		if (m.outMovesWindow.activeSelf) return "out of moves";
		if (m.stageFailedWindow.activeSelf) return "stage failed";
		if (m.victoryWindow.activeSelf) return "victory";
		return "none";
	}
}
