/*
 * Switches the screen between the splash and game views and tells GameEngine which one is up.
 * Opening the game view also starts a game before GameEngine is told the view has shown.
 */
using UnityEngine;

public class UIManager : MonoBehaviour {

	static UIManager _instance;
	public GameObject splashView;
	public GameObject gameView;

	void Awake () {
		_instance = this;
	}

	void Start () {
		ShowView(ViewCreator.ViewData.ViewType.VIEW_SPLASH);
	}

	public static UIManager GetInstance()
	{
		return _instance;
	}

	public void ShowView(ViewCreator.ViewData.ViewType type)
	{
		// Any type other than VIEW_GAME shows the splash view.
		bool game = type == ViewCreator.ViewData.ViewType.VIEW_GAME;
		splashView.SetActive(!game);
		gameView.SetActive(game);
		if(game)
		{
			GameEngine.GetInstance().GameStart();
			GameEngine.GetInstance().NotifyGameViewShowed();
		}
		else
		{
			GameEngine.GetInstance().NotifySplashViewShowed();
		}
	}
}
