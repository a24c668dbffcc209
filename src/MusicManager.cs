using UnityEngine;

public class MusicManager : MonoBehaviour {

	public const int SE_BUTTON_CLICK = 1;
	public const int SE_WRONG_MOVE = 2;

	static MusicManager _instance;
	// Each AudioSource is a channel; clips are indexed by sound id.
	public AudioSource[] channels;
	public AudioClip[] clips;

	void Awake () {
		_instance = this;
	}

	public static MusicManager GetInstance()
	{
		return _instance;
	}

	// volume is in percent.
	public void PlaySE(int id, int volume, int channel)
	{
		AudioSource source = channels[channel];
		source.clip = clips[id];
		source.volume = volume / 100.0f;
		source.Play();
	}

	public void PlayButtonClickSound()
	{
		PlaySE(SE_BUTTON_CLICK, 100, 0);
	}
}
