/*
 * Builds, animates and tears down the board's visual layer from per-cell StageManager queries
 * indexed by (row, column). GamePostInit applies mud settings, and GenerateGameTileBackground lays
 * down shadows, checkerboard tiles and edge strips, using NotValidCube to find where the playable
 * area meets walls, sun cells or the board edge. DestroyGameTileBackground clears the two panels
 * those builders fill. Victory particles and diamond hint flashes are tracked only by their object
 * names and a shared frame counter. GenerateGameDiamondTipsShadow must run before
 * UpdateGameDiamondTipsShadow, which reads the sprites it stores.
 */
using UnityEngine;

public partial class GameEngine : MonoBehaviour 
{		
	/// <summary>
	/// Recursive four-way flood fill that counts the connected cubes matching type, starting at
	/// (xCo, yCo), and tags each one with target through PowerTipsTargetCube. The tag is also the
	/// visited mark, so a cube tagged by this or an earlier search stops the fill and is not
	/// counted. Tags must be cleared before a fresh search. Example: three same-type plain cubes in
	/// an L, started from one end, return 3.
	/// </summary>
	private int CheckPowerTips(int xCo, int yCo, int type, GameCube target)
	{
		int result = 0;
		
		// Rows are limited to the currently shown window, not the whole board, so matching cubes
		// outside WINDOW_ROWS add 0.
		if(xCo < _currentWindowStartRow || xCo >= _currentWindowStartRow + StageManager.WINDOW_ROWS)
		{
			return result;	
		}
		
		if(yCo < 0 || yCo >= colum)
		{
			 return result;
		}
		
		// 空的
		if(_cubeData[xCo, yCo] == null)
		{
			return result;
		}
		
		GameCube cube = _cubeData[xCo, yCo].GetComponent(typeof(GameCube)) as GameCube;
			
		// 道具块不能作为可消除块
		if(cube.IsPowerCube())
		{
			return result;
		}

		if(cube.IsMusked())
		{
			return result;
		}
		
		// 不是这种可消除的类型
		if(_data[xCo, yCo] != type)
		{
			return result;
		}
		
		// Without this check, two matching neighbours would call each other forever.
		if(cube.PowerTipsTargetCube != null)
		{
			return result;
		}
		
		result ++;
		
		// The tag is set before recursing so that neighbours which call back into this cell see it
		// and return 0.
		cube.PowerTipsTargetCube = target;		
		
		// Neighbours that fall off the board or window return 0 from the checks above. Recursion
		// depth can grow to the size of the connected group.
		result += CheckPowerTips(xCo - 1, yCo, type, target);
		result += CheckPowerTips(xCo + 1, yCo, type, target);
		result += CheckPowerTips(xCo, yCo - 1, type, target);
		result += CheckPowerTips(xCo, yCo + 1, type, target);
		
		return result;
	}
	
	/**
		游戏表现层数据初始化.
	*/
	private void GamePostInit()
	{
		// 游戏开始时一些背景初始化
		for(int i = 0; i < row; ++ i)
		{
			for(int j = 0; j < colum; ++ j)
			{
				// 每关的背景，不能设置泥的地方
				if(StageManager.GetInstance().BackgroundBlankNoCubeMud1(i, j))
				{
					// The four blank-cell checks form an else-if chain, so at most one of these
					// setters runs per cell.
					StageManager.GetInstance().SetBackgroundMud1(i, j);
				}
				else if(StageManager.GetInstance().BackgroundBlankNoCubeMud2(i, j))
				{
					StageManager.GetInstance().SetBackgroundMud2(i, j);
				}
				else if(StageManager.GetInstance().BackgroundBlankNoCubeMud3(i, j))
				{
					StageManager.GetInstance().SetBackgroundMud3(i, j);
				}
				else if(StageManager.GetInstance().BackgroundBlankNoCubeMud4(i, j))
				{
					StageManager.GetInstance().SetBackgroundMud4(i, j);
				}
				
				// 厚泥根据边框特效的打开而自动检测设置是否中泥
				if(StageManager.GetInstance().BackgroundFrameMud1(i, j))
				{
					// The frame checks are independent of each other and of the chain above, so
					// one cell can receive several Set calls, in the order 1 to 4.
					StageManager.GetInstance().SetBackgroundMud1(i, j);
				}
				if(StageManager.GetInstance().BackgroundFrameMud2(i, j))
				{
					StageManager.GetInstance().SetBackgroundMud2(i, j);
				}
				if(StageManager.GetInstance().BackgroundFrameMud3(i, j))
				{
					StageManager.GetInstance().SetBackgroundMud3(i, j);
				}
				if(StageManager.GetInstance().BackgroundFrameMud4(i, j))
				{
					StageManager.GetInstance().SetBackgroundMud4(i, j);
				}
			}
		}
		
		
		
	}
	
