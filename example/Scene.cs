// The scene and prefabs that Unity's scene and prefab assets would hold, built in code, with the
// fields that the Inspector would fill.
using UnityEngine;

public static class Scene
{
	/// <summary>
	/// Lays out the hierarchy that the game scripts look up at run time. Each host command
	/// (PickStage, ShowSettings, AutoTest) calls it once, before any frame runs. The autoTest
	/// arguments only reach the GameEngine fields below; AutoTest passes true with its range, and
	/// the other commands keep the defaults.
	/// </summary>
	public static void Build(bool autoTest = false, int autoTestStartLevel = 1, int autoTestEndLevel = 1)
	{
		PlayerLoop.Reset();
		GameObject root = new GameObject("UI Root");
		root.AddComponent<MyUIRoot>();

		// Prefabs sit under an inactive holder, as assets outside the scene.
		GameObject prefabs = Child(root, "Prefabs");
		// An inactive holder keeps its children inactive in the hierarchy, so in Unity the Awake
		// of components added under it does not run while they sit here.
		prefabs.SetActive(false);
		GameObject cube = Sprite(prefabs, "Cube");
		// PowerTips must be a child of the cube prefab, because GameCube.Awake finds it by that
		// name and reads its UISprite; Awake also needs the UISprite that Sprite puts on the cube
		// itself.
		Sprite(cube, "PowerTips");
		cube.AddComponent<GameCube>();
		GameObject cubeBackground = Sprite(prefabs, "CubeBackground");
		GameObject bullet = Sprite(prefabs, "PowerGenBullet");
		bullet.AddComponent<CubePowerGenBulletScript>();
		GameObject particle = Sprite(prefabs, "VictoryParticle");
		GameObject diamondTips = Sprite(prefabs, "DiamondTipsFlash");

		GameObject managers = Child(root, "Managers");
		managers.AddComponent<UserManager>();
		managers.AddComponent<StageManager>();
		managers.AddComponent<ComboManager>();
		MusicManager music = managers.AddComponent<MusicManager>();
		// There are five channels; PlayButtonClickSound plays on channel 0, which is the channel
		// Program.Settings prints after clicking the Facebook button.
		music.channels = new AudioSource[5];
		for (int i = 0; i < music.channels.Length; i++)
		{
			music.channels[i] = Child(managers, "Channel" + i).AddComponent<AudioSource>();
		}
		// Blank placeholder clips.
		music.clips = new AudioClip[49];
		for (int i = 0; i < music.clips.Length; i++)
		{
			music.clips[i] = new AudioClip();
			music.clips[i].name = "se" + i;
		}
		// PlaySE picks a clip by sound id, so a printed clip name shows which id played. For
		// example, SE_BUTTON_CLICK gives button_click, while every id not renamed here keeps its
		// se-number name.
		music.clips[MusicManager.SE_BUTTON_CLICK].name = "button_click";
		music.clips[MusicManager.SE_WRONG_MOVE].name = "wrong_move";
		music.clips[48].name = "king_piece";

		GameObject splashView = Child(root, "SplashView");
		GameObject gameView = Child(root, "GameView");
		gameView.AddComponent<GameView>();
		// Sprite adds the UISprite first, because BackgroundSplashSprite.Awake fetches it and sets
		// its alpha to 0.
		Sprite(root, "BackgroundSplash").AddComponent<BackgroundSplashSprite>();

		GameObject engineObject = Child(root, "GameEngine");
		GameEngine engine = engineObject.AddComponent<GameEngine>();
		foreach (string panel in new string[] { "GamePanel", "BackgroundPanel", "BackgroundTilePanel", "Background1Panel", "PowerPanel" })
		{
			// All five panels get the same clip range; Program.PrintLaid prints the one on
			// GamePanel.
			Child(engineObject, panel).AddComponent<UIPanel>().clipRange = new Vector4(320, 360, 720, 720);
		}
		Transform backgroundPanel = engineObject.transform.Find("BackgroundPanel");
		// These four sprites exist under BackgroundPanel before the engine runs. PrintLaid counts
		// only children named FrameColor there, so they never add to its frame count.
		foreach (string kept in new string[] { "NOTHint", "NOTHintDrag", "NOTLabel", "NOTLabelBg" })
		{
			Sprite(backgroundPanel.gameObject, kept);
		}
		Sprite(engineObject.transform.Find("BackgroundTilePanel").gameObject, "backgroundNot");
		// Program.Hint watches this sprite's alpha and local position to detect the hint marker
		// and the cell it sits on.
		Sprite(engineObject.transform.Find("GamePanel").gameObject, "GameHint").AddComponent<GameHint>();
		engine.cubePrefab = cube;
		engine.cubeBackgroundPrefab = cubeBackground;
		engine.cubePowerGenBulletPrefab = bullet;
		engine.gameVictoryParticlePrefab = particle;
		engine.diamondTipsPrefab = diamondTips;
		engine.autoTest = autoTest;
		engine.autoTestStartLevel = autoTestStartLevel;
		engine.autoTestEndLevel = autoTestEndLevel;
		engine.tileBgType = 1;
		engine.displayTileBgBorder = true;
		engine.tileBorderColor = new Color(0.9f, 0.8f, 0.6f);

		MessageWindow messages = Child(root, "MessageWindow").AddComponent<MessageWindow>();
		// Each window is an inactive sprite, and Player.ShowingWindow reads activeSelf on each
		// one. The banner's child must be named Blank for ClickTrainingBlank to find it.
		messages.trainingBanner = Window(messages, "TrainingBanner");
		Sprite(messages.trainingBanner, "Blank").AddComponent<JMTrainingWindowBlankClick>();
		messages.outMovesWindow = Window(messages, "OutMovesWindow");
		messages.stageFailedWindow = Window(messages, "StageFailedWindow");
		messages.victoryWindow = Window(messages, "VictoryWindow");
		messages.touchToUseWindow = Window(messages, "TouchToUseWindow");

		GameObject settings = Child(root, "SettingsWindow");
		// The window stays hidden until Player.ShowSettings activates it. That method reaches it
		// as a sibling of MessageWindow, since both are direct children of the root.
		settings.SetActive(false);
		GameObject facebookButton = Sprite(settings, "FacebookButton");
		JMSettingFacebookConnectButton connect = facebookButton.AddComponent<JMSettingFacebookConnectButton>();
		connect._buttonLabel = Child(facebookButton, "Label").AddComponent<UILabel>();
		GameObject nameLabel = Child(settings, "FacebookNameLabel");
		nameLabel.AddComponent<UILabel>();
		nameLabel.AddComponent<JMSettingWindowFacebookNameLabel>();

		// Last, so that its Start shows the splash after the others have started.
		UIManager ui = Child(root, "UIManager").AddComponent<UIManager>();
		// These views are set after AddComponent, which in Unity has already run UIManager's
		// Awake, so only later calls such as its Start see them.
		ui.splashView = splashView;
		ui.gameView = gameView;
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	static GameObject Sprite(GameObject parent, string name)
	{
		GameObject go = Child(parent, name);
		go.AddComponent<UISprite>();
		return go;
	}

	static GameObject Window(MessageWindow messages, string name)
	{
		GameObject window = Sprite(messages.gameObject, name);
		window.SetActive(false);
		return window;
	}
}
