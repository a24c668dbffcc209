/*
 * Shows a hint marker that travels around a path of board cells again and again. Show copies a
 * flat array of coordinate pairs, places the sprite on the first cell and tweens it linearly to
 * each next cell through iTween. Each completion handler advances the index and jumps back to the
 * start after the last pair. Hide stops the cycle at the next completion.
 */
using UnityEngine;

public class GameHint : MonoBehaviour {
	
	static GameHint _instance;
	private UISprite _sprite;
	private Quaternion _origRotation;
	private bool display =false;
	private int displayIndex = 1;
	private int[] points;
	private float tweenTime = 0.88f;
	// Use this for initialization
	void Start () {
		_instance = this;
		_sprite = GetComponent(typeof(UISprite)) as UISprite;
		_origRotation = this.transform.localRotation;
		_sprite.alpha = 0;
		_sprite.depth=180;
		display = false;
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public static GameHint GetInstance()
	{
		return _instance;
	}
	
	public void Show(int[] pointsArray)
	{
		display = true;
		displayIndex = 1;
		_sprite.alpha = 1;
		points = new int[pointsArray.Length];
		for(int i =0;i < points.Length;i++)
		{
			points[i] = pointsArray[i];
		}
		if(pointsArray.GetLength(0) <= 0)
		{
			return;
		}
		this.transform.localPosition = GameEngine.GetInstance().GetCubePosition(points[0],points[1]);
		TweenToNext();
	}
	
	public void Hide()
	{
		display = false;
		_sprite.alpha = 0;
	}
	
	private void TweenToNext()
	{
		if(!display)
		{
			return;
		}
		iTween.MoveTo(this.gameObject,iTween.Hash("position",GameEngine.GetInstance().GetCubePosition(points[displayIndex*2],points[displayIndex*2+1])
						,"time",tweenTime,"easetype",iTween.EaseType.linear,"islocal",true,"onComplete","tweenCompleteHandle","onCompleteTarget",this.gameObject));
	}
	
	private void tweenCompleteHandle()
	{
		if(!display)
		{
			return;
		}
		displayIndex++;
		// With six entries, or three cells, displayIndex becomes 3 after the last tween; since
		// 3*2+2 = 8 > 6, the marker restarts from the first cell.
		if(displayIndex*2+2 > points.Length)
		{
			displayIndex = 1;
			this.transform.localPosition = GameEngine.GetInstance().GetCubePosition(points[0],points[1]);
		}
		TweenToNext();
	}
}