	// 是否是在边界上的砖块
	private bool IsWallOnBorder(int xCo, int yCo)
	{
		// Returns true when, in at least one of the four straight directions, every cell from this
		// one to the board edge is a single wall. The cell itself is not tested. A cell on the
		// board edge has an empty loop on that side, so it returns true. Out-of-range input
		// returns false.
		int i, j;
		bool ok = false;
		
		if(xCo < 0 || xCo >= row)
		{
			return false;
		}
		
		if(yCo < 0 || yCo >= colum)
		{
			return false;
		}
		for(i = 0; i < xCo; ++ i)
		{
			// Finding a single non-wall cell in this direction is enough to mark this direction as
			// not reaching the border.
			if(StageManager.GetInstance().BackgroundWallSingle(i, yCo) == false)
			{
				ok = true;
			}
		}
		if(ok == false)
		{
			return true;
		}


		ok = false;
		for(i = xCo + 1; i < row; ++ i)
		{
			if(StageManager.GetInstance().BackgroundWallSingle(i, yCo) == false)
			{
				ok = true;
			}
		}
		if(ok == false)
		{
			return true;
		}


		ok = false;
		for(j = 0; j < yCo; ++ j)
		{
			if(StageManager.GetInstance().BackgroundWallSingle(xCo, j) == false)
			{
				ok = true;
			}
		}
		if(ok == false)
		{
			return true;
		}


		ok = false;
		for(j = yCo + 1; j < colum; ++ j)
		{
			if(StageManager.GetInstance().BackgroundWallSingle(xCo, j) == false)
			{
				ok = true;
			}
		}
		if(ok == false)
		{
			return true;
		}

		return false;
	}
	
	// 是否非游戏区块，包括墙壁 和阳光背景
	private bool NotValidCube(int xCo, int yCo)
	{
		// Out-of-board cells count as invalid, so the border code treats the board edge like a
		// wall.
		if(xCo < 0 || xCo >= row)
		{
			return true;
		}
		if(yCo < 0 || yCo >= colum)
		{
			return true;
		}
		
		if(StageManager.GetInstance().BackgroundWallSingle(xCo, yCo) ||
		   StageManager.GetInstance().BackgroundSun(xCo, yCo))
		{
			return true;
		}
		
		return false;
	}
	
	
	// 销毁游戏背景
	private void DestroyGameTileBackground()
	{
		// 清除游戏界面block图标
		// 由于添加了背景图，因此跳过第一个背景图的清除
		int t = _backgroundTilePanel.transform.childCount;
		// The count is read once before the loop. Unity's Destroy takes effect at the end of the
		// frame, so the children keep their indices while the loop runs. Children named
		// backgroundNot are kept.
		for(int j = 0; j < t; ++ j)
		{
			if(_backgroundTilePanel.transform.GetChild(j).name.Equals("backgroundNot"))
			{
				continue;
			}
			Destroy(_backgroundTilePanel.transform.GetChild(j).gameObject);	
		}
		
		t = _powerPanel.transform.childCount;
		for(int j = 0; j < t; ++ j)
		{
			if(_powerPanel.transform.GetChild(j).name.Equals("backgroundNot"))
			{
				continue;
			}
			Destroy(_powerPanel.transform.GetChild(j).gameObject);	
		}
	}
	
