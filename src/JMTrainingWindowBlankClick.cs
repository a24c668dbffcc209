/*
 * On click, closes the training banner, then runs the startup view window move check.
 */
using UnityEngine;

public class JMTrainingWindowBlankClick : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}

	void OnClick() {
		MessageWindow.GetInstance().CloseTrainingBanner();
		GameEngine.GetInstance().CheckStartupViewWindowMove();
	}
}
