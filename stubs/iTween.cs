// Stand-in for iTween's MoveTo: moves an object frame by frame in a straight line (the only ease
// the game asks for is linear), then sends onComplete to the target.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		linear
	}

	Vector3 _from, _to;
	float _time, _elapsed;
	string _onComplete;
	GameObject _onCompleteTarget;

	// Keys in any case.
	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable(StringComparer.OrdinalIgnoreCase);
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			table[args[i]] = args[i + 1];
		}
		return table;
	}

	// A new move replaces one still running on the same object. Positions are local.
	public static void MoveTo(GameObject target, Hashtable args)
	{
		foreach (Component c in target.components)
		{
			if (c is iTween old)
			{
				old.enabled = false;
				Destroy(old);
			}
		}
		iTween tween = target.AddComponent<iTween>();
		tween._from = target.transform.localPosition;
		tween._to = (Vector3)args["position"];
		tween._time = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
		tween._onComplete = args["oncomplete"] as string;
		tween._onCompleteTarget = (args["oncompletetarget"] as GameObject) ?? target;
	}

	void Update()
	{
		_elapsed += Time.deltaTime;
		transform.localPosition = Vector3.Lerp(_from, _to, _time <= 0 ? 1f : _elapsed / _time);
		if (_elapsed >= _time)
		{
			Destroy(this);
			if (_onComplete != null)
			{
				_onCompleteTarget.SendMessage(_onComplete);
			}
		}
	}
}
