/*
 * Keeps one board cube's type, colour, power and cover flags as SetCube gives them, answers kind
 * queries against GameWorld.CubeType, and turns press and drag messages into engine notifications.
 * Moves are linear iTween tweens to the engine's position for the cube's coordinate; a switch
 * arrival is reported back to the engine, while a fall arrival only clears the moving flag.
 * Removal happens in two phases: DestroyMe marks the cube with a frame delay, then Update counts
 * the delay down and credits gathers, frame mud and score, fires any power, and removes the cube
 * before destroying its GameObject.
 */
using UnityEngine;

public class GameCube : MonoBehaviour {

	public const int POWER_TYPE_ROW = 1;
	public const int POWER_TYPE_COLUM = 2;
	public const int POWER_TYPE_WRAP = 3;
	public const int POWER_TYPE_SUPER_POWER = 4;
	public const int POWER_TYPE_RANDOM = 5;
	// A drag longer than this, in UI units, is a move.
	private const float DRAG_DISTANCE = 20;
	private const float SWITCH_TIME = 0.2f;
	private const float FALL_TIME_PER_ROW = 0.1f;

	private UISprite _sprite;
	private UISprite _tipsSprite;
	// The type is the colour for colour and power cubes; kinds that name a colour keep it apart.
	private int _cubeType;
	/// <summary>
	/// Holds the colour for the kinds whose OfCubeType checks compare it: candy pot, foam, hat, pan
	/// and windmill.
	/// </summary>
	private int _colour;
	private int _powerType;
	private bool _musk, _spreadIce, _chain, _cloudChain, _honeyChain, _fixed;
	private int _cox, _coy;
	private bool _moving;
	private bool _destroying;
	private bool _removed;
	/// <summary>
	/// Counts the frames Update still waits after DestroyMe before the removal runs.
	/// </summary>
	private int _destroyDelayFrames;
	private Vector2 _dragDelta;
	/// <summary>
	/// Once a drag has produced a move, further OnDrag calls in the same press are ignored until
	/// the next press-down clears this flag.
	/// </summary>
	private bool _dragSent;

	// Flags the engine sets.
	public bool Focus;
	public bool PowerToBeFlag;
	public bool MatchRowFlag;
	public bool MatchColumFlag;
	public bool PowerTipsFlag;
	public GameCube PowerTipsTargetCube;
	public int PowerTipsType;
	public int PowerTipsTargetBlockNum;
	public bool Trapped;
	// A plain cube scores 100; clears set it by their combo.
	public int FruitScore = 100;
	/// <summary>
	/// Sets how many units each matching gather is credited when the cube is removed; every cover
	/// kind it carries is credited the same count.
	/// </summary>
	public int OutputNum = 1;
	public GameCube LastEggScript;

	void Awake () {
		_sprite = GetComponent(typeof(UISprite)) as UISprite;
		_tipsSprite = transform.Find("PowerTips").GetComponent(typeof(UISprite)) as UISprite;
		_tipsSprite.alpha = 0;
	}

	/// <summary>
	/// Runs only for a marked cube, counting the delay down to zero and then removing once;
	/// _removed stops a second run if Update is called again before the GameObject goes. For
	/// example, after DestroyMe(2), the first two Updates only decrement and the third removes the
	/// cube.
	/// </summary>
	void Update () {
		if(!_destroying || _removed)
		{
			return;
		}
		if(_destroyDelayFrames > 0)
		{
			_destroyDelayFrames--;
			return;
		}
		_removed = true;
		StageManager stage = StageManager.GetInstance();
		// Credits the cube's own type plus one entry per cover kind it carried; AddGatherNum
		// ignores any type that is not among the stage's gathers.
		stage.AddGatherNum(_cubeType, OutputNum);
		if(_musk)
		{
			stage.AddGatherNum((int)GameWorld.CubeType.CUBE_718_MUSK, OutputNum);
		}
		if(_spreadIce)
		{
			stage.AddGatherNum((int)GameWorld.CubeType.CUBE_719_SPREAD_ICE, OutputNum);
		}
		if(_honeyChain)
		{
			stage.AddGatherNum((int)GameWorld.CubeType.CUBE_721_HONEY, OutputNum);
		}
		// ClearFrameMud acts only when this cell still holds frame mud codes, so a second cube
		// cleared on the same cell adds nothing.
		stage.ClearFrameMud(_cox, _coy);
		stage.AddScore(FruitScore);
		// The power fires while the cube still stands, so its own cell is not cleared twice.
		if(IsPowerCube())
		{
			GameEngine.GetInstance().InvokeCubePowerAt(_cox, _coy, _powerType, _cubeType);
		}
		GameEngine.GetInstance().RemoveCube(this);
		Destroy(this.gameObject);
	}

