/*
 * Handles the move logic of the board: it scrolls the view window, drives the auto-test loop,
 * lists every swap that would make a line of three, and scores simulated matches. Cells are
 * indexed [first, second]; the first index is the board row, and only rows from
 * _currentWindowStartRow to _currentWindowStartRow + StageManager.WINDOW_ROWS - 1 are live.
 * GetAllPossibleMoves simulates each swap by writing into _data and then restores it.
 * DestroyAndGrowAroundCube fills destroy and grow maps through CheckCubePower, DestroySingleCube
 * and GrowAroundCube. DestroyCubeScore and GrowCubeScore then turn those cells into goal-weighted
 * scores.
 */
using UnityEngine;

public partial class GameEngine : MonoBehaviour {

	/// <summary>
	/// Scrolls the game, power and both background panels to yPos and keeps their clip areas fixed
	/// on screen. If every board row fits in the window, only the clip centres are set and no panel
	/// moves. In both cases _orignalPosition ends up holding the game panel's resulting local
	/// position.
	/// </summary>
	private void SetViewWindowByY(float yPos) {
		if (row <= StageManager.WINDOW_ROWS) {
			// The clip centre sits at half the window height. For example, if WINDOW_ROWS were 9
			// and tileHeight 80, the centre would be at y = 360.
			_gamePanel.clipRange = new Vector4(_gamePanel.clipRange.x, StageManager.WINDOW_ROWS * tileHeight / 2.0f, _gamePanel.clipRange.z, _gamePanel.clipRange.w);			
			_backgroundPanel.clipRange = new Vector4(_backgroundPanel.clipRange.x, StageManager.WINDOW_ROWS * tileHeight / 2.0f, _backgroundPanel.clipRange.z, _backgroundPanel.clipRange.w);			
			_backgroundTilePanel.clipRange = new Vector4(_backgroundTilePanel.clipRange.x, StageManager.WINDOW_ROWS * tileHeight / 2.0f, _backgroundTilePanel.clipRange.z, _backgroundTilePanel.clipRange.w);			
			_orignalPosition = _gamePanel.transform.localPosition;
		}
		else {
			// The power panel moves with the game panel, but this method does not change its clip
			// range.
			_gamePanel.transform.localPosition = new Vector3(_gamePanel.transform.localPosition.x, yPos, _gamePanel.transform.localPosition.z);
			_powerPanel.transform.localPosition = new Vector3(_powerPanel.transform.localPosition.x, yPos, _powerPanel.transform.localPosition.z);
			// The panel moved by yPos, so subtracting yPos keeps the clip window in place on
			// screen. With a half height of 360 and yPos = 160, the clip centre becomes 200.
			_gamePanel.clipRange = new Vector4(_gamePanel.clipRange.x, -yPos + StageManager.WINDOW_ROWS * tileHeight / 2.0f, _gamePanel.clipRange.z, _gamePanel.clipRange.w);			
			
			_backgroundPanel.transform.localPosition = new Vector3(_backgroundPanel.transform.localPosition.x, yPos, _backgroundPanel.transform.localPosition.z);
			_backgroundPanel.clipRange = new Vector4(_backgroundPanel.clipRange.x, -yPos + StageManager.WINDOW_ROWS * tileHeight / 2.0f, _backgroundPanel.clipRange.z, _backgroundPanel.clipRange.w);			
			
			_backgroundTilePanel.transform.localPosition = new Vector3(_backgroundTilePanel.transform.localPosition.x, yPos, _backgroundTilePanel.transform.localPosition.z);
			_backgroundTilePanel.clipRange = new Vector4(_backgroundTilePanel.clipRange.x, -yPos + StageManager.WINDOW_ROWS * tileHeight / 2.0f, _backgroundTilePanel.clipRange.z, _backgroundTilePanel.clipRange.w);			
			
			_orignalPosition = _gamePanel.transform.localPosition;

		}
	}
	
	/// <summary>
	/// Callers use this flag to hold off board analysis while the window scrolls.
	/// GetAllPossibleMoves, for one, returns early while it is set.
	/// </summary>
	public bool IsViewWindowMoving() {
		return _viewWindowSlipping;
	}	

	public bool AutoTest
	{
		get { return autoTest; }
		set { autoTest = value; }
	}
	public bool AutoGenerateLevelData
	{
		get { return autoGenerateLevelData; }
		set { autoGenerateLevelData = value; }
	}
	
	/// <summary>
	/// Restarts the current test stage. The stage must be stored on the user before ReInitStageData
	/// reads it back, and the game view is shown only after the stage data has been rebuilt.
	/// </summary>
	private void StartNextTestLoop() {
		OutputLoopLine();
		
		UserManager.GetInstance().Stage = currentTestStage;
		StageManager.GetInstance().ReInitStageData(UserManager.GetInstance().Stage);
		UIManager.GetInstance().ShowView(ViewCreator.ViewData.ViewType.VIEW_GAME);		
	}
	