	public void ShowVictoryParticle()
	{
		// The guard looks for vParticle under _gameParticleObjs, while the particles below are
		// parented to GameView.
		if(_gameParticleObjs.transform.Find("vParticle") != null)
		{
			return;
		}
		// The screen size is scaled by the UI camera factor to get the view's width and height in
		// GameView local units. Particles are placed along the four edges, centred on the origin,
		// at z = -10.
		float width = Screen.width * MyUIRoot.GetInstance().UICameraSize();
		float height = Screen.height * MyUIRoot.GetInstance().UICameraSize();
		// Left and right edges: each step of 60 adds four particles at (±width/2, ±i). Example: a
		// height of 960 gives i = 0, 60, …, 480, which is 9 steps and 36 particles. At i = 0 the
		// +i and -i pairs fall on the same point.
		for(int i = 0; i <= height / 2; i += 60)
		{
			GameObject particle;
			particle = Instantiate(gameVictoryParticlePrefab) as GameObject;
			particle.transform.parent = GameView.GetInstance().transform;
			particle.transform.localScale = new Vector3(1, 1, 1);
			particle.transform.localPosition = new Vector3(- width / 2, i, -10);
			// HideVictoryParticle relies on this shared name to find every particle it must
			// remove.
			particle.name = "vParticle";

			particle = Instantiate(gameVictoryParticlePrefab) as GameObject;
			particle.transform.parent = GameView.GetInstance().transform;
			particle.transform.localScale = new Vector3(1, 1, 1);
			particle.transform.localPosition = new Vector3(- width / 2, - i, -10);
			particle.name = "vParticle";


			particle = Instantiate(gameVictoryParticlePrefab) as GameObject;
			particle.transform.parent = GameView.GetInstance().transform;
			particle.transform.localScale = new Vector3(1, 1, 1);
			particle.transform.localPosition = new Vector3(width / 2, i, -10);
			particle.name = "vParticle";

			particle = Instantiate(gameVictoryParticlePrefab) as GameObject;
			particle.transform.parent = GameView.GetInstance().transform;
			particle.transform.localScale = new Vector3(1, 1, 1);
			particle.transform.localPosition = new Vector3(width / 2, - i, -10);
			particle.name = "vParticle";

		}

		// Top and bottom edges use a strict bound, so i never reaches width/2. Example: a width of
		// 640 gives i = 0 to 300, which is 6 steps and 24 particles.
		for(int i = 0; i < width / 2; i += 60)
		{
			GameObject particle;
			particle = Instantiate(gameVictoryParticlePrefab) as GameObject;
			particle.transform.parent = GameView.GetInstance().transform;
			particle.transform.localScale = new Vector3(1, 1, 1);
			particle.transform.localPosition = new Vector3(i, - height / 2, -10);
			particle.name = "vParticle";
			
			particle = Instantiate(gameVictoryParticlePrefab) as GameObject;
			particle.transform.parent = GameView.GetInstance().transform;
			particle.transform.localScale = new Vector3(1, 1, 1);
			particle.transform.localPosition = new Vector3(i, height / 2, -10);
			particle.name = "vParticle";


			particle = Instantiate(gameVictoryParticlePrefab) as GameObject;
			particle.transform.parent = GameView.GetInstance().transform;
			particle.transform.localScale = new Vector3(1, 1, 1);
			particle.transform.localPosition = new Vector3(- i, - height / 2, -10);
			particle.name = "vParticle";
			
			particle = Instantiate(gameVictoryParticlePrefab) as GameObject;
			particle.transform.parent = GameView.GetInstance().transform;
			particle.transform.localScale = new Vector3(1, 1, 1);
			particle.transform.localPosition = new Vector3(- i, height / 2, -10);
			particle.name = "vParticle";
		}

	}
	
	public void HideVictoryParticle()
	{
		{
			GameObject child;
			// Destroy is deferred to the end of the frame, so looping by index over the original
			// child count does not skip any sibling.
			int count = GameView.GetInstance().transform.childCount;
			for(int i = 0; i < count; ++ i)
			{
				child = GameView.GetInstance().transform.GetChild(i).gameObject;
				if(child.name.Equals("vParticle"))
				{
				Destroy(child);
				}
			}
		}
		
		// Hiding the particles also closes the touch-to-use message window.
		MessageWindow.GetInstance().CloseTouchToUseWindow();
		
	}
	
