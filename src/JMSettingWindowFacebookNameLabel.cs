using UnityEngine;

public class JMSettingWindowFacebookNameLabel : MonoBehaviour {

	UILabel _label;

	// Use this for initialization
	void Start () {
		// Fetched in Start, so a UILabel must sit on this same GameObject.
		_label = GetComponent<UILabel>();
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