	/// <summary>
	/// Reports whether a cube of `type` placed at (xCo, yCo) would form a straight run of at least
	/// three, or whether a power-cube pairing allows the swap. It reads _cubeData at that cell
	/// without a null check, so the caller must make sure the cell holds a cube. Any cell outside
	/// the live window or outside the columns returns false.
	/// </summary>
	private bool IsPossibleMove(int xCo, int yCo, int type, GameCube srcScript)
	{
		bool find = false;
		
		int num = 1;
		int nxt_xCo, nxt_yCo;
		GameCube script;
		
		bool bDebug = false;
		
		if (bDebug)
		{
			OutputLog("IsPossibleMove  enter [" + xCo + "," + yCo + "]  type=" + type);
		}

		// Cells outside the visible window never count. So a neighbour below the window, reached
		// from GetAllPossibleMoves' i + 1 test, is rejected here.
		if (xCo < _currentWindowStartRow || xCo >= _currentWindowStartRow + StageManager.WINDOW_ROWS)
		{
			if (bDebug)
			{
				OutputLog("IsPossibleMove  enter x out");
			}
			return find;
		}
		if (yCo < 0 || yCo >= colum)
		{
			if (bDebug)
			{
				OutputLog("IsPossibleMove  enter y out");
			}
			return find;
		}
		script = _cubeData[xCo,yCo].GetComponent(typeof(GameCube)) as GameCube;
		if (script.IsNonClickableCube())
		{
			if (bDebug)
			{
				OutputLog("IsPossibleMove  enter IsNonClickableCube");
			}
			return find;
		}
		
		//select power cubes
		if (script.IsPowerCube() && srcScript.IsPowerCube())
		{
			return true;
		}
		if (script.IsPowerSuperBomb())
		{
			// A super bomb pairs with any cube type up to CUBE_7 or with CUBE_745, whichever of
			// the two cubes is the bomb.
			if (srcScript.GetCubeType() <= (int)GameWorld.CubeType.CUBE_7 || srcScript.GetCubeType() == (int)(GameWorld.CubeType.CUBE_745))
			{
				return true;
			}
		}
		if (srcScript.IsPowerSuperBomb())
		{
			if (script.GetCubeType() <= (int)GameWorld.CubeType.CUBE_7 || script.GetCubeType() == (int)(GameWorld.CubeType.CUBE_745))
			{
				return true;
			}
		}
		
		//row
		num = 1;
		for(nxt_xCo = xCo - 1; nxt_xCo >= _currentWindowStartRow; nxt_xCo--)
		{
			if (IsCubeOfType(nxt_xCo, yCo, type))
			{
				num++;
			}
			else
			{
				// Jumping the index out of range stops the scan at the first cell that does not
				// match, so only a run that touches the cell is counted.
				nxt_xCo = -1; //to lead it ends loop
			}
		}
		for(nxt_xCo = xCo + 1; nxt_xCo < _currentWindowStartRow + StageManager.WINDOW_ROWS; nxt_xCo++)
		{
			if (IsCubeOfType(nxt_xCo, yCo, type))
			{
				num++;
			}
			else
			{
				nxt_xCo = 100; //to lead it ends loop
			}
		}
		if (bDebug)
		{
			OutputLog("IsPossibleMove  row number=" + num);
		}
		// Example: two matches on one side and one on the other give num = 4, which is a valid
		// move.
		if (num >= 3)
		{
			find = true;
		}
		
		
		//colum
		num = 1;
		for(nxt_yCo = yCo - 1; nxt_yCo >= 0; nxt_yCo--)
		{
			if (IsCubeOfType(xCo, nxt_yCo, type))
			{
				num++;
			}
			else
			{
				nxt_yCo = -1; //to lead it ends loop
			}
		}
		for(nxt_yCo = yCo + 1; nxt_yCo < colum; nxt_yCo++)
		{
			if (IsCubeOfType(xCo, nxt_yCo, type))
			{
				num++;
			}
			else
			{
				nxt_yCo = 100; //to lead it ends loop
			}
		}
		if (bDebug)
		{
			OutputLog("IsPossibleMove  colum number=" + num);
		}
		if (num >= 3)
		{
			find = true;
		}

		return find;
	}
	
