using UnityEngine;

public partial class GameEngine : MonoBehaviour { 
    #region 执行一步前的判断 

    // 是否有可动的方块
    public bool HaveMovableCubeColum(int c)
    {
        // Scans every row, not just the visible window.
        for (int a = 0; a < row; a++)
        {
            if (IsMovableCube(a, c))
            {
                return true;
            }
        }
        return false;
    }
    #endregion

    // 检查是否可动
    #region Public
    public bool IsFallableCube(int xCo, int yCo)
    {
        if (xCo < 0 || xCo >= row)
        {
            return false;
        }
        if (yCo < 0 || yCo >= colum)
        {
            return false;
        }
        if (_cubeData[xCo, yCo] == null)
        {
            return false;
        }
        if (cubesScriptReflection[xCo, yCo] == null)
        {
            return false;
        }
        GameCube c = _cubeData[xCo, yCo].GetComponent(typeof(GameCube)) as GameCube;
        if (c.IsFixedCube())
        {
            return false;
        }
        return true;
    }

    public bool IsEmptyCube(int xCo, int yCo)
    {
        if (xCo < 0 || xCo > row)
        {
            return false;
        }
        if (yCo < 0 || yCo > colum)
        {
            return false;
        }
        // Wall cells and cells holding a cube are not empty.
        if (StageManager.GetInstance().BackgroundBlockWall(xCo, yCo))
        {
            return false;
        }
        if (HaveCubeWithTarget(xCo, yCo))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Fixed, diamond, enemy, piggy, eggy, UFO and ball cubes can never be moved by the player.
    /// </summary>
    public bool IsMovableCube(int xCo, int yCo)
    {
        if (xCo < 0 || xCo >= row)
        {
            return false;
        }
        if (yCo < 0 || yCo >= colum)
        {
            return false;
        }
        if (_cubeData[xCo, yCo] == null)
        {
            return false;
        }
        GameCube c = _cubeData[xCo, yCo].GetComponent(typeof(GameCube)) as GameCube;
        if (c.IsFixedCube())
        {
            return false;
        }
        if (c.IsDiamondCube())
        {
            return false;
        }
        if (c.IsEnemyCube())
        {
            return false;
        }
        if (c.IsPiggyCube())
        {
            return false;
        }
        if (c.IsEggyCube())
        {
            return false;
        }
        if (c.IsUFOCube())
        {
            return false;
        }
        if (c.IsBallCube())
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Same test along this cube's row, across all columns, using x position.
    /// </summary>
    bool IsMostLeftCube(GameCube cubeScript)
    {
        for (int i = 0; i < colum; i++)
        {
            GameCube cs = GetCubeScriptWithTarget(cubeScript.GetCOX(), i);
            if (cs == null)
            {
                continue;
            }
            if (cs.Equals(cubeScript))
            {
                continue;
            }
            if (cs.IsNonDraggingCube())
            {
                continue;
            }
            if (cubeScript.IsDiamondCube())
            {
                continue;
            }
            Vector3 getPos = cs.transform.localPosition;
            if (getPos.x < cubeScript.transform.localPosition.x)
            {
                return false;
            }
        }
        return true;
    }

    bool IsMostRightCube(GameCube cubeScript)
    {
        for (int i = 0; i < colum; i++)
        {
            GameCube cs = GetCubeScriptWithTarget(cubeScript.GetCOX(), i);
            if (cs == null)
            {
                continue;
            }
            if (cs.Equals(cubeScript))
            {
                continue;
            }
            if (cs.IsNonDraggingCube())
            {
                continue;
            }
            if (cubeScript.IsDiamondCube())
            {
                continue;
            }
            Vector3 getPos = cs.transform.localPosition;
            if (getPos.x > cubeScript.transform.localPosition.x)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Compares rendered local positions, not grid coordinates, against every other draggable cube
    /// in this column inside the 9-row window. The cube is topmost when none sits higher.
    /// Non-dragging cubes are ignored.
    /// </summary>
    bool IsMostTopCube(GameCube cubeScript)
    {
        for (int i = _currentWindowStartRow; i < _currentWindowStartRow + 9; i++)
        {
            GameCube cs = GetCubeScriptWithTarget(i, cubeScript.GetCOY());
            if (cs == null)
            {
                continue;
            }
            if (cs.Equals(cubeScript))
            {
                continue;
            }
            if (cs.IsNonDraggingCube())
            {
                continue;
            }
            if (cubeScript.IsDiamondCube())
            {
                continue;
            }
            Vector3 getPos = cs.transform.localPosition;
            if (getPos.y > cubeScript.transform.localPosition.y)
            {
                return false;
            }
        }
        return true;
    }

    bool IsMostBottomCube(GameCube cubeScript)
    {
        for (int i = _currentWindowStartRow; i < _currentWindowStartRow + 9; i++)
        {
            GameCube cs = GetCubeScriptWithTarget(i, cubeScript.GetCOY());
            if (cs == null)
            {
                continue;
            }
            if (cs.Equals(cubeScript))
            {
                continue;
            }
            if (cs.IsNonDraggingCube())
            {
                continue;
            }
            if (cubeScript.IsDiamondCube())
            {
                continue;
            }
            Vector3 getPos = cs.transform.localPosition;
            if (getPos.y < cubeScript.transform.localPosition.y)
            {
                return false;
            }
        }
        return true;
    }
    #endregion

    // 边框精灵检查
    public bool CheckFrameBorder(int xCo, int yCo, int direction)
    {
        // The cell's own border is read when moving "to" a neighbour. The neighbouring cell's
        // border (yCo - 1 or xCo + 1) is read when coming "from" it. Any of the five variants, 1
        // to 4 and Fix, counts. An unknown direction returns false.
        switch (direction)
        {
            case 1: // from right cube
                if (StageManager.GetInstance().BackgroundFrameBorderRight1(xCo, yCo - 1) ||
                    StageManager.GetInstance().BackgroundFrameBorderRight2(xCo, yCo - 1) ||
                    StageManager.GetInstance().BackgroundFrameBorderRight3(xCo, yCo - 1) ||
                    StageManager.GetInstance().BackgroundFrameBorderRight4(xCo, yCo - 1) ||
                    StageManager.GetInstance().BackgroundFrameBorderRightFix(xCo, yCo - 1))
                {
                    return true;
                }
                break;
            case 2: // to right cube
                if (StageManager.GetInstance().BackgroundFrameBorderRight1(xCo, yCo) ||
                    StageManager.GetInstance().BackgroundFrameBorderRight2(xCo, yCo) ||
                    StageManager.GetInstance().BackgroundFrameBorderRight3(xCo, yCo) ||
                    StageManager.GetInstance().BackgroundFrameBorderRight4(xCo, yCo) ||
                    StageManager.GetInstance().BackgroundFrameBorderRightFix(xCo, yCo))
                {
                    return true;
                }
                break;
            case 3: // from bottom cube
                if (StageManager.GetInstance().BackgroundFrameBorderBottom1(xCo + 1, yCo) ||
                    StageManager.GetInstance().BackgroundFrameBorderBottom2(xCo + 1, yCo) ||
                    StageManager.GetInstance().BackgroundFrameBorderBottom3(xCo + 1, yCo) ||
                    StageManager.GetInstance().BackgroundFrameBorderBottom4(xCo + 1, yCo) ||
                    StageManager.GetInstance().BackgroundFrameBorderBottomFix(xCo + 1, yCo))
                {
                    return true;
                }
                break;
            case 4: // to bottom cube
                if (StageManager.GetInstance().BackgroundFrameBorderBottom1(xCo, yCo) ||
                    StageManager.GetInstance().BackgroundFrameBorderBottom2(xCo, yCo) ||
                    StageManager.GetInstance().BackgroundFrameBorderBottom3(xCo, yCo) ||
                    StageManager.GetInstance().BackgroundFrameBorderBottom4(xCo, yCo) ||
                    StageManager.GetInstance().BackgroundFrameBorderBottomFix(xCo, yCo))
                {
                    return true;
                }
                break;
            default:
                break;
        }
        return false;
    }

    /// <summary>
    /// True if any cell in row r, across all columns, has a right border.
    /// </summary>
    public bool CheckFrameBorderRow(int r)
    {
        for (int i = 0; i < colum; i++)
        {
            if (StageManager.GetInstance().BackgroundFrameBorderRight1(r, i) ||
                StageManager.GetInstance().BackgroundFrameBorderRight2(r, i) ||
                StageManager.GetInstance().BackgroundFrameBorderRight3(r, i) ||
                StageManager.GetInstance().BackgroundFrameBorderRight4(r, i) ||
                StageManager.GetInstance().BackgroundFrameBorderRightFix(r, i))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True if any cell in column c inside the 9-row window has a bottom border.
    /// </summary>
    public bool CheckFrameBorderColum(int c)
    {
        for (int i = _currentWindowStartRow; i < _currentWindowStartRow + 9; i++)
        {
            if (StageManager.GetInstance().BackgroundFrameBorderBottom1(i, c) ||
                StageManager.GetInstance().BackgroundFrameBorderBottom2(i, c) ||
                StageManager.GetInstance().BackgroundFrameBorderBottom3(i, c) ||
                StageManager.GetInstance().BackgroundFrameBorderBottom4(i, c) ||
                StageManager.GetInstance().BackgroundFrameBorderBottomFix(i, c))
            {
                return true;
            }
        }
        return false;
    }

    #region 消除
    /// <summary>
    /// When a power is earned, every other cleared cube launches a translucent bullet sprite, sized
    /// to one tile, from its own spot. The bullet carries the power type toward the clicked cube.
    /// The cube itself is destroyed in every case.
    /// </summary>
    void DestroyCubePopStone(int xCo, int yCo, int index, int resPower, GameCube clickedCubeScript)
    {
        GameCube gameCube = _cubeData[xCo, yCo].GetComponent(typeof(GameCube)) as GameCube;
        if (resPower > 0 && !gameCube.Equals(clickedCubeScript))
        {
            GameObject temp = Instantiate(cubePowerGenBulletPrefab) as GameObject;
            temp.transform.parent = _gamePanel.transform;
            temp.transform.localPosition = gameCube.transform.localPosition;
            temp.transform.localScale = new Vector3(tileWidth, tileHeight, 1.0f);
            UISprite sprite = temp.GetComponent(typeof(UISprite)) as UISprite;
            sprite.alpha = 0.7f;
            CubePowerGenBulletScript script = temp.GetComponent(typeof(CubePowerGenBulletScript)) as CubePowerGenBulletScript;
            script.TargetCubeScript = clickedCubeScript;
            script.PowerType = resPower;
        }
        gameCube.DestroyMeNormal(0);
    }

    /// <summary>
    /// Handles the first focused cube found, searching from the window start to the last row, and
    /// clears its Focus so the next call moves on. When a power is earned, the clicked cube is kept
    /// and flagged PowerToBeFlag instead of being destroyed. Returns false once nothing is focused.
    /// </summary>
    public bool DoEliminationOneCube(int resPower, GameCube clickedCubeScript)
    {
        int blocksTotalNum = 0;
        int blocksNum = 0;

        for (int i = _currentWindowStartRow; i <= row - 1; i++)
        {
            for (int j = 0; j < colum; j++)
            {
                if (_cubeData[i, j] != null)
                {
                    GameCube gameCube = _cubeData[i, j].GetComponent(typeof(GameCube)) as GameCube;
                    if (gameCube.Focus)
                    {
                        if (resPower > 0 && gameCube.Equals(clickedCubeScript))
                        {
                            gameCube.Focus = false;
                            gameCube.PowerToBeFlag = true;
                            return true;
                        }
                        else
                        {
                            gameCube.Focus = false;
                            DestroyCubePopStone(i, j, 0, resPower, clickedCubeScript);
                            return true;

                        }
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Chooses the power from blocksNum and the stage, testing the largest threshold first so the
    /// first hit wins. For example, 9 blocks on stage 4 gives BLOCKS_POWER_BOMB3 + 2, while 9
    /// blocks on stage 3 falls through to BLOCKS_POWER_BOMB3.
    /// </summary>
    void DoElimination(int blocksNum, GameCube clickedCubeScript)
    {
        int blocksTotalNum = 0;

        for (int i = _currentWindowStartRow; i < row; i++)
        {
            for (int j = 0; j < colum; j++)
            {
                if (_cubeData[i, j] != null)
                {
                    GameCube gameCube = _cubeData[i, j].GetComponent(typeof(GameCube)) as GameCube;
                    if (gameCube.Focus)
                    {
                        blocksTotalNum++;
                    }
                }
            }
        }

        int resPower = 0;

        if (blocksNum >= 11 && UserManager.GetInstance().Stage >= 5)
        {
            resPower = BLOCKS_POWER_BOMB3 + 1;
        }
        else if (blocksNum >= 9 && UserManager.GetInstance().Stage >= 4)
        {
            resPower = BLOCKS_POWER_BOMB3 + 2;
        }
        else if (blocksNum >= 7 && UserManager.GetInstance().Stage >= 3)
        {
            resPower = BLOCKS_POWER_BOMB3;
        }
        else if (blocksNum >= 5 && UserManager.GetInstance().Stage >= 2)
        {
            // Random.Range with int bounds excludes the upper bound, so this yields 1 or 2, an
            // even split between the two column powers.
            if (Random.Range(1, 3) == 1)
            {
                resPower = BLOCKS_POWER_COLUM - 1;
            }
            else
            {
                resPower = BLOCKS_POWER_COLUM;
            }
        }
        // Each call clears the Focus of one cube, so the loop runs until no focused cube remains.
        // Only then is the time recorded and the stop coroutine started by name.
        while (true)
        {
            if (DoEliminationOneCube(resPower, clickedCubeScript))
            {
            }
            else
            {
                destroyingTime = System.DateTime.Now;
                StartCoroutine("DestroyingCubesStopCo");
                break;
            }

        }

    }


    /// <summary>
    /// Flood fill over same-type cubes, limited to the 9-row window starting at
    /// _currentWindowStartRow. Focus serves as the visited mark, so each cube is counted once and
    /// the recursion ends. Focus left over from an earlier fill makes those cubes look visited, so
    /// ClearSelection must run first. Returns the group size and leaves every member focused.
    /// </summary>
    int CheckCanEliminate(int xCo, int yCo, int type)
    {
        int num = 0;
        if (xCo < _currentWindowStartRow || xCo >= _currentWindowStartRow + 9)
        {
            return num;
        }
        if (yCo < 0 || yCo >= colum)
        {
            return num;
        }
        if (_cubeData[xCo, yCo] == null)
        {
            return num;
        }
        GameCube gameCube = _cubeData[xCo, yCo].GetComponent(typeof(GameCube)) as GameCube;
        // Power cubes and masked cubes stop the fill and are never part of a group.
        if (gameCube.IsPowerCube())
        {
            return num;
        }
        if (gameCube.IsMusked())
        {
            return num;
        }
        if (_data[xCo, yCo] != type)
        {
            return num;
        }
        if (gameCube.Focus)
        {
            return num;
        }
        num++;
        gameCube.Focus = true;

        num += CheckCanEliminate(xCo - 1, yCo, type);
        num += CheckCanEliminate(xCo + 1, yCo, type);
        num += CheckCanEliminate(xCo, yCo - 1, type);
        num += CheckCanEliminate(xCo, yCo + 1, type);
        return num;
    }

    /// <summary>
    /// Same fill as CheckCanEliminate, but it spans all rows, lets masked cubes join, and shows a
    /// hint on every cube it visits. It also relies on Focus having been cleared beforehand.
    /// </summary>
    int CheckHintCanEliminate(int xCo, int yCo, int type)
    {
        int num = 0;
        if (xCo < 0 || xCo >= row)
        {
            return num;
        }
        if (yCo < 0 || yCo >= colum)
        {
            return num;
        }
        if (_cubeData[xCo, yCo] == null)
        {
            return num;
        }
        GameCube gameCube = _cubeData[xCo, yCo].GetComponent(typeof(GameCube)) as GameCube;

        if (gameCube.IsPowerCube())
        {
            return num;
        }

        if (_data[xCo, yCo] != type)
        {
            return num;
        }
        if (gameCube.Focus)
        {
            return num;
        }
        num++;
        gameCube.Focus = true;
        gameCube.ShowHint();

        num += CheckHintCanEliminate(xCo - 1, yCo, type);
        num += CheckHintCanEliminate(xCo + 1, yCo, type);
        num += CheckHintCanEliminate(xCo, yCo - 1, type);
        num += CheckHintCanEliminate(xCo, yCo + 1, type);
        return num;
    }

    bool CubeOfType(int xCo, int yCo, int type)
    {
        if (xCo < 0 || xCo >= row)
        {
            return false;
        }
        if (yCo < 0 || yCo >= colum)
        {
            return false;
        }
        if (_cubeData[xCo, yCo] == null)
        {
            return false;
        }
        GameCube gameCube = _cubeData[xCo, yCo].GetComponent(typeof(GameCube)) as GameCube;
        if (gameCube.IsMusked())
        {
            return false;
        }
        return _data[xCo, yCo] == type;
    }

    /// <summary>
    /// Unlike CubeOfType, this accepts only rows inside the 9-row window and rejects power cubes.
    /// </summary>
    bool CubeOfType1(int xCo, int yCo, int type)
    {
        if (xCo < _currentWindowStartRow || xCo >= _currentWindowStartRow + 9)
        {
            return false;
        }
        if (yCo < 0 || yCo >= colum)
        {
            return false;
        }
        if (_cubeData[xCo, yCo] == null)
        {
            return false;
        }
        GameCube gameCube = _cubeData[xCo, yCo].GetComponent(typeof(GameCube)) as GameCube;
        if (gameCube.IsMusked())
        {
            return false;
        }

        if (gameCube.IsPowerCube())
        {
            return false;
        }

        return _data[xCo, yCo] == type;
    }
    #endregion

    #region Event Handler
    /// <summary>
    /// Only records the pressed cell, after every game-state guard passes; it returns false on
    /// every path.
    /// </summary>
    public bool NotifyClickCube(int xCo, int yCo, GameObject cube)
    {
        if (_switching) return false;
        if (!gameInitFinished && !MessageWindow.GetInstance().IsShowTrainingBanner()) return false;
        if (StageManager.GetInstance().StageMoves <= 0) return false;
        if (_pendingGameLose || _pendingGameVictory) return false;
        if (victoryAnimingFlag || _gamePendingV) return false;
        if (!_gamePlaying) return false;
        if (ISDestroying(xCo, yCo)) return false;
        _pressedCubeX = xCo;
        _pressedCubeY = yCo;
        return false;
    }

    /// <summary>
    /// Clears the visited mark that the flood fills rely on.
    /// </summary>
    public void ClearSelection()
    {
        for (int i = 0; i < row; i++)
        {
            for (int j = 0; j < colum; j++)
            {
                if (_cubeData[i, j] != null)
                {
                    GameCube gameCube = _cubeData[i, j].GetComponent(typeof(GameCube)) as GameCube;
                    gameCube.Focus = false;
                }
            }
        }
    }
    #endregion

    #region Switching
    /// <summary>
    /// Sends both pieces back to the cells they came from. _switchingPass set to true marks this as
    /// the return trip, whereas Switch sets it to false. The move is reported to ComboManager as
    /// wrong.
    /// </summary>
    void ReSwitch()
    {
        _switching = true;
        _switchingPass = true;
        _switchingCount = 0;
        if (_cubeData[_switchingCube1X, _switchingCube1Y] == null)
        {
            return;
        }
        if (_cubeData[_switchingCube2X, _switchingCube2Y] == null)
        {
            return;
        }
        GameCube gameCube = _cubeData[_switchingCube1X, _switchingCube1Y].GetComponent(typeof(GameCube)) as GameCube;
        gameCube.SetGameCoordinate(_switchingCube2X, _switchingCube2Y);
        gameCube.StartMoveSwitch();
        // Both cells get -2 while the pieces travel, the same marker Switch writes.
        _data[_switchingCube1X, _switchingCube1Y] = -2;

        gameCube = _cubeData[_switchingCube2X, _switchingCube2Y].GetComponent(typeof(GameCube)) as GameCube;
        gameCube.SetGameCoordinate(_switchingCube1X, _switchingCube1Y);
        gameCube.StartMoveSwitch();
        _data[_switchingCube2X, _switchingCube2Y] = -2;
        ComboManager.GetInstance().Wrong();
    }

    /// <summary>
    /// Both cells must hold a cube; otherwise the attempt is logged and no switching state changes.
    /// The two coordinates are stored so ReSwitch can undo the move.
    /// </summary>
    void Switch(int xCo, int yCo)
    {
        GameCube gameCube;
        bool BP = false;
        if (BP) Debug.Log("Switch [" + xCo + "," + yCo + "]  enter");
        if (_cubeData[_pressedCubeX, _pressedCubeY] == null)
        {
            if (BP) Debug.Log("Switch   pressed cube null");
            OutputLog("Switch   pressed cube null");
            return;
        }
        if (_cubeData[xCo, yCo] == null)
        {
            if (BP) Debug.Log("Switch   cube null");
            OutputLog("Switch   cube null");
            return;
        }
        // A new player move resets the combo count and the reinit attempts.
        matchCombo = 0;
        reinitTryTimes = 0;
        _switching = true;
        _switchingPass = false;
        _switchingCube1X = _pressedCubeX;
        _switchingCube1Y = _pressedCubeY;
        _switchingCube2X = xCo;
        _switchingCube2Y = yCo;
        _switchingCount = 0;
        gameCube = _cubeData[_pressedCubeX, _pressedCubeY].GetComponent(typeof(GameCube)) as GameCube;
        gameCube.SetGameCoordinate(xCo, yCo);
        gameCube.StartMoveSwitch();
        _data[_pressedCubeX, _pressedCubeY] = -2;
        gameCube = _cubeData[xCo, yCo].GetComponent(typeof(GameCube)) as GameCube;
        gameCube.SetGameCoordinate(_pressedCubeX, _pressedCubeY);
        gameCube.StartMoveSwitch();
        _data[xCo, yCo] = -2;
    }
    #endregion

    private void DestroyGameBackground()
    {
        // The tile panel is hidden only when _background1Panel exists.
        if (_background1Panel != null)
        {
            _background1Panel.gameObject.SetActive(false);
            _backgroundTilePanel.gameObject.SetActive(false);
        }
        // The four hint and label children named below survive. Unity defers Destroy to the end of
        // the frame, so childCount and the child indices stay stable during this loop.
        int c = _backgroundPanel.transform.childCount;
        for (int i = 0; i < c; i++)
        {
            if (_backgroundPanel.transform.GetChild(i).name.Equals("NOTHint"))
            {
                continue;
            }
            if (_backgroundPanel.transform.GetChild(i).name.Equals("NOTHintDrag"))
            {
                continue;
            }
            if (_backgroundPanel.transform.GetChild(i).name.Equals("NOTLabel"))
            {
                continue;
            }
            if (_backgroundPanel.transform.GetChild(i).name.Equals("NOTLabelBg"))
            {
                continue;
            }
            Destroy(_backgroundPanel.transform.GetChild(i).gameObject);
        }

        DestroyGameTileBackground();
    }

    /// <summary>
    /// Acts only on cells inside both the board and the visible 9-row window. An empty cell that
    /// has a blank background is turned to gold instead.
    /// </summary>
    void DestroyCubeEx(int xCo, int yCo, GameCube lastEggScript, int delayFrames = 0)
    {
        if (xCo < 0 || xCo >= row)
        {
            return;
        }
        if (yCo < 0 || yCo >= colum)
        {
            return;
        }
        if (xCo < _currentWindowStartRow || xCo >= _currentWindowStartRow + 9)
        {
            return;
        }
        if (_cubeData[xCo, yCo] == null)
        {
            if (StageManager.GetInstance().BackgroundBlockBlank(xCo, yCo))
            {
                StageManager.GetInstance().SetBackgroundGold(xCo, yCo);
            }
        }
        else
        {
            GameCube gameCube = _cubeData[xCo, yCo].GetComponent(typeof(GameCube)) as GameCube;
            if (gameCube.IsPowerCube())
            {
                
            }
            else
            {
                // Non-power cubes score 100 + 10 * scoreFactor, so scoreFactor 3 gives 130. Power
                // cubes keep whatever score they already have.
                gameCube.FruitScore = 100 + 10 * scoreFactor;
            }
            gameCube.LastEggScript = lastEggScript;
            gameCube.DestroyMe(delayFrames, true);
        }
    }

    /// <summary>
    /// Measures the same-type run through this cell in both directions. spanh runs along the row
    /// index inside the window, and r1 is its lowest index. spanl runs along the column index, and
    /// r2 is its lowest index. For example, with matches at rows 3, 4 and 6 around row 5, r1 = 3,
    /// spanh = 4 and the far end is r1 + spanh - 1 = 6.
    /// </summary>
    int DestroyCubeByMatch(int xCo, int yCo, int delayFrames, GameCube lastScript, bool rowMatch, bool crossed = false)
    {
        int stoneNum = 0;
        if (xCo < 0 || xCo >= row)
        {
            return 0;
        }
        if (yCo < 0 || yCo >= colum)
        {
            return 0;
        }
        if (xCo < _currentWindowStartRow || xCo >= _currentWindowStartRow + 9)
        {
            return 0;
        }
        int h = 1;
        int r1, r2, r3;
        r1 = xCo;
        for (r3 = xCo - 1; r3 >= _currentWindowStartRow; r3--)
        {
            if (IsCubeOfType(r3, yCo, _data[xCo, yCo]))
            {
                h++;
                r1 = r3;
            }
            else
            {
                // Pushing r3 past the loop bound stops the scan at the first cell that does not
                // match.
                r3 = -1;
            }
        }
        r3 = xCo + 1;
        for (; r3 < _currentWindowStartRow + 9; r3++)
        {
            if (IsCubeOfType(r3, yCo, _data[xCo, yCo]))
            {
                h++;
            }
            else
            {
                r3 = 100;
            }
        }
        int spanh = h;
        h = 1;
        r2 = yCo;
        for (r3 = yCo - 1; r3 >= 0; r3--)
        {
            if(IsCubeOfType(xCo, r3, _data[xCo, yCo]))
            {
                h++;
                r2 = r3;
            }
            else
            {
                r3 = -1;
            }
        }
        r3 = yCo + 1;
        for (; r3 < colum; r3++)
        {
            if(IsCubeOfType(xCo, r3, _data[xCo, yCo]))
            {
                h++;
            }
            else
            {
                r3 = 100;
            }
        }
        int spanl = h;
        if (_cubeData[xCo, yCo] == null)
        {
            if (StageManager.GetInstance().BackgroundBlockBlank(xCo, yCo))
            {
                StageManager.GetInstance().SetBackgroundGold(xCo, yCo);
            }
        }
        else
        {
            GameCube gameCube = _cubeData[xCo, yCo].GetComponent(typeof(GameCube)) as GameCube;
            // Only cube types up to 7 that the stage gathers report their OutputNum; every other
            // case returns 0.
            if (gameCube.GetCubeType() <= 7 && StageManager.GetInstance().IsCubeTypeInGather(gameCube.GetCubeType()))
            {
                stoneNum = gameCube.OutputNum;
            }
            if (gameCube.IsPowerCube())
            {
                
            }
            else
            {
                gameCube.FruitScore = 100 + 10 * scoreFactor;
            }
            gameCube.LastEggScript = lastScript;

            // This fires only when the cube was already marked by a match in the other direction
            // and not yet by both. A crossing row and column match therefore invokes king power
            // pieces at the four ends of the two runs, once.
            if ((rowMatch && gameCube.MatchColumFlag) || (!rowMatch && gameCube.MatchRowFlag))
            {
                if (!crossed)
                {
                    if (!gameCube.MatchRowFlag || !gameCube.MatchColumFlag)
                    {
                        InvokeKingPowerPieceAt(r1, yCo, 2);
                        InvokeKingPowerPieceAt(r1 + spanh - 1, yCo, 1);
                        InvokeKingPowerPieceAt(xCo, r2, 3);
                        InvokeKingPowerPieceAt(xCo, r2 + spanl - 1, 4);
                        MusicManager.GetInstance().PlaySE(48, 100, 4);
                    }
                }
            }

            // The flag is set only after the check above, so the first direction just marks the
            // cube and the second one triggers. A crossed call neither triggers nor marks.
            if (!crossed)
            {
                if (rowMatch)
                {
                    gameCube.MatchRowFlag = true;

                }
                else
                {
                    gameCube.MatchColumFlag = true;

                }

            }
            gameCube.DestroyMeNormal(delayFrames);
        }
        return stoneNum;
    }


    void DestroyCube(int xCo, int yCo, int delayFrames = 0)
    {
        if (xCo < 0 || xCo >= row)
        {
            return;
        }
        if (yCo < 0 || yCo >= colum)
        {
            return;
        }
        if (xCo < _currentWindowStartRow || xCo >= _currentWindowStartRow + 9)
        {
            return;
        }
        if (_cubeData[xCo, yCo] == null)
        {
            if (StageManager.GetInstance().BackgroundBlockBlank(xCo, yCo))
            {
                StageManager.GetInstance().SetBackgroundGold(xCo, yCo);
            }
        }
        else
        {
            GameCube gameCube = _cubeData[xCo, yCo].GetComponent(typeof(GameCube)) as GameCube;
            if (gameCube.IsPowerCube())
            {
                
            }
            else
            {
                gameCube.FruitScore = 100 + 10 * scoreFactor;
            }
            gameCube.DestroyMe(delayFrames, true);
        }
    }

    /// <summary>
    /// Same test as IsCubeOfType, except that eggs already being destroyed still count.
    /// </summary>
    bool IsCubeOfTypeExDestroying(int xCo, int yCo, int type)
    {
        if (xCo < 0 || xCo >= row)
        {
            return false;
        }
        if (yCo < 0 || yCo >= colum)
        {
            return false;
        }
        if (cubesScriptReflection[xCo, yCo] == null)
        {
            return false;
        }
        if (cubesTypeReflection[xCo, yCo] <= 0)
        {
            return false;
        }
        if (cubesScriptReflection[xCo, yCo].IsMoving())
        {
            return false;
        }
        if (cubesScriptReflection[xCo, yCo].IsPowerSuperBomb())
        {
            return false;
        }
        if (cubesScriptReflection[xCo, yCo].IsMusked())
        {
            return false;
        }
        return _data[xCo, yCo] == type || cubesScriptReflection[xCo, yCo].IsBombOfCubeType(type);
    }

    /// <summary>
    /// Reads the reflection arrays rather than _cubeData. Moving cubes, super bombs, eggs that are
    /// already being destroyed, and masked cubes never count. A bomb of the same colour counts as a
    /// match.
    /// </summary>
    bool IsCubeOfType(int xCo, int yCo, int type)
    {
        if (xCo < 0 || xCo >= row)
        {
            return false;
        }
        if (yCo < 0 || yCo >= colum)
        {
            return false;
        }
        if (cubesScriptReflection[xCo, yCo] == null)
        {
            return false;
        }
        if (cubesTypeReflection[xCo, yCo] <= 0)
        {
            return false;
        }
        if (cubesScriptReflection[xCo, yCo].IsMoving())
        {
            return false;
        }
        if (cubesScriptReflection[xCo, yCo].IsPowerSuperBomb())
        {
            return false;
        }
        if (cubesScriptReflection[xCo, yCo].IsEggCube() && cubesScriptReflection[xCo, yCo].IsDestroying())
        {
            return false;
        }
        if (cubesScriptReflection[xCo, yCo].IsMusked())
        {
            return false;
        }
        return _data[xCo, yCo] == type || cubesScriptReflection[xCo, yCo].IsBombOfCubeType(type);
    }

    bool IsTrappedCube(int xCo, int yCo)
    {
        if (xCo < 0 || xCo >= row)
        {
            return false;
        }
        if (yCo < 0 || yCo >= colum)
        {
            return false;
        }
        if (_cubeData[xCo, yCo] == null)
        {
            return false;
        }

        GameCube cubeScript = _cubeData[xCo, yCo].GetComponent(typeof(GameCube)) as GameCube;
        if (cubeScript.Trapped)
        {
            return true;
        }
        return false;
    }

    string GetCubeTypeStringEx(int xCo, int yCo)
    {
        if (_cubeData[xCo, yCo] == null)
        {
            return "F";
        }
        GameCube gameCube = _cubeData[xCo, yCo].GetComponent(typeof(GameCube)) as GameCube;
        return gameCube.GetCubeType().ToString();
    }

    /// <summary>
    /// Debug text of the form "data:cube type:reflected type", with F when the cell has no cube
    /// object.
    /// </summary>
    public string GetCubeType(int x, int y)
    {
        return _data[x, y].ToString() + ":" + GetCubeTypeStringEx(x, y) + ":" + cubesTypeReflection[x,y];
    }

    public bool HasCubeObject(int x, int y)
    {
        return cubesScriptReflection[x, y] != null;
    }

    #region Logic

    /// <summary>
    /// Walks the window from its bottom row upward, like the two methods below.
    /// </summary>
    public void ResetAllCubesPowerTipsFlag()
    {
        for (int i = _currentWindowStartRow + 9 - 1; i >= _currentWindowStartRow; i--)
        {
            for (int j = 0; j < colum; j++)
            {
                if (_cubeData[i, j] == null)
                {
                    continue;
                }
                GameCube gameCube = _cubeData[i, j].GetComponent(typeof(GameCube)) as GameCube;

                gameCube.PowerTipsFlag = false;
                gameCube.PowerTipsTargetCube = null;

            }
        }
    }

    public void HideAllCubesPowerTips()
    {
        for (int i = _currentWindowStartRow + 9 - 1; i >= _currentWindowStartRow; i--)
        {
            for (int j = 0; j < colum; j++)
            {
                if (_cubeData[i, j] == null)
                {
                    continue;
                }
                GameCube gameCube = _cubeData[i, j].GetComponent(typeof(GameCube)) as GameCube;

                gameCube.HidePowerTips();

            }
        }
    }

    /// <summary>
    /// Tips are reset first, so links from the last pass do not carry over. Only cube types up to 6
    /// take part. A cube already linked to a target shows that target's tip type, so a whole group
    /// shares one tip.
    /// </summary>
    public void UpdateAllCubesPowerTips()
    {
        ResetAllCubesPowerTipsFlag();
        for (int i = _currentWindowStartRow + 9 - 1; i >= _currentWindowStartRow; i--)
        {
            for (int j = 0; j < colum; j++)
            {
                if (_cubeData[i, j] == null)
                {
                    continue;
                }
                GameCube gameCube = _cubeData[i, j].GetComponent(typeof(GameCube)) as GameCube;
                if (gameCube.GetCubeType() >6)
                {
                    continue;
                }

                if (gameCube.PowerTipsTargetCube != null)
                {
                    gameCube.PowerTipsFlag = true;
                    if (gameCube.PowerTipsTargetCube.PowerTipsType > 0)
                    {
                        gameCube.ShowPowerTips(gameCube.PowerTipsTargetCube.PowerTipsType);
                    }
                    else
                    {
                        gameCube.HidePowerTips();
                    }
                    
                }
                else
                {
                    // Same stage thresholds as DoElimination, mapped to tip ids: 6 for at least
                    // 11, 5 for at least 9, 1 for at least 7, and 3 or 2 at random for at least 5.
                    int blocksTotalNum = CheckPowerTips(i, j, _data[i, j], gameCube);
                    gameCube.PowerTipsTargetBlockNum = blocksTotalNum;
                    if (blocksTotalNum >= 11 && UserManager.GetInstance().Stage >= 5)
                    {
                        gameCube.PowerTipsFlag = true;
                        gameCube.ShowPowerTips(6);
                    }
                    else if (blocksTotalNum >= 9 && UserManager.GetInstance().Stage >= 4)
                    {
                        gameCube.PowerTipsFlag = true;
                        gameCube.ShowPowerTips(5);
                    }
                    else if (blocksTotalNum >= 7 && UserManager.GetInstance().Stage >= 3)
                    {
                        gameCube.PowerTipsFlag = true;
                        gameCube.ShowPowerTips(1);
                    }
                    else if (blocksTotalNum >= 5 && UserManager.GetInstance().Stage >= 2)
                    {
                        if (Random.Range(1, 3) == 1){
                            gameCube.PowerTipsFlag = true;
                            gameCube.ShowPowerTips(3);
                        }
                        else{
                            gameCube.PowerTipsFlag = true;
                            gameCube.ShowPowerTips(2);
                        }
                    }
                    else
                    {
                        gameCube.PowerTipsFlag = true;
                        gameCube.HidePowerTips();
                    }
                }                
            }
        }
    }
    #endregion

}