	// covers: m musk, s spread ice, c chain, k cloud chain, h honey chain, f fixed.
	public void SetCube(int type, int colour, int power, string covers)
	{
		_cubeType = type;
		_colour = colour;
		_musk = covers.Contains("m");
		_spreadIce = covers.Contains("s");
		_chain = covers.Contains("c");
		_cloudChain = covers.Contains("k");
		_honeyChain = covers.Contains("h");
		_fixed = covers.Contains("f");
		// SetPowerType runs last because it builds the sprite name from _cubeType, which must
		// already be set.
		SetPowerType(power);
	}

	public void SetPowerType(int power)
	{
		_powerType = power;
		// For example, type 3 with no power gives Cube3, and with power 2 it gives Cube3_P2.
		_sprite.spriteName = "Cube" + _cubeType + (power > 0 ? "_P" + power : "");
	}

	public int GetCubeType()
	{
		return _cubeType;
	}

	public int GetPowerType()
	{
		return _powerType;
	}

	public void SetGameCoordinate(int xCo, int yCo)
	{
		_cox = xCo;
		_coy = yCo;
	}

	public int GetCOX()
	{
		return _cox;
	}

	public int GetCOY()
	{
		return _coy;
	}

	#region Moves
	// Travels to its coordinate; the engine counts the arrival.
	public void StartMoveSwitch()
	{
		StartMove(SWITCH_TIME, "switchCompleteHandle");
	}

	public void StartMoveFall()
	{
		// Fall time scales with the rows to cover. A cube 240 units above its cell with a
		// tileHeight of 80 falls 3 rows in 0.3 s, and a cube already at its cell gets a time of 0.
		float rows = Mathf.Abs(transform.localPosition.y - GameEngine.GetInstance().GetCubePosition(_cox, _coy).y) / GameEngine.GetInstance().tileHeight;
		StartMove(FALL_TIME_PER_ROW * rows, "fallCompleteHandle");
	}

	private void StartMove(float time, string completeHandle)
	{
		_moving = true;
		// The target position is read when the tween starts, so SetGameCoordinate must come first;
		// on arrival, iTween calls the named handler on this GameObject.
		iTween.MoveTo(this.gameObject,iTween.Hash("position",GameEngine.GetInstance().GetCubePosition(_cox, _coy)
						,"time",time,"easetype",iTween.EaseType.linear,"islocal",true,"onComplete",completeHandle,"onCompleteTarget",this.gameObject));
	}

	private void switchCompleteHandle()
	{
		_moving = false;
		GameEngine.GetInstance().NotifyCubeSwitchArrived();
	}

	private void fallCompleteHandle()
	{
		// A fall only clears the flag, so anything waiting for falls to finish has to poll
		// IsMoving.
		_moving = false;
	}

	public bool IsMoving()
	{
		return _moving;
	}
	#endregion

	#region Destroy
	// flag: hit by a blast, which passes over diamonds; they leave only at the bottom row.
	public void DestroyMe(int delayFrames, bool flag)
	{
		// A cube that is already marked keeps its first delay. A blast (flag true) leaves diamonds
		// untouched, while a plain clear marks them too.
		if(_destroying || (flag && IsDiamondCube()))
		{
			return;
		}
		_destroying = true;
		_destroyDelayFrames = delayFrames;
	}