	/// <summary>
	/// Rebuilds allPossibleMovesList from scratch. The list is cleared first, so any early return
	/// leaves it empty. For each live cell it tries all four neighbours and keeps a MoveOV for
	/// every swap that IsPossibleMove accepts.
	/// </summary>
	private void GetAllPossibleMoves()
	{
		allPossibleMovesList.Clear();
		bool bDebug = false;
		int i, j;
		int originalType;
		GameCube cube1, cube2;
		if (bDebug)
		{
			OutputLog("GetAllPossibleMoves  enter");
		}
		if (Splashing)
		{
			if (bDebug)
			{
				OutputLog("GetAllPossibleMoves  splashing");
			}
			return ;
		}
		if (!gameInitFinished)
		{
			if (bDebug)
			{
				OutputLog("GetAllPossibleMoves  !gameInitFinished");
			}
			return ;
		}
		if (InState(GAME_STATE_INIT))
		{
			if (bDebug)
			{
				OutputLog("GetAllPossibleMoves  in state GAME_STATE_INIT");
			}
			return ;
		}
		// IsViewWindowMoving is tested both here and below. Both tests return early, so the list
		// stays empty while the window scrolls.
		if (IsViewWindowMoving())
		{
			if (bDebug)
			{
				OutputLog("GetAllPossibleMoves  IsViewWindowMoving");
			}
			return;
		}
		if (!GameTimePlaying())
		{
			if (bDebug)
			{
				OutputLog("GetAllPossibleMoves  !GameTimePlaying");
			}
			return ;
		}
		if (destroyingCubesFlag)
		{
			if (bDebug)
			{
				OutputLog("GetAllPossibleMoves  DestroyingCubes");
			}
			return ;
		}
		if (IsViewWindowMoving())
		{
			if (bDebug)
			{
				OutputLog("GetAllPossibleMoves  IsViewWindowMoving");
			}
			return;
		}
		if (HaveMovingCubes())
		{
			if (bDebug)
			{
				OutputLog("GetAllPossibleMoves  have moving cubes");
			}
			return;
		}
		for (i = _currentWindowStartRow; i < _currentWindowStartRow + StageManager.WINDOW_ROWS; i++)
		{
			for (j = 0; j < colum; j++)
			{
				if (bDebug)
				{
					OutputLog("[" + i + "," + j + "] loop once");
				}
				
				// Cells that cannot start a swap are skipped: walls, blank background, mushrooms,
				// foam, fixed foam and hats.
				if (StageManager.GetInstance().BackgroundBlockWall(i,j)
					|| StageManager.GetInstance().BackgroundBlockBlankNoCube(i,j)
					|| IsCubeMushroom(i, j)
					|| IsCubeFoam(i, j)
					|| IsCubeFoamFix(i, j)
					|| IsCubeHat(i, j))
				{
					if (bDebug)
					{
						OutputLog("[" + i + "," + j + "] foam 1");
					}
					continue;
				}
				if (_cubeData[i,j] == null)
				{
					if (bDebug)
					{
						OutputLog("[" + i + "," + j + "] cubeData null");
					}
					continue;
				}
				cube1 = _cubeData[i,j].GetComponent(typeof(GameCube)) as GameCube;
				if (cube1.IsNonClickableCube())
				{
					if (bDebug)
					{
						OutputLog("[" + i + "," + j + "] IsNonClickableCube");
					}
					continue;
				}
				if (cube1.IsChained())
				{
					if (bDebug)
					{
						OutputLog("[" + i + "," + j + "] IsChained");
					}
					continue;
				}
				// The cell's real type is saved here because _data[i,j] is overwritten for each
				// direction tested.
				originalType = _data[i,j];
				
				// The neighbour at i - 1 is tried only while it is still inside the window.
				if (i >= 1 + _currentWindowStartRow)
				{
					// Writing the neighbour's type into this cell makes _data look as it would
					// after the swap. IsPossibleMove then tests the original type landing on the
					// neighbour's cell.
					_data[i,j] = _data[i - 1,j];
					// The && chain short-circuits, so IsPossibleMove runs only on a neighbour that
					// exists, is not chained, walled or a mushroom, and has no frame border in the
					// way.
					if (!IsCubeChained(i - 1,j)						
						&& !StageManager.GetInstance().BackgroundBlockWall(i - 1, j)
						&& !IsCubeMushroom(i - 1, j)
						&& _cubeData[i - 1,j] != null
						&& !CheckFrameBorder(i, j, 4) // not move UP if frame border
						&& IsPossibleMove(i - 1,j,originalType, cube1))
					{
						if (bDebug)
						{
							OutputLog("GetAllPossibleMoves 1  i=" + i + ",j=" + j + " - DOWN");
						}
						cube2 = _cubeData[i - 1,j].GetComponent(typeof(GameCube)) as GameCube;
						// Every direction records the same constant 4 in the MoveOV. A swap can be
						// listed twice, once from each of its cells, because each cell tests its
						// own type landing on the other.
						allPossibleMovesList.Add(new MoveOV(cube1, cube2, 4));
						_data[i,j] = originalType;
					}					
				}
				// This restore is unconditional, so _data is back to normal whether or not the
				// check passed. Skipping it would carry a swapped type into the next direction and
				// the next cell.
				_data[i,j] = originalType;
				// The upper bound here is the whole board, not the window. A neighbour past the
				// window is still rejected inside IsPossibleMove.
				if (i < row - 1)
				{
					_data[i,j] = _data[i + 1,j];
					if (!IsCubeChained(i + 1,j)
						&& !StageManager.GetInstance().BackgroundBlockWall(i + 1, j)
						&& !IsCubeMushroom(i + 1, j)
						&& _cubeData[i + 1,j] != null
						&& !CheckFrameBorder(i, j, 3) // not move DOWN if frame border
						&& IsPossibleMove(i + 1,j,originalType, cube1))
					{
						if (bDebug)
						{
							OutputLog("GetAllPossibleMoves 3  i=" + i + ",j=" + j + " - UP");
						}
						cube2 = _cubeData[i + 1,j].GetComponent(typeof(GameCube)) as GameCube;
						allPossibleMovesList.Add(new MoveOV(cube1, cube2, 4));
						_data[i,j] = originalType;
					}					
				}
				_data[i,j] = originalType;
				if (j >= 1)
				{
					_data[i,j] = _data[i,j - 1];
					if (!IsCubeChained(i,j - 1)						
						&& !StageManager.GetInstance().BackgroundBlockWall(i, j - 1)
						&& !IsCubeMushroom(i, j - 1)
						&& _cubeData[i,j - 1] != null
						&& !CheckFrameBorder(i, j, 1) // not move RIGHT if frame border
						&& IsPossibleMove(i,j - 1,originalType, cube1))
					{
						if (bDebug)
						{
							OutputLog("GetAllPossibleMoves 5  i=" + i + ",j=" + j + " - LEFT");
						}
						cube2 = _cubeData[i,j - 1].GetComponent(typeof(GameCube)) as GameCube;
						allPossibleMovesList.Add(new MoveOV(cube1, cube2, 4));
						_data[i,j] = originalType;
					}					
				}
				_data[i,j] = originalType;
				if (j < colum - 1)
				{
					_data[i,j] = _data[i,j + 1];
					if (!IsCubeChained(i,j + 1)					
						&& !StageManager.GetInstance().BackgroundBlockWall(i, j + 1)
						&& !IsCubeMushroom(i, j + 1)
						&& _cubeData[i,j + 1] != null
						&& !CheckFrameBorder(i, j, 2) // not move LEFT if frame border
						&& IsPossibleMove(i,j + 1,originalType, cube1))
					{				
						if (bDebug)
						{
							OutputLog("GetAllPossibleMoves 7  i=" + i + ",j=" + j + " - RIGHT");
						}
						cube2 = _cubeData[i,j + 1].GetComponent(typeof(GameCube)) as GameCube;
						allPossibleMovesList.Add(new MoveOV(cube1, cube2, 4));
						_data[i,j] = originalType;
					}					
				}
				_data[i,j] = originalType;
			}
		}

	}

	public int AutoTestStartLevel
	{
		get { return autoTestStartLevel; }
		set { autoTestStartLevel = value; }
	}
	public int AutoTestEndLevel
	{
		get { return autoTestEndLevel; }
		set { autoTestEndLevel = value; }
	}
	
