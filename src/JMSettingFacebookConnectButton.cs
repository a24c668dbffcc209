using UnityEngine;

public class JMSettingFacebookConnectButton : MonoBehaviour {

	public UILabel _buttonLabel;
	bool _connected;
	UISprite _sprite;

	// Use this for initialization
	void Start () {
		_sprite = GetComponent<UISprite>();
	}
	
	// Update is called once per frame
	void Update () {
		// Rewritten every frame, so the label follows _connected without a separate refresh call.
		if(_connected) {
			_buttonLabel.text = "Invite";
		}
		else {
			_buttonLabel.text = "Connect";
		}
	}

	void OnClick() {
		MusicManager.GetInstance().PlayButtonClickSound();
	}
}
