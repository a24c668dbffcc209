// The Unity player's part: runs frames and delivers touches and clicks as NGUI would.
using System.Collections.Generic;
using UnityEngine;

public static class Player
{
	// Frames a player waits for the board to settle after a drag: 6 s of game time.
	public const int SETTLE_FRAMES = 300;

	public static void Frames(int n)
	{
		for (int i = 0; i < n; i++)
		{
			PlayerLoop.Step();
		}
	}

	// Builds the scene and picks the level, as StartNextTestLoop does.
	public static void PickStage(int stage)
	{
		Scene.Build();
		Frames(1);
		UserManager.GetInstance().Stage = stage;
		StageManager.GetInstance().ReInitStageData(stage);
		UIManager.GetInstance().ShowView(ViewCreator.ViewData.ViewType.VIEW_GAME);
		Frames(1);
	}

	public static List<Transform> Children(Transform parent)
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < parent.childCount; i++)
		{
			list.Add(parent.GetChild(i));
		}
		return list;
	}

	public static void Click(GameObject target, string message = "OnClick")
	{
		target.SendMessage(message);
	}

	// Clicks the training banner's blank when the banner shows.
	public static void ClickTrainingBlank()
	{
		if (MessageWindow.GetInstance().trainingBanner.activeSelf)
		{
			Click(MessageWindow.GetInstance().trainingBanner.transform.Find("Blank").gameObject);
		}
	}

	// Builds the scene and shows the settings window; returns its Facebook button.
	public static GameObject ShowSettings()
	{
		Scene.Build();
		Frames(1);
		GameObject window = MessageWindow.GetInstance().transform.parent.Find("SettingsWindow").gameObject;
		window.SetActive(true);
		Frames(1);
		return window.transform.Find("FacebookButton").gameObject;
	}

	// A press on the cube at (x, y), then a drag of 40 units: 1 up (x+1), 2 down, 3 left, 4 right.
	public static bool Drag(int x, int y, int direction)
	{
		GameCube cube = GameEngine.GetInstance().GetCubeScriptWithTarget(x, y);
		if (cube == null)
		{
			return false;
		}
		Vector2 delta = direction == 1 ? new Vector2(0, 40) : direction == 2 ? new Vector2(0, -40) : direction == 3 ? new Vector2(-40, 0) : new Vector2(40, 0);
		cube.gameObject.SendMessage("OnPress", true);
		cube.gameObject.SendMessage("OnDrag", delta);
		cube.gameObject.SendMessage("OnPress", false);
		return true;
	}

	// A touch on the cube at (x, y) and its release.
	public static void Press(int x, int y)
	{
		GameObject cube = GameEngine.GetInstance().GetCubeScriptWithTarget(x, y).gameObject;
		cube.SendMessage("OnPress", true);
		cube.SendMessage("OnPress", false);
	}

	public static string ShowingWindow()
	{
		MessageWindow m = MessageWindow.GetInstance();
		if (m.trainingBanner.activeSelf) return "training banner";
		if (m.outMovesWindow.activeSelf) return "out of moves";
		if (m.stageFailedWindow.activeSelf) return "stage failed";
		if (m.victoryWindow.activeSelf) return "victory";
		return "none";
	}
}