	/// <summary>
	/// Scores destroying a special target cube. The first matching branch returns, so branch order
	/// decides the score. Most targets give 60 plus a progress bonus only while their gather goal
	/// is unfinished; when the goal is finished they fall through and usually end at 0. Bugs always
	/// score 200, cloud walls 80, and a mushroom 140 plus the bonus, or 80 once its goal is met.
	/// </summary>
	private int DestroyTargetScore(int xCo, int yCo, GameCube cubeScript)
	{
		int targetNum = 0, totalNum = 0;
		
		if (cubeScript.IsBugCube())
		{
			return 200;
		}
		if (cubeScript.IsCloudWallCube())
		{
			return 80;			
		}
		if (cubeScript.IsMushroomCube())
		{
			if (StageManager.GetInstance().IsGatherMushroomAndNotFinished(out targetNum, out totalNum))
			{
				int tempScore = 0;
				// targetNum is clamped to totalNum so the bonus never goes above 120.
				if (targetNum > totalNum)
				{
					targetNum = totalNum;
				}
				// The bonus is skipped when totalNum is 0, which avoids dividing by zero, and also
				// when it equals 200. Example: targetNum 3 of totalNum 10 gives (int)(3 * 120 /
				// 10) = 36, so 140 + 36 = 176 for a mushroom.
				if (totalNum > 0 && totalNum != 200)
				{
					tempScore = (int)(targetNum * 1.0f * 120 / totalNum);
				}
				return 140 + tempScore;
			}
			else
			{
				return 80;
			}
		}
		if (cubeScript.IsCandyBoxCube())
		{
			if (StageManager.GetInstance().IsGatherCandyAndNotFinished(out targetNum, out totalNum))
			{
				int tempScore = 0;
				if (targetNum > totalNum)
				{
					targetNum = totalNum;
				}
				if (totalNum > 0 && totalNum != 200)
				{
					tempScore = (int)(targetNum * 1.0f * 120 / totalNum);
				}
				return 60 + tempScore;
			}
		}
		if (cubeScript.IsHoneyPotCube())
		{
			if (StageManager.GetInstance().IsGatherHoneyAndNotFinished(out targetNum, out totalNum))
			{
				int tempScore = 0;
				if (targetNum > totalNum)
				{
					targetNum = totalNum;
				}
				if (totalNum > 0 && totalNum != 200)
				{
					tempScore = (int)(targetNum * 1.0f * 120 / totalNum);
				}
				return 60 + tempScore;
			}
		}
		if (cubeScript.IsPumpkinCube())
		{
			if (StageManager.GetInstance().IsGatherCubeTypeAndNotFinished((int)GameWorld.CubeType.CUBE_7, out targetNum, out totalNum))
			{
				int tempScore = 0;
				if (targetNum > totalNum)
				{
					targetNum = totalNum;
				}
				if (totalNum > 0 && totalNum != 200)
				{
					tempScore = (int)(targetNum * 1.0f * 120 / totalNum);
				}
				return 60 + tempScore;
			}
		}
		if (cubeScript.IsBearCubeAll())
		{
			if (StageManager.GetInstance().IsGatherCubeTypeAndNotFinished((int)GameWorld.CubeType.CUBE_773_BEAR, out targetNum, out totalNum))
			{
				int tempScore = 0;
				if (targetNum > totalNum)
				{
					targetNum = totalNum;
				}
				if (totalNum > 0 && totalNum != 200)
				{
					tempScore = (int)(targetNum * 1.0f * 120 / totalNum);
				}
				return 60 + tempScore;
			}
		}
		if (cubeScript.IsEnemyCube())
		{
			if (StageManager.GetInstance().IsGatherEnemyAndNotFinished(out targetNum, out totalNum))
			{
				int tempScore = 0;
				if (targetNum > totalNum)
				{
					targetNum = totalNum;
				}
				if (totalNum > 0 && totalNum != 200)
				{
					tempScore = (int)(targetNum * 1.0f * 120 / totalNum);
				}
				return 60 + tempScore;
			}
		}
		if (cubeScript.IsUFOCube())
		{
			if (StageManager.GetInstance().IsGatherCubeTypeAndNotFinished((int)GameWorld.CubeType.CUBE_751_UFO, out targetNum, out totalNum))
			{
				int tempScore = 0;
				if (targetNum > totalNum)
				{
					targetNum = totalNum;
				}
				if (totalNum > 0 && totalNum != 200)
				{
					tempScore = (int)(targetNum * 1.0f * 120 / totalNum);
				}
				return 60 + tempScore;
			}
		}
		if (cubeScript.IsWasherCube())
		{
			if (StageManager.GetInstance().IsGatherCubeTypeAndNotFinished((int)GameWorld.CubeType.CUBE_789_WASHER, out targetNum, out totalNum))
			{
				int tempScore = 0;
				if (targetNum > totalNum)
				{
					targetNum = totalNum;
				}
				if (totalNum > 0 && totalNum != 200)
				{
					tempScore = (int)(targetNum * 1.0f * 120 / totalNum);
				}
				return 60 + tempScore;
			}
		}
		if (cubeScript.IsEggyCube())
		{
			// Eggy cubes here and eggy pots below both check the goal of
			// CUBE_763_EGG_WALL_EGG_SHELL.
			if (StageManager.GetInstance().IsGatherCubeTypeAndNotFinished((int)GameWorld.CubeType.CUBE_763_EGG_WALL_EGG_SHELL, out targetNum, out totalNum))
			{
				int tempScore = 0;
				if (targetNum > totalNum)
				{
					targetNum = totalNum;
				}
				if (totalNum > 0 && totalNum != 200)
				{
					tempScore = (int)(targetNum * 1.0f * 120 / totalNum);
				}
				return 60 + tempScore;
			}
		}
		if (cubeScript.IsEggyPotCube())
		{
			if (StageManager.GetInstance().IsGatherCubeTypeAndNotFinished((int)GameWorld.CubeType.CUBE_763_EGG_WALL_EGG_SHELL, out targetNum, out totalNum))
			{
				int tempScore = 0;
				if (targetNum > totalNum)
				{
					targetNum = totalNum;
				}
				if (totalNum > 0 && totalNum != 200)
				{
					tempScore = (int)(targetNum * 1.0f * 120 / totalNum);
				}
				return 60 + tempScore;
			}
		}
		if (cubeScript.IsBallSpotCube())
		{
			if (StageManager.GetInstance().IsGatherCubeTypeAndNotFinished((int)GameWorld.CubeType.CUBE_745, out targetNum, out totalNum))
			{
				int tempScore = 0;
				if (targetNum > totalNum)
				{
					targetNum = totalNum;
				}
				if (totalNum > 0 && totalNum != 200)
				{
					tempScore = (int)(targetNum * 1.0f * 120 / totalNum);
				}
				int targetBallNum = GetBallNum(); // decrease socre of multi super power
				// Example: with a bonus of 36 and GetBallNum() returning 2, the score is 60 + 36 -
				// 40 = 56. Enough balls can push it below zero.
				return 60 + tempScore - targetBallNum * 20;
			}
		}
		if (cubeScript.IsBowlingCubeAll())
		{
			if (StageManager.GetInstance().IsGatherCubeTypeAndNotFinished((int)GameWorld.CubeType.CUBE_765_BOWLING_BULE, out targetNum, out totalNum))
			{
				int tempScore = 0;
				if (targetNum > totalNum)
				{
					targetNum = totalNum;
				}
				if (totalNum > 0 && totalNum != 200)
				{
					tempScore = (int)(targetNum * 1.0f * 120 / totalNum);
				}
				return 60 + tempScore;
			}
		}
		if (cubeScript.IsBearCubeAll())
		{
			if (StageManager.GetInstance().IsGatherCubeTypeAndNotFinished((int)GameWorld.CubeType.CUBE_773_BEAR, out targetNum, out totalNum))
			{
				int tempScore = 0;
				if (targetNum > totalNum)
				{
					targetNum = totalNum;
				}
				if (totalNum > 0 && totalNum != 200)
				{
					tempScore = (int)(targetNum * 1.0f * 120 / totalNum);
				}
				return 60 + tempScore;
			}
		}
		
		return 0;
	}
	