	public void ShowGameBackgroundParticle()
	{
		// Pairs the splash with the edge particles. HideGameBackgroundParticle undoes both.
		BackgroundSplashSprite.GetInstance().StartVictorySplash(0.4f);
		ShowVictoryParticle();
	}
	
	public void HideGameBackgroundParticle()
	{
		BackgroundSplashSprite.GetInstance().HideSplash();
		HideVictoryParticle();		
	}
	
	private void UpdateGameDiamondTipsShadow()
	{
		if(StageManager.GetInstance().IsGatherDiamond() == false)
		{
			return;
		}
		
		// Counts calls. On every fifth call, n = index / 5 picks the next hint sprite, so n starts
		// at 1 and n - 1 is a valid array index. Example: with diamondTipsNum = 3, flashes spawn
		// on calls 5, 10 and 15. The counter resets once it passes 15 +
		// DIMAOND_TIPS_FRAME_GAP_TOTAL, and the cycle repeats.
		diamondTipsFrameIndex ++;
		if((diamondTipsFrameIndex % 5) == 0)
		{
			GameObject cubeBg;
			int n = diamondTipsFrameIndex / 5;
			if(n <= diamondTipsNum)
			{
				cubeBg = Instantiate(diamondTipsPrefab) as GameObject;
				cubeBg.transform.parent = _powerPanel.transform;
				cubeBg.transform.localScale = new Vector3(30, 30, 1);
				// The flash is offset 15 up and 15 right from the stored hint sprite's position
				// and keeps its z.
				cubeBg.transform.localPosition = new Vector3(diamondTipsSprites[n - 1].transform.localPosition.x + 15, diamondTipsSprites[n - 1].transform.localPosition.y + 15, diamondTipsSprites[n - 1].transform.localPosition.z);
				cubeBg.name = "diamondTipsFlash";
			}
		}
		
		if(diamondTipsFrameIndex > 5 * diamondTipsNum + DIMAOND_TIPS_FRAME_GAP_TOTAL)
		{
			diamondTipsFrameIndex = 0;
		}
	}
	
	private void GenerateGameDiamondTipsShadow()
	{
		if(StageManager.GetInstance().IsGatherDiamond() == false)
		{
			return;
		}
		// Resets the counter and sprite list used by UpdateGameDiamondTipsShadow. The array has
		// one slot per column, but only cells in the bottom row that are neither wall nor sun fill
		// a slot, so diamondTipsNum never exceeds colum.
		diamondTipsFrameIndex = 0;
		diamondTipsNum = 0;
		diamondTipsSprites = new UISprite[colum];
		int i;
		GameObject cubeBg;
		UISprite sprite;
		int rowIndex = StageManager.GetInstance().GetBottomRow();
		// 游戏区域背景块
		for(i = 0; i < colum; ++ i)
		{
			if((StageManager.GetInstance().BackgroundWallSingle(rowIndex, i) == false) && 
				(StageManager.GetInstance().BackgroundSun(rowIndex, i) == false))
			{
				cubeBg = Instantiate(cubeBackgroundPrefab) as GameObject;
				cubeBg.transform.parent = _powerPanel.transform;
				cubeBg.transform.localScale = new Vector3(30, 30, 1);
				// The 30-wide sprite is centred within the tile and sits 30 below the row's y.
				// Example: with tileWidth 80 and column 2, x = 160 + 25 = 185.
				cubeBg.transform.localPosition = new Vector3(i * tileWidth + (tileWidth - 30) / 2, rowIndex * tileHeight - 30, 1);
				cubeBg.name = "DiamondTips";
				sprite = cubeBg.GetComponent(typeof(UISprite)) as UISprite;
				sprite.spriteName = "CubeDiamondShadow";
				sprite.depth = 20;
				sprite.alpha = 0.9f;
				diamondTipsSprites[diamondTipsNum ++] = sprite;
			}
		}
		
	}
	