	public void DestroyMeNormal(int delayFrames)
	{
		DestroyMe(delayFrames, false);
	}

	public bool IsDestroying()
	{
		return _destroying;
	}
	#endregion

	#region Tips
	public void ShowPowerTips(int type)
	{
		// PowerTipsType also serves as the shown state: it is nonzero only while the tip sprite is
		// visible, and Program.PrintState lists it.
		PowerTipsType = type;
		_tipsSprite.spriteName = "PowerTips" + type;
		_tipsSprite.alpha = 1;
	}

	public void HidePowerTips()
	{
		PowerTipsType = 0;
		_tipsSprite.alpha = 0;
	}

	public void ShowHint()
	{
		// Tints the cube yellowish; nothing in this class resets the colour.
		_sprite.color = new Color(1f, 1f, 0.6f);
	}
	#endregion

	#region Input
	void OnPress(bool pressed)
	{
		// Only the press-down matters, because it starts a new drag by clearing the accumulated
		// delta and the sent flag; a release changes nothing here.
		if(pressed)
		{
			_dragDelta = new Vector2(0, 0);
			_dragSent = false;
			GameEngine.GetInstance().NotifyCubePress(_cox, _coy, this, transform.localPosition);
		}
	}

	void OnDrag(Vector2 delta)
	{
		if(_dragSent)
		{
			return;
		}
		// Deltas accumulate across OnDrag calls until their length exceeds DRAG_DISTANCE; the
		// single 40-unit delta from Player.Drag passes at once.
		_dragDelta = new Vector2(_dragDelta.x + delta.x, _dragDelta.y + delta.y);
		if(_dragDelta.magnitude <= DRAG_DISTANCE)
		{
			return;
		}
		_dragSent = true;
		// Rows run up the screen, columns across: 1 = x+1, 2 = x-1, 3 = y-1, 4 = y+1.
		int direction;
		// Ties go vertical; for example, a delta of (30, -30) gives direction 2.
		if(Mathf.Abs(_dragDelta.y) >= Mathf.Abs(_dragDelta.x))
		{
			direction = _dragDelta.y > 0 ? 1 : 2;
		}
		else
		{
			direction = _dragDelta.x < 0 ? 3 : 4;
		}
		GameEngine.GetInstance().NotifyCubeDragged(_cox, _coy, direction, this.gameObject);
	}
	#endregion

	#region Kinds
	private bool IsKind(GameWorld.CubeType type)
	{
		return _cubeType == (int)type;
	}

	public bool IsPowerCube()
	{
		return _powerType > 0;
	}

	public bool IsPowerSuperBomb()
	{
		return _powerType == POWER_TYPE_SUPER_POWER;
	}

	public bool IsBombOfCubeType(int type)
	{
		return IsPowerCube() && _cubeType == type;
	}

	// Only colour and power cubes, free of fixing and musk, are played.
	public bool IsNonClickableCube()
	{
		// Kinds outside 1 to 7 are excluded, so pieces from 700 up never take a press. Chains are
		// not tested, so a type-3 cube with covers "c" stays clickable.
		return _cubeType < 1 || _cubeType > (int)GameWorld.CubeType.CUBE_7 || _fixed || IsMusked();
	}

	public bool IsNonDraggingCube()
	{
		return IsNonClickableCube();
	}

	public bool IsFixedCube()
	{
		return _fixed;
	}

	public bool IsMusked()
	{
		// Spread ice counts as musk here, so it also blocks clicking and dragging.
		return _musk || _spreadIce;
	}

	public bool IsMuskSpreadIce()
	{
		return _spreadIce;
	}

	public bool IsChained()
	{
		return _chain || _cloudChain || _honeyChain;
	}

	public bool IsChainedSingle()
	{
		return _chain;
	}

	public bool IsCloudChained()
	{
		return _cloudChain;
	}

	public bool IsChainHoney()
	{
		return _honeyChain;
	}

	public bool IsPumpkinCube()
	{
		return IsKind(GameWorld.CubeType.CUBE_7);
	}