	/// <summary>
	/// Scores destroying whatever cube sits at (xCo, yCo). Cells outside the window or without a
	/// cube score 0. Chain and ice states are checked before plain colours, and any cube type above
	/// CUBE_7 is passed on to DestroyTargetScore.
	/// </summary>
	private int DestroyCubeScore(int xCo, int yCo)
	{
		if (xCo < CurrentWindowStartRow|| xCo >= CurrentWindowStartRow + StageManager.WINDOW_ROWS)
		{
            return 0;
        }
		if (yCo < 0 || yCo >= colum)
		{
            return 0;
        }
		if (_cubeData[xCo,yCo] == null)
		{
			return 0;	
		}
		
		GameCube cubeScript = _cubeData[xCo,yCo].GetComponent(typeof(GameCube)) as GameCube;
		
		int targetNum = 0, totalNum = 0;
		if (cubeScript.IsChainedSingle())
		{
			return 120;
		}
		if (cubeScript.IsCloudChained())
		{
			return 120;
		}
		if (cubeScript.IsBugCube())
		{
			return 200;
		}
		// Spread ice is worth 260 plus the bonus while its goal is open, and 200 even when it is
		// not.
		if (cubeScript.IsMuskSpreadIce())
		{
			if (StageManager.GetInstance().IsGatherSpreadIceAndNotFinished(out targetNum, out totalNum))
			{
				int tempScore = 0;
				if (targetNum > totalNum)
				{
					targetNum = totalNum;
				}
				if (totalNum > 0 && totalNum != 200)
				{
					tempScore = (int)(targetNum * 1.0f * 120 / totalNum);
				}
				return 260 + tempScore;
			}
			else
			{
				return 200; // direct destroy score
			}
		}
		if (cubeScript.IsMusked())
		{
			if (StageManager.GetInstance().IsGatherMuskAndNotFinished(out targetNum, out totalNum))
			{
				int tempScore = 0;
				if (targetNum > totalNum)
				{
					targetNum = totalNum;
				}
				if (totalNum > 0 && totalNum != 200)
				{
					tempScore = (int)(targetNum * 1.0f * 120 / totalNum);
				}
				return 60 + tempScore;
			}
			else
			{
				return 0; // direct destroy score
			}
		}
		if (cubeScript.IsChainHoney())
		{
			if (StageManager.GetInstance().IsGatherHoneyAndNotFinished(out targetNum, out totalNum))
			{
				int tempScore = 0;
				if (targetNum > totalNum)
				{
					targetNum = totalNum;
				}
				if (totalNum > 0 && totalNum != 200)
				{
					tempScore = (int)(targetNum * 1.0f * 120 / totalNum);
				}
				return 60 + tempScore;
			}
			else
			{
				return 0; // direct destroy score
			}
		}				

		// A plain colour cube scores 10 per OutputNum if its own colour goal is open. It can add a
		// mud-frame score, or failing that a washer-frame score, on top.
		if (cubeScript.GetCubeType() <= (int)GameWorld.CubeType.CUBE_7)
		{
			int totalScore = 0;
			if (StageManager.GetInstance().IsGatherCubeTypeAndNotFinished(cubeScript.GetCubeType(), out targetNum, out totalNum))
			{
				totalScore += 10 * cubeScript.OutputNum;
			}

			// This call overwrites targetNum and totalNum from the colour check above, so the
			// bonus uses the mud goal's progress. Example: OutputNum 3 with an open colour goal
			// gives 30; a mud frame at 5 of 10 adds 60 + 60, for 150 in all.
			if (StageManager.GetInstance().IsGatherCubeTypeAndNotFinished((int)GameWorld.CubeType.BACKGROUND_POINT_FRAME_MUD, out targetNum, out totalNum) && StageManager.GetInstance().BackgroundFrameMudAll(xCo, yCo))
			{
				int tempScore = 0;
				if (targetNum > totalNum)
				{
					targetNum = totalNum;
				}
				if (totalNum > 0 && totalNum != 200)
				{
					tempScore = (int)(targetNum * 1.0f * 120 / totalNum);
				}
				totalScore += 60 + tempScore;
			}
			else if (StageManager.GetInstance().IsGatherCubeTypeAndNotFinished((int)GameWorld.CubeType.CUBE_789_WASHER, out targetNum, out totalNum) && StageManager.GetInstance().BackgroundFramePaoAll(xCo, yCo))
			{
				totalScore += 60;
			}
			return totalScore;
		}
		else
		{		
			return DestroyTargetScore(xCo, yCo, cubeScript);
		}
	}
	
