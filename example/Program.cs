// The start: one job a run, printing what the game shows.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		UnityEngine.Random.InitState(1);
		string job = args.Length > 0 ? args[0] : "";
		switch (job)
		{
			case "play":
				return Play(int.Parse(args[1]), args[2..]);
			case "autotest":
				return AutoTest(int.Parse(args[1]), int.Parse(args[2]));
			default:
				Console.WriteLine("usage: play STAGE [x,y,d ...] [giveup] | autotest START END");
				return 2;
		}
	}

	static int Play(int stage, string[] steps)
	{
		Player.PickStage(stage);
		Console.WriteLine("stage " + stage + ": " + Player.ShowingWindow());
		if (MessageWindow.GetInstance().trainingBanner.activeSelf)
		{
			Player.Click(MessageWindow.GetInstance().trainingBanner.transform.Find("Blank").gameObject);
		}
		Player.Frames(Player.SETTLE_FRAMES);
		PrintState();
		foreach (string step in steps)
		{
			Console.WriteLine("> " + step);
			if (step == "giveup")
			{
				Player.Click(MessageWindow.GetInstance().gameObject, "OnOutMovesCloseClick");
			}
			else
			{
				string[] p = step.Split(',');
				if (!Player.Drag(int.Parse(p[0]), int.Parse(p[1]), int.Parse(p[2])))
				{
					Console.WriteLine("no cube there");
				}
			}
			Player.Frames(Player.SETTLE_FRAMES);
			PrintState();
		}
		return 0;
	}

	// The splash starts the game's own test loop; nothing in the game stops it, so the host does.
	static int AutoTest(int start, int end)
	{
		Scene.Build(true, start, end);
		while (UserManager.GetInstance().Stage <= end)
		{
			PlayerLoop.Step();
		}
		Console.Write(File.ReadAllText(Application.dataPath + "//AutoTestResult.txt"));
		return 0;
	}

	// The board (GetCubeType per cell, top row first), then moves, gathers, score and window.
	static void PrintState()
	{
		StageManager stage = StageManager.GetInstance();
		for (int x = stage.GetRowNum() - 1; x >= 0; x--)
		{
			string line = x.ToString().PadLeft(2) + " |";
			for (int y = 0; y < stage.GetColumNum(); y++)
			{
				line += " " + GameEngine.GetInstance().GetCubeType(x, y).PadLeft(11);
			}
			Console.WriteLine(line);
		}
		string gathers = "";
		for (int i = 1; i <= 4 && stage.GetGatherTarget(i) > 0; i++)
		{
			gathers += " " + stage.GetGatherType(i) + ":" + stage.GetGatherNum(i) + "/" + stage.GetGatherTarget(i);
		}
		Console.WriteLine("moves " + stage.StageMoves + ", gathers" + gathers + ", score " + stage.StageScore + ", window: " + Player.ShowingWindow());
	}
}