	public bool IsDiamondCube()
	{
		return IsKind(GameWorld.CubeType.CUBE_700_DIAMOND);
	}

	public bool IsEnemyCube()
	{
		return IsKind(GameWorld.CubeType.CUBE_701_ENEMY);
	}

	public bool IsPiggyCube()
	{
		return IsKind(GameWorld.CubeType.CUBE_702_PIGGY);
	}

	public bool IsEggCube()
	{
		return IsKind(GameWorld.CubeType.CUBE_703_EGG);
	}

	public bool IsBugCube()
	{
		return IsKind(GameWorld.CubeType.CUBE_704_BUG);
	}

	public bool IsMushroomCube()
	{
		return IsKind(GameWorld.CubeType.CUBE_705_MUSHROOM);
	}

	public bool IsCandyBoxCube()
	{
		return IsKind(GameWorld.CubeType.CUBE_706_CANDY_BOX);
	}

	public bool IsCandyPotCube()
	{
		return IsKind(GameWorld.CubeType.CUBE_707_CANDY_POT);
	}

	public bool IsCandyPotOfCubeType(int type)
	{
		return IsCandyPotCube() && _colour == type;
	}

	public bool IsHoneyPotCube()
	{
		return IsKind(GameWorld.CubeType.CUBE_708_HONEY_POT);
	}

	public bool IsCloudWallCube()
	{
		return IsKind(GameWorld.CubeType.CUBE_709_CLOUD_WALL);
	}

	public bool IsFlowerCube()
	{
		return IsKind(GameWorld.CubeType.CUBE_710_FLOWER);
	}

	public bool IsFoamCube()
	{
		return IsKind(GameWorld.CubeType.CUBE_711_FOAM);
	}

	public bool IsFoamOfCubeType(int type)
	{
		return IsFoamCube() && _colour == type;
	}

	public bool IsFoamFixCube()
	{
		return IsKind(GameWorld.CubeType.CUBE_712_FOAM_FIX);
	}

	public bool IsHatCube()
	{
		return IsKind(GameWorld.CubeType.CUBE_713_HAT);
	}

	public bool IsHatOfCubeType(int type)
	{
		return IsHatCube() && _colour == type;
	}

	public bool IsPanCubeAll()
	{
		return IsKind(GameWorld.CubeType.CUBE_714_PAN);
	}

	public bool IsPanOfCubeType(int type)
	{
		return IsPanCubeAll() && _colour == type;
	}

	public bool IsWindmillCube()
	{
		return IsKind(GameWorld.CubeType.CUBE_715_WINDMILL);
	}

	public bool IsWindmillOfCubeType(int type)
	{
		return IsWindmillCube() && _colour == type;
	}

	public bool IsEggyPotCube()
	{
		return IsKind(GameWorld.CubeType.CUBE_716_EGGY_POT);
	}

	public bool IsBallSpotCube()
	{
		return IsKind(GameWorld.CubeType.CUBE_717_BALL_SPOT);
	}

	public bool IsBallCube()
	{
		return IsKind(GameWorld.CubeType.CUBE_745);
	}

	public bool IsUFOCube()
	{
		return IsUFOCube1() || IsUFOCube2();
	}

	public bool IsUFOCube1()
	{
		return IsKind(GameWorld.CubeType.CUBE_751_UFO);
	}

	public bool IsUFOCube2()
	{
		return IsKind(GameWorld.CubeType.CUBE_752_UFO_2);
	}

	public bool IsEggyCube()
	{
		return IsKind(GameWorld.CubeType.CUBE_763_EGG_WALL_EGG_SHELL);
	}

	public bool IsBowlingCubeAll()
	{
		return IsKind(GameWorld.CubeType.CUBE_765_BOWLING_BULE);
	}

	public bool IsBearCubeAll()
	{
		return IsKind(GameWorld.CubeType.CUBE_773_BEAR);
	}

	public bool IsWasherCube()
	{
		return IsKind(GameWorld.CubeType.CUBE_789_WASHER);
	}
	#endregion
}