	/// <summary>
	/// Scores growing or hitting the cube at (xCo, yCo), given cubeType packed as base-10 digits as
	/// GrowAroundCube builds them. Each branch reads the digits from lowest to highest and stops at
	/// the first 0 digit. A cubeType of 0 therefore scores nothing in the grow branches. Example:
	/// 35 is read as 5, then 3.
	/// </summary>
	private int GrowCubeScore(int xCo, int yCo, int cubeType)
	{
		if (xCo < CurrentWindowStartRow|| xCo >= CurrentWindowStartRow + StageManager.WINDOW_ROWS)
		{
            return 0;
        }
		if (yCo < 0 || yCo >= colum)
		{
            return 0;
        }
		if (_cubeData[xCo,yCo] == null)
		{
			return 0;	
		}
		
		GameCube cubeScript = _cubeData[xCo,yCo].GetComponent(typeof(GameCube)) as GameCube;
		
		int targetNum = 0, totalNum = 0;
		// For a UFO the score added per digit depends only on the UFO's own stage, not on the
		// digit. So a packed value with two digits scores twice.
		if (cubeScript.IsUFOCube())
		{
			if (StageManager.GetInstance().IsGatherUFOAndNotFinished(out targetNum, out totalNum))
			{
				int tempNum = cubeType;
				int temp = tempNum % 10;
				int tempScore2 = 0;
				while (temp > 0)
				{
					if (cubeScript.IsUFOCube2())
					{
						int tempScore = 0;
						if (targetNum > totalNum)
						{
							targetNum = totalNum;
						}
						if (totalNum > 0 && totalNum != 200)
						{
							tempScore = (int)(targetNum * 1.0f * 120 / totalNum);
						}
						tempScore2 += 1200 + tempScore;
					}
					else if (cubeScript.IsUFOCube1())
					{
						int tempScore = 0;
						if (targetNum > totalNum)
						{
							targetNum = totalNum;
						}
						if (totalNum > 0 && totalNum != 200)
						{
							tempScore = (int)(targetNum * 1.0f * 120 / totalNum);
						}
						tempScore2 += 240 + tempScore;
					}
					else
					{
						tempScore2 += MOVE_SCORE_NON_NORMAL_TARGET_WINDMILL_NOT_MATCH;
					}
					tempNum /= 10;
					temp = tempNum % 10;
				}
				return tempScore2;
			}
			else
			{
				return 0;
			}
		}
		if (cubeScript.IsWindmillCube())
		{
			if (StageManager.GetInstance().IsGatherWindmillAndNotFinished(out targetNum, out totalNum))
			{
				int tempNum = cubeType;
				int temp = tempNum % 10;
				int tempScore2 = 0;
				while (temp > 0)
				{
					// A windmill earns the match score plus the bonus for a digit of its own type,
					// and the fixed not-match score for any other digit.
					if (cubeScript.IsWindmillOfCubeType(temp)) // check with the type
					{
						int tempScore = 0;
						if (targetNum > totalNum)
						{
							targetNum = totalNum;
						}
						if (totalNum > 0 && totalNum != 200)
						{
							tempScore = (int)(targetNum * 1.0f * 120 / totalNum);
						}
						tempScore2 += MOVE_SCORE_NON_NORMAL_TARGET_WINDMILL_MATCH + tempScore;
					}
					else
					{
						tempScore2 += MOVE_SCORE_NON_NORMAL_TARGET_WINDMILL_NOT_MATCH;
					}
					tempNum /= 10;
					temp = tempNum % 10;
				}
				return tempScore2;
			}
			else
			{
				return 0;
			}
		}
		if (cubeScript.IsPanCubeAll())
		{
			if (StageManager.GetInstance().IsGatherPanAndNotFinished(out targetNum, out totalNum))
			{
				int tempNum = cubeType;
				int temp = tempNum % 10;
				int tempScore2 = 0;
				while (temp > 0)
				{
					// Pans, foam, candy pots and hats score only for digits of their type. Other
					// digits add nothing.
					if (cubeScript.IsPanOfCubeType(temp)) // check with the type
					{
						int tempScore = 0;
						if (targetNum > totalNum)
						{
							targetNum = totalNum;
						}
						if (totalNum > 0 && totalNum != 200)
						{
							tempScore = (int)(targetNum * 1.0f * 120 / totalNum);
						}
						tempScore2 += MOVE_SCORE_NON_NORMAL_TARGET_PAN_MATCH + tempScore;
					}
					tempNum /= 10;
					temp = tempNum % 10;
				}
				return tempScore2;
			}
			else
			{
				return 0;
			}
		}
		if (cubeScript.IsFoamCube())
		{
			if (StageManager.GetInstance().IsGatherFoamAndNotFinished(out targetNum, out totalNum))
			{
				int tempNum = cubeType;
				int temp = tempNum % 10;
				int tempScore2 = 0;
				while (temp > 0)
				{
					// A chained foam cube counts every digit as a match.
					if (cubeScript.IsFoamOfCubeType(temp) || cubeScript.IsChained()) // check with the type
					{
						int tempScore = 0;
						if (targetNum > totalNum)
						{
							targetNum = totalNum;
						}
						if (totalNum > 0 && totalNum != 200)
						{
							tempScore = (int)(targetNum * 1.0f * 120 / totalNum);
						}
						tempScore2 += MOVE_SCORE_NON_NORMAL_TARGET_FOAM_MATCH + tempScore;
					}
					tempNum /= 10;
					temp = tempNum % 10;
				}
				return tempScore2;
			}
			else
			{
				return 0;
			}
		}
		if (cubeScript.IsFlowerCube())
		{
			if (StageManager.GetInstance().IsGatherFlowerAndNotFinished(out targetNum, out totalNum))
			{
				int tempNum = cubeType;
				int temp = tempNum % 10;
				int tempScore2 = 0;
				// A flower scores 60 plus the bonus for every digit, whatever its type.
				while (temp > 0)
				{
					int tempScore = 0;
					if (targetNum > totalNum)
					{
						targetNum = totalNum;
					}
					if (totalNum > 0 && totalNum != 200)
					{
						tempScore = (int)(targetNum * 1.0f * 120 / totalNum);
					}
					tempScore2 += 60 + tempScore;
					tempNum /= 10;
					temp = tempNum % 10;
				}
				return tempScore2;
			}
			else
			{
				return 0;
			}
		}
		if (cubeScript.IsCandyPotCube())
		{
			if (StageManager.GetInstance().IsGatherCandyAndNotFinished(out targetNum, out totalNum))
			{
				int tempNum = cubeType;
				int temp = tempNum % 10;
				int tempScore2 = 0;
				while (temp > 0)
				{
					if (cubeScript.IsCandyPotOfCubeType(temp))
					{
						int tempScore = 0;
						if (targetNum > totalNum)
						{
							targetNum = totalNum;
						}
						if (totalNum > 0 && totalNum != 200)
						{
							tempScore = (int)(targetNum * 1.0f * 120 / totalNum);
						}
						tempScore2 += 60 + tempScore;
					}
					tempNum /= 10;
					temp = tempNum % 10;
				}
				return tempScore2;
			}
			else
			{
				return 0;
			}
		}
		if (cubeScript.IsHatCube())
		{
			if (StageManager.GetInstance().IsGatherHatAndNotFinished(out targetNum, out totalNum))
			{
				int tempNum = cubeType;
				int temp = tempNum % 10;
				int tempScore2 = 0;
				while (temp > 0)
				{
					if (cubeScript.IsHatOfCubeType(temp))
					{
						int tempScore = 0;
						if (targetNum > totalNum)
						{
							targetNum = totalNum;
						}
						if (totalNum > 0 && totalNum != 200)
						{
							tempScore = (int)(targetNum * 1.0f * 120 / totalNum);
						}
						tempScore2 += 60 + tempScore;
					}
					tempNum /= 10;
					temp = tempNum % 10;
				}
				return tempScore2;
			}
			else
			{
				return 0;
			}
		}
		// Targets that are destroyed rather than grown use DestroyTargetScore, whatever digits
		// cubeType holds.
		if (cubeScript.IsEnemyCube()
				|| cubeScript.IsBugCube()
				|| cubeScript.IsUFOCube()
				|| cubeScript.IsWasherCube()
				|| cubeScript.IsEggCube()
				|| cubeScript.IsEggyCube()
				|| cubeScript.IsEggyPotCube()
				|| cubeScript.IsBallSpotCube()
				|| cubeScript.IsBowlingCubeAll()
				|| cubeScript.IsBearCubeAll()
				|| cubeScript.IsPumpkinCube()
				|| cubeScript.IsHoneyPotCube()
				|| cubeScript.IsMushroomCube()
				|| cubeScript.IsCandyBoxCube()
				|| cubeScript.IsCloudWallCube()
				|| cubeScript.IsMusked()
				)
		{
			return DestroyTargetScore(xCo, yCo, cubeScript);
		}
		return 0;
	}

