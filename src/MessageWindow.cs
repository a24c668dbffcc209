/*
 * Shows and hides the message windows, which Scene fills in, by toggling their GameObjects. The
 * Show methods for the out-of-moves, stage-failed and victory windows also notify the engine after
 * activating. Closing the out-of-moves window leads straight to the stage-failed window, and
 * Program sends that close message for a giveup step.
 */
using UnityEngine;

public class MessageWindow : MonoBehaviour {

	static MessageWindow _instance;
	public GameObject trainingBanner;
	public GameObject outMovesWindow;
	public GameObject stageFailedWindow;
	public GameObject victoryWindow;
	public GameObject touchToUseWindow;

	void Awake () {
		_instance = this;
	}

	public static MessageWindow GetInstance()
	{
		return _instance;
	}

	public void ShowTrainingBanner()
	{
		trainingBanner.SetActive(true);
	}

	public void CloseTrainingBanner()
	{
		trainingBanner.SetActive(false);
	}

	public bool IsShowTrainingBanner()
	{
		return trainingBanner.activeSelf;
	}

	public void ShowOutMovesWindow()
	{
		outMovesWindow.SetActive(true);
		GameEngine.GetInstance().NotifyOutmoveWindowShowed();
	}

	public void CloseOutMovesWindow()
	{
		outMovesWindow.SetActive(false);
	}

	// The out-of-moves window's close button.
	void OnOutMovesCloseClick()
	{
		CloseOutMovesWindow();
		ShowStageFailedWindow();
	}

	public void ShowStageFailedWindow()
	{
		stageFailedWindow.SetActive(true);
		GameEngine.GetInstance().NotifyStageFailedWindowShowed();
	}

	public void StageFailedClose()
	{
		stageFailedWindow.SetActive(false);
	}

	public void ShowVictoryWindow()
	{
		victoryWindow.SetActive(true);
		GameEngine.GetInstance().NotifyVictoryWindowShowed();
	}

	public void CloseTouchToUseWindow()
	{
		touchToUseWindow.SetActive(false);
	}
}
