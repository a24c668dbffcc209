/*
 * Converts screen pixels to UI units by dividing manualHeight by the screen height; for example,
 * 1200 over a 600-pixel screen gives 2.
 */
using UnityEngine;

public class MyUIRoot : MonoBehaviour {

	static MyUIRoot _instance;
	public int manualHeight = 1200;

	void Awake () {
		_instance = this;
	}

	public static MyUIRoot GetInstance()
	{
		return _instance;
	}

	// UI units per screen pixel.
	public float UICameraSize()
	{
		return (float)manualHeight / Screen.height;
	}
}