	/// <summary>
	/// Expands a power cube's blast into destroyFlag. A 3x3 bomb marks the cell and its eight
	/// neighbours, a row bomb marks every column of xCo, and a column bomb marks every row of yCo.
	/// DestroySingleCube drops any target outside the window. Marked cells do not fire their own
	/// powers from here.
	/// </summary>
	private void CheckCubePower(int xCo, int yCo, ref bool[,] destroyFlag, ref bool[,] growFlag, ref int[,] growType, int totalRow, int totalColum, ref GameObject[,] tempCubeData)
	{	
		if (xCo < CurrentWindowStartRow|| xCo >= CurrentWindowStartRow + StageManager.WINDOW_ROWS)
		{
            return;
        }
		if (yCo < 0 || yCo >= totalColum)
		{
            return;
        }
		if (tempCubeData[xCo,yCo] == null)
		{
			return;	
		}
		
		GameCube cubeScript = tempCubeData[xCo,yCo].GetComponent(typeof(GameCube)) as GameCube;
		int powerType = cubeScript.GetPowerType();
		
		switch (powerType)
		{
		case (int)CubePowerType.CUBE_POWER_TYPE_BOMB_3X3:
			for (int i = xCo - 1; i <= xCo + 1; i++)
			{
				for (int j = yCo - 1; j <= yCo + 1; j++)
				{
					DestroySingleCube(i, j, ref destroyFlag, totalRow, totalColum);
				}
			}
			break;
		case (int)CubePowerType.CUBE_POWER_TYPE_BOMB_ROW:
			// The row bomb marks every cell sharing xCo; the column bomb below marks every cell
			// sharing yCo.
			for (int j = 0; j < totalColum; j++)
			{
				DestroySingleCube(xCo, j, ref destroyFlag, totalRow, totalColum);
			}
			break;
		case (int)CubePowerType.CUBE_POWER_TYPE_BOMB_COLUM:
			for (int i = 0; i < totalRow; i++)
			{
				DestroySingleCube(i, yCo, ref destroyFlag, totalRow, totalColum);
			}
			break;
		case (int)CubePowerType.CUBE_POWER_TYPE_NONE:
			break;
		}
	}
	
