/*
 * Registers itself in Awake as the instance that GetInstance returns.
 */
using UnityEngine;

public class GameView : MonoBehaviour {

	static GameView _instance;

	void Awake () {
		_instance = this;
	}

	public static GameView GetInstance()
	{
		return _instance;
	}
}
