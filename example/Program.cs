// The console host: runs the command its arguments name, printing what the game shows.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		UnityEngine.Random.InitState(1);
		string command = args.Length > 0 ? args[0] : "";
		switch (command)
		{
			case "play":
				return Play(int.Parse(args[1]), args[2..]);
			case "hint":
				return Hint(int.Parse(args[1]));
			case "settings":
				return Settings();
			case "autotest":
				return AutoTest(int.Parse(args[1]), int.Parse(args[2]));
			default:
				Console.WriteLine("usage: play STAGE [x,y,d ...] [giveup] | hint STAGE | settings | autotest START END");
				return 2;
		}
	}

	static int Play(int stage, string[] steps)
	{
		Player.PickStage(stage);
		Console.WriteLine("stage " + stage + ": " + Player.ShowingWindow());
		Player.ClickTrainingBlank();
		Player.Frames(Player.SETTLE_FRAMES);
		PrintLaid();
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

	// What the board display laid, counted from the panels' children, and the window's clip.
	static void PrintLaid()
	{
		Transform engine = GameEngine.GetInstance().transform;
		int tiles = 0, borders = 0, shadows = 0, mud = 0;
		foreach (Transform t in Player.Children(engine.Find("BackgroundTilePanel")))
		{
			string sprite = t.GetComponent<UISprite>().spriteName;
			if (t.name == "GameBoarder") borders++;
			else if (sprite.EndsWith("Shadow")) shadows++;
			else if (sprite.StartsWith("tileBg")) tiles++;
		}
		StageManager stage = StageManager.GetInstance();
		for (int x = 0; x < stage.GetRowNum(); x++)
		{
			for (int y = 0; y < stage.GetColumNum(); y++)
			{
				mud += stage.GetBackgroundMud(x, y) > 0 ? 1 : 0;
			}
		}
		int frames = Player.Children(engine.Find("BackgroundPanel")).FindAll(t => t.name == "FrameColor").Count;
		int tips = Player.Children(engine.Find("PowerPanel")).FindAll(t => t.name == "DiamondTips").Count;
		Vector4 clip = engine.Find("GamePanel").GetComponent<UIPanel>().clipRange;
		Console.WriteLine("laid: " + tiles + " tiles, " + borders + " border strips, " + shadows + " shadows, " + mud + " mud, " + frames + " frame colours, " + tips + " diamond tips; clip " + clip.x + "," + clip.y + " " + clip.z + "x" + clip.w);
	}

	// Waits untouched until the hint shows, prints each cube its marker reaches for 3 s, then presses a cube.
	static int Hint(int stage)
	{
		Player.PickStage(stage);
		Player.ClickTrainingBlank();
		GameHint hint = GameHint.GetInstance();
		UISprite sprite = hint.GetComponent<UISprite>();
		int frames = 0;
		while (sprite.alpha == 0 && frames < 1000)
		{
			Player.Frames(1);
			frames++;
		}
		if (sprite.alpha == 0)
		{
			Console.WriteLine("no hint");
			return 1;
		}
		Console.WriteLine("hint shows after " + frames * Time.deltaTime + " s untouched");
		string last = "";
		int pressX = -1, pressY = 0;
		for (int i = 0; i < 150; i++)
		{
			Vector3 p = hint.transform.localPosition;
			int x = (int)(p.y / 80), y = (int)(p.x / 80);
			string at = "marker at " + p + ", cube " + x + "," + y;
			if (GameEngine.GetInstance().GetCubePosition(x, y) == p && at != last)
			{
				Console.WriteLine(at);
				last = at;
				if (pressX < 0)
				{
					pressX = x;
					pressY = y;
				}
			}
			Player.Frames(1);
		}
		Player.Press(pressX, pressY);
		Console.WriteLine("> press " + pressX + "," + pressY + ": hint alpha " + sprite.alpha);
		return 0;
	}

	// Shows the settings window, prints its Facebook button's label, clicks it and prints the clip played.
	static int Settings()
	{
		GameObject button = Player.ShowSettings();
		Console.WriteLine("facebook button: " + button.GetComponent<JMSettingFacebookConnectButton>()._buttonLabel.text);
		Player.Click(button);
		Console.WriteLine("> click: clip " + MusicManager.GetInstance().channels[0].clip.name);
		return 0;
	}

	// The splash starts the game's own test loop; nothing in the game stops it, so the host does.
	static int AutoTest(int start, int end)
	{
		Scene.Build(true, start, end);
		while (UserManager.GetInstance().Stage <= end)
		{
			// The tester clicks the training banner away, as in play.
			Player.ClickTrainingBlank();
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
		// The power cubes and the power tips that show.
		string powers = "";
		string tips = "";
		for (int x = 0; x < stage.GetRowNum(); x++)
		{
			for (int y = 0; y < stage.GetColumNum(); y++)
			{
				GameCube cube = GameEngine.GetInstance().GetCubeScriptWithTarget(x, y);
				if (cube != null && cube.IsPowerCube())
				{
					powers += " " + x + "," + y + ":" + cube.GetPowerType();
				}
				if (cube != null && cube.PowerTipsType > 0)
				{
					tips += " " + x + "," + y + ":" + cube.PowerTipsType;
				}
			}
		}
		Console.WriteLine("powers" + powers + "; tips" + tips);
		string gathers = "";
		for (int i = 1; i <= 4 && stage.GetGatherTarget(i) > 0; i++)
		{
			gathers += " " + stage.GetGatherType(i) + ":" + stage.GetGatherNum(i) + "/" + stage.GetGatherTarget(i);
		}
		Console.WriteLine("moves " + stage.StageMoves + ", gathers" + gathers + ", score " + stage.StageScore + ", window: " + Player.ShowingWindow());
	}
}