	/// <summary>
	/// Marks one cell for destruction. A cell outside the live window rows or the columns is
	/// silently ignored, which is what clips bomb areas at the edges.
	/// </summary>
	private void DestroySingleCube(int xCo, int yCo, ref bool[,] destroyFlag, int totalRow, int totalColum)
	{
		if (xCo < CurrentWindowStartRow|| xCo >= CurrentWindowStartRow + StageManager.WINDOW_ROWS)
		{
            return;
        }
		if (yCo < 0 || yCo >= totalColum)
		{
            return;
        }
		destroyFlag[xCo,yCo] = true;
	}

	/// <summary>
	/// Adds one matched cell to the simulated result: it fires the cell's power, marks the cell,
	/// and registers it as a source of growth for its four neighbours. Debug output is forced on,
	/// so every call logs and prints destroyFlag through OutputTestArray.
	/// </summary>
	private void DestroyAndGrowAroundCube(int xCo, int yCo, ref bool[,] destroyFlag, ref bool[,] growFlag, ref int[,] growType, int totalRow, int totalColum, ref GameObject[,] tempCubeData)
	{
		bool bDebug = false;
		bDebug = true;
		
		if (bDebug)
		{
			OutputLog("DestroyAndGrowAroundCube  enter [" + xCo + "," + yCo + "]");
		}
		
		if (xCo < CurrentWindowStartRow|| xCo >= CurrentWindowStartRow + StageManager.WINDOW_ROWS)
		{
            return;
        }
		if (yCo < 0 || yCo >= totalColum)
		{
            return;
        }
		// Powers fire only for a cell not already flagged. A cell marked earlier, by a bomb or by
		// a previous call, does not expand its blast again.
		if (!destroyFlag[xCo,yCo])
		{
			CheckCubePower(xCo, yCo, ref destroyFlag, ref growFlag, ref growType, totalRow, totalColum, ref tempCubeData);
		}
		destroyFlag[xCo,yCo] = true;
		if (bDebug)
		{
			OutputLog("DestroyAndGrowAroundCube  set [" + xCo + "," + yCo + "]  to true");
		}
		if (bDebug)
		{
			OutputTestArray(ref destroyFlag, totalRow, totalColum);
		}
		// Growth is recorded on every call, even for a cell already flagged. Calling this twice
		// for the same cell appends its type digit to the neighbours twice.
		GrowAroundCube(xCo, yCo, ref growFlag, ref growType, totalRow, totalColum);
	}
	

	// get which directions are from growable cubes
	private void GrowAroundCube(int xCo, int yCo, ref bool[,] growFlag, ref int[,] growType, int totalRow, int totalColum)
	{
		if (_cubeData[xCo,yCo] == null)
		{
			return;
		}
		int i, j;
		
		GameCube cubeScript = (GameCube)_cubeData[xCo,yCo].GetComponent(typeof(GameCube));			
		
		i = xCo - 1; j = yCo;
		if (i >= 0 && i < totalRow && j >= 0 && j < totalColum)
		{
			growFlag[i,j] = true;
			// Only plain colour types from 1 to CUBE_7 are appended, so neighbours of other cubes
			// get growFlag set with no digit. Example: a neighbour holding 3 and a destroyed type
			// 5 becomes 35, which GrowCubeScore reads as 5, then 3.
			if (cubeScript.GetCubeType() > 0 && cubeScript.GetCubeType() <= (int)GameWorld.CubeType.CUBE_7)
			{
				growType[i,j] = growType[i,j] * 10 + cubeScript.GetCubeType();
			}

		}
		i = xCo; j = yCo + 1;
		if (i >= 0 && i < totalRow && j >= 0 && j < totalColum)
		{
			growFlag[i,j] = true;
			if (cubeScript.GetCubeType() > 0 && cubeScript.GetCubeType() <= (int)GameWorld.CubeType.CUBE_7)
			{
				growType[i,j] = growType[i,j] * 10 + cubeScript.GetCubeType();
			}
						
		}
		i = xCo; j = yCo - 1;
		if (i >= 0 && i < totalRow && j >= 0 && j < totalColum)
		{
			growFlag[i,j] = true;
			if (cubeScript.GetCubeType() > 0 && cubeScript.GetCubeType() <= (int)GameWorld.CubeType.CUBE_7)
			{
				growType[i,j] = growType[i,j] * 10 + cubeScript.GetCubeType();
			}
			
		}
		i = xCo + 1; j = yCo;
		if (i >= 0 && i < totalRow && j >= 0 && j < totalColum)
		{
			growFlag[i,j] = true;
			if (cubeScript.GetCubeType() > 0 && cubeScript.GetCubeType() <= (int)GameWorld.CubeType.CUBE_7)
			{
				growType[i,j] = growType[i,j] * 10 + cubeScript.GetCubeType();
			}
		}
	}
	
	/// <summary>
	/// Tests whether the cell holds cubeType in the temporary grids. Cells outside the window or
	/// the columns never match, and a musked cube never matches. An empty cell falls back on
	/// tempData alone.
	/// </summary>
	private bool IsSameCubeType(int cubeType, int xCo, int yCo, ref int[,] tempData, ref GameObject[,] tempCubeData)
	{
		if (xCo < CurrentWindowStartRow|| xCo >= CurrentWindowStartRow + StageManager.WINDOW_ROWS)
		{
			return false;
		}
		if (yCo < 0 || yCo >= colum)
		{
            return false;
        }
		if (tempCubeData[xCo,yCo] != null)
		{
			GameCube tempCubeScript = (GameCube)tempCubeData[xCo,yCo].GetComponent(typeof(GameCube));	
			if (!tempCubeScript.IsMusked())
			{
				return tempData[xCo,yCo] == cubeType;
			}
			else
			{
				return false;
			}
		}
		
		return tempData[xCo,yCo] == cubeType;
	}
}
