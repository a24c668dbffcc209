/*
 * Exposes the last awakened instance statically and plays the wrong-move sound on request.
 */
using UnityEngine;

public class ComboManager : MonoBehaviour {

	static ComboManager _instance;

	void Awake () {
		// GetInstance returns null before any Awake has run.
		_instance = this;
	}

	public static ComboManager GetInstance()
	{
		return _instance;
	}

	// A swap that made no line.
	public void Wrong()
	{
		MusicManager.GetInstance().PlaySE(MusicManager.SE_WRONG_MOVE, 100, 1);
	}
}