	// 游戏区域背景块(含边框)
	private void GenerateGameTileBackground()
	{
		// j is the row and maps to y, and i is the column and maps to x. Each cell can receive up
		// to three layers. A faint shadow (depth -1) goes on any non-wall cell, including sun
		// cells. A tile goes on cells that are not wall, sun or cannot-destroy blocks, and it is
		// stored in _backgroundBlockObjs. Then either an under-shadow or edge strips are added,
		// chosen by displayTileBgBorder.
		for(int j = 0; j < row; ++ j)
		{
			for(int i = 0; i < colum; ++ i)
			{
				GameObject cubeBg;
				UISprite sprite;
				// 自选区域 阳光普照区域背景块
				if(StageManager.GetInstance().BackgroundWallSingle(j, i) == false)
				{
					cubeBg = Instantiate(cubeBackgroundPrefab) as GameObject;
					cubeBg.transform.parent = _backgroundTilePanel.transform;
					cubeBg.transform.localScale = new Vector3(110, 110, 1);
					cubeBg.transform.localPosition = new Vector3(i * tileWidth - 15, j * tileHeight - 15, 1);
					cubeBg.name = "BgShadow";
					sprite = cubeBg.GetComponent(typeof(UISprite)) as UISprite;
					sprite.spriteName = "CubeShadow";
					sprite.depth = -1;
					sprite.alpha = 0.2f;
				}
				// 游戏区域背景块
				if((StageManager.GetInstance().BackgroundWallSingle(j, i) == false) && 
					(StageManager.GetInstance().BackgroundSun(j, i) == false) &&
					(StageManager.GetInstance().BackgroundCannotDestroyBlock(j, i) == false))
				{
					cubeBg = Instantiate(cubeBackgroundPrefab) as GameObject;
					cubeBg.transform.parent = _backgroundTilePanel.transform;
					cubeBg.transform.localScale = new Vector3(tileWidth, tileHeight, 1);
					cubeBg.transform.localPosition = new Vector3(i * tileWidth, j * tileHeight, 1);
					_backgroundBlockObjs[j, i] = cubeBg;
					sprite = cubeBg.GetComponent(typeof(UISprite)) as UISprite;
					// A checkerboard is chosen by (j + i) parity from the sprite pair of the
					// current tileBgType, and any value other than 1 or 2 uses the third pair.
					// Example: tileBgType 2 at cell (3, 4) gives 7, which is odd, so tileBg4.
					if(tileBgType == 1)
						{
					if(((j+i) % 2) == 0)
					{
						sprite.spriteName = "tileBg1";
					}
					else
					{
						sprite.spriteName = "tileBg2";
					}
						}
					else if(tileBgType == 2)
						{
					if(((j+i) % 2) == 0)
					{
						sprite.spriteName = "tileBg3";
					}
					else
					{
						sprite.spriteName = "tileBg4";
					}
						}
						else
						{
					if(((j+i) % 2) == 0)
					{
						sprite.spriteName = "tileBg5";
					}
					else
					{
						sprite.spriteName = "tileBg6";
					}							
						}
					
					// With borders off, each tile gets an enlarged shadow sprite, shifted 15 down,
					// at depth -2 so it sits behind the tile.
					if(displayTileBgBorder == false)
					{
						
						cubeBg = Instantiate(cubeBackgroundPrefab) as GameObject;
						cubeBg.transform.parent = _backgroundTilePanel.transform;
						cubeBg.transform.localScale = new Vector3(tileWidth + 15, tileHeight + 15, 1);
						cubeBg.transform.localPosition = new Vector3(i * tileWidth, j * tileHeight - 15, 1);
						sprite = cubeBg.GetComponent(typeof(UISprite)) as UISprite;
						if(tileBgType == 1)
						{
							sprite.spriteName = "tileBg1-Shadow";
						}
						else
						if(tileBgType == 2)
						{
							sprite.spriteName = "tileBg3-Shadow";
						}
						else
						{
							sprite.spriteName = "tileBg5-Shadow";
						}
						sprite.depth = -2;
					}
				}
				
				// With borders on, a strip is added on each side of a valid cell that faces an
				// invalid cell. style1 and style2 are the two ends of the strip. Each end is 3
				// when the diagonal cell across the edge is valid, 1 when the cell alongside on
				// that side is valid, and 2 otherwise. Both ends are reassigned for every side
				// before use.
				if(displayTileBgBorder == true)
				{
				// 使用边框
				if(NotValidCube(j, i) == false)
				{
					//和有效块相连的地方把它替换成边框
					int style1 = 1;
					int style2 = 1;
					int borderOffset = 9;

					// This side is row j - 1. The strip is rotated 180 degrees, so it is anchored
					// at the far end, x = (i + 1) * tileWidth + 9. Example: if (j, i + 1) is valid
					// but (j - 1, i + 1) is not, style1 = 1.
					if(NotValidCube(j - 1, i) == true)
					{
						// 下方是无效区块
						if(NotValidCube(j - 1, i + 1) == false)
						{
							style1 = 3;
						}
						else if(NotValidCube(j, i + 1) == false)
						{
							style1 = 1;
						}
						else
						{
							style1 = 2;
						}
						
						if(NotValidCube(j - 1, i - 1) == false)
						{
							style2 = 3;
						}
						else if(NotValidCube(j, i - 1) == false)
						{
							style2 = 1;
						}
						else
						{
							style2 = 2;
						}
						
						GameObject bottomBoarder = Instantiate(cubeBackgroundPrefab) as GameObject;
						bottomBoarder.transform.parent = _backgroundTilePanel.transform;
						bottomBoarder.name = "bottomBoarder" + j +"_"+ i;
						bottomBoarder.name = "GameBoarder";
						UISprite bottomBoarderSprite = bottomBoarder.GetComponent(typeof(UISprite)) as UISprite;
						bottomBoarderSprite.spriteName = "TileBorder_" + style1 +"_"+ style2;
						bottomBoarderSprite.color = this.tileBorderColor;
						bottomBoarderSprite.MarkAsChanged();
						bottomBoarderSprite.MakePixelPerfect();
						// The scale is assigned after MakePixelPerfect, so every strip ends up 98
						// by 18 whatever the sprite's native size.
						bottomBoarderSprite.transform.localScale = new Vector3(98, 18, 1);
						bottomBoarder.transform.localPosition = new Vector3((i + 1) * tileWidth + borderOffset, j * tileHeight, 1);
						bottomBoarder.transform.Rotate(new Vector3(0, 0, 1), 180);
						
					}
					// This side is row j + 1. The strip is not rotated and runs from x = i *
					// tileWidth - 9 at height (j + 1) * tileHeight.
					if(NotValidCube(j + 1, i) == true)
					{
						// 上方是无效区块
						if(NotValidCube(j + 1, i - 1) == false)
						{
							style1 = 3;
						}
						else if(NotValidCube(j, i - 1) == false)
						{
							style1 = 1;
						}
						else
						{
							style1 = 2;
						}
						
						if(NotValidCube(j + 1, i + 1) == false)
						{
							style2 = 3;
						}
						else if(NotValidCube(j, i + 1) == false)
						{
							style2 = 1;
						}
						else
						{
							style2 = 2;
						}

						GameObject topBoarder = Instantiate(cubeBackgroundPrefab) as GameObject;
						topBoarder.transform.parent = _backgroundTilePanel.transform;
						topBoarder.name = "topBoarder" + j +"_"+ i;
						topBoarder.name = "GameBoarder";
						UISprite topBoarderSprite = topBoarder.GetComponent(typeof(UISprite)) as UISprite;
						topBoarderSprite.spriteName = "TileBorder_" + style1 +"_"+ style2;
						topBoarderSprite.color = this.tileBorderColor;
						topBoarderSprite.MarkAsChanged();
						topBoarderSprite.MakePixelPerfect();
						topBoarderSprite.transform.localScale = new Vector3(98, 18, 1);
						topBoarder.transform.localPosition = new Vector3(i * tileWidth - borderOffset, (j + 1) * tileHeight, 1);
						
					}
					// This side is column i - 1. The strip is rotated 90 degrees and anchored at
					// the cell's lower-left corner, shifted 9 down.
					if(NotValidCube(j, i - 1) == true)
					{
						// 左方是无效区块
						if(NotValidCube(j - 1, i - 1) == false)
						{
							style1 = 3;
						}
						else if(NotValidCube(j - 1, i) == false)
						{
							style1 = 1;
						}
						else
						{
							style1 = 2;
						}
						
						if(NotValidCube(j + 1, i - 1) == false)
						{
							style2 = 3;
						}
						else if(NotValidCube(j + 1, i) == false)
						{
							style2 = 1;
						}
						else
						{
							style2 = 2;
						}

						GameObject leftBoarder = Instantiate(cubeBackgroundPrefab) as GameObject;
						leftBoarder.transform.parent = _backgroundTilePanel.transform;
						leftBoarder.name = "leftBoarder" + j +"_"+ i;
						leftBoarder.name = "GameBoarder";
						UISprite leftBoarderSprite = leftBoarder.GetComponent(typeof(UISprite)) as UISprite;
						leftBoarderSprite.spriteName = "TileBorder_" + style1 +"_"+ style2;
						leftBoarderSprite.color = this.tileBorderColor;
						leftBoarderSprite.MarkAsChanged();
						leftBoarderSprite.MakePixelPerfect();
						leftBoarderSprite.transform.localScale = new Vector3(98, 18, 1);
						leftBoarder.transform.localPosition = new Vector3(i * tileWidth, j * tileHeight - borderOffset, 1);
						leftBoarder.transform.Rotate(new Vector3(0, 0, 1), 90);
					}
					// This side is column i + 1. The strip is rotated 270 degrees and anchored at
					// the top-right corner, shifted 9 up. The end checks mirror the left side.
					if(NotValidCube(j, i + 1) == true)
					{
						// 右方是无效区块
						if(NotValidCube(j + 1, i + 1) == false)
						{
							style1 = 3;
						}
						else if(NotValidCube(j + 1, i) == false)
						{
							style1 = 1;
						}
						else
						{
							style1 = 2;
						}
						
						if(NotValidCube(j - 1, i + 1) == false)
						{
							style2 = 3;
						}
						else if(NotValidCube(j - 1, i) == false)
						{
							style2 = 1;
						}
						else
						{
							style2 = 2;
						}

						GameObject rightBoarder = Instantiate(cubeBackgroundPrefab) as GameObject;
						rightBoarder.transform.parent = _backgroundTilePanel.transform;
						rightBoarder.name = "rightBoarder" + j +"_"+ i;
						rightBoarder.name = "GameBoarder";
						UISprite rightBoarderSprite = rightBoarder.GetComponent(typeof(UISprite)) as UISprite;
						rightBoarderSprite.spriteName = "TileBorder_" + style1 +"_"+ style2;
						rightBoarderSprite.color = this.tileBorderColor;
						rightBoarderSprite.MarkAsChanged();
						rightBoarderSprite.MakePixelPerfect();
						rightBoarderSprite.transform.localScale = new Vector3(98, 18, 1);
						rightBoarder.transform.localPosition = new Vector3((i + 1) * tileWidth, (j + 1) * tileHeight + borderOffset, 1);
						rightBoarder.transform.Rotate(new Vector3(0, 0, 1), 270);
					}
					
				}
				}
				
			}
		}
	}
	
	public UISprite GetBackgroundFrameColorSprite(int xCo, int yCo)
	{
		// A sprite is returned only when the stage marks the cell as a frame-color cell and its
		// object exists. In every other case the result is null, so callers must check for null.
		if(StageManager.GetInstance().BackgroundFrameColor(xCo, yCo) && (_backgroundFrameColor[xCo, yCo] != null))
		{
			return _backgroundFrameColor[xCo, yCo].GetComponent(typeof(UISprite)) as UISprite;
		}
		return null;
	}
	
	public void UpdateGameFrameColors()
	{
	}
	
}
