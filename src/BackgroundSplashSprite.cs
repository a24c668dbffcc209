/*
 * Holds a splash sprite whose alpha is its only state: Awake hides it, StartVictorySplash sets an
 * alpha, and IsSplashing reports whether the alpha is above zero.
 */
using UnityEngine;

public class BackgroundSplashSprite : MonoBehaviour {

	static BackgroundSplashSprite _instance;
	private UISprite _sprite;

	void Awake () {
		_instance = this;
		_sprite = GetComponent(typeof(UISprite)) as UISprite;
		_sprite.alpha = 0;
	}

	public static BackgroundSplashSprite GetInstance()
	{
		return _instance;
	}

	public void StartVictorySplash(float alpha)
	{
		_sprite.alpha = alpha;
	}

	public void HideSplash()
	{
		_sprite.alpha = 0;
	}

	public bool IsSplashing()
	{
		return _sprite.alpha > 0;
	}
}
