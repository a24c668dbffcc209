/*
 * Singleton whose Stage property holds the stage being played. Stage is 1 until something sets it,
 * and GetInstance gives the last instance to wake.
 */
using UnityEngine;

public class UserManager : MonoBehaviour {

	static UserManager _instance;
	// The stage being played.
	private int stage = 1;

	void Awake () {
		_instance = this;
	}

	public static UserManager GetInstance()
	{
		return _instance;
	}

	public int Stage
	{
		get { return stage; }
		set { stage = value; }
	}
}
