/*
 * Runs a match-three board inside a Unity scene. GameStart lays the stage from StageManager into
 * two parallel grids: _data holds the types and _cubeData the cube objects. Each Update first
 * snapshots both grids into the reflection arrays, then, once nothing moves or clears, advances
 * one phase per frame: falling, clearing runs, collecting diamonds, and finally the end-of-move
 * check. Input arrives through NotifyCubePress and NotifyCubeDragged, which start Switch; the two
 * travelling pieces report back through NotifyCubeSwitchArrived, which either keeps the swap as a
 * move and clears its groups or sends the pieces back. Flood fills mark groups through
 * GameCube.Focus for DoElimination and the hints, while the matching helpers read the per-frame
 * snapshot, so they see the board as the frame began.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public partial class GameEngine : MonoBehaviour { 
    public const int GAME_STATE_INIT = 0;
    public const int GAME_STATE_PLAYING = 1;
    /// <summary>
    /// The power a group of five or six can yield; DoElimination may instead yield the value one
    /// below it, chosen by a coin flip.
    /// </summary>
    const int BLOCKS_POWER_COLUM = GameCube.POWER_TYPE_COLUM;
    /// <summary>
    /// Base power for groups of seven or more; DoElimination adds 1 or 2 to it for groups of eleven
    /// and nine. Example: a group of 9 at Stage 4 yields BLOCKS_POWER_BOMB3 + 2.
    /// </summary>
    const int BLOCKS_POWER_BOMB3 = GameCube.POWER_TYPE_WRAP;
    // Frames between two sweeps of the diamond tips.
    const int DIMAOND_TIPS_FRAME_GAP_TOTAL = 40;
    const int OUTPUT_LOG_BUFFER_LEN = 4096;
    // Auto test scores of a move.
    const int MOVE_SCORE_FORM_SUPER = 1000;
    const int MOVE_SCORE_SUPER_POWER_SUPER_POWER = 10000;
    const int MOVE_SCORE_SUPER_POWER_AND_BUTTERFLY = 3500;
    const int MOVE_SCORE_SUPER_POWER_AND_BALL = 300;
    const int MOVE_SCORE_NON_NORMAL_TARGET_WINDMILL_MATCH = 120;
    const int MOVE_SCORE_NON_NORMAL_TARGET_WINDMILL_NOT_MATCH = 20;
    const int MOVE_SCORE_NON_NORMAL_TARGET_PAN_MATCH = 100;
    const int MOVE_SCORE_NON_NORMAL_TARGET_FOAM_MATCH = 100;
    // Units a second that the view slides at the start.
    const float VIEW_WINDOW_SLIDE_SPEED = 400;
    // Seconds an untouched board waits before the hint shows.
    const float HINT_IDLE_TIME = 5;
    /// <summary>
    /// Caps how many times CheckMoveEnd re-rolls the colours while looking for a move; Switch and
    /// GameStart reset the count.
    /// </summary>
    const int REINIT_TRY_TIMES_MAX = 10;

    /// <summary>
    /// Set in Awake and returned by GetInstance, so only the most recently awoken GameEngine is
    /// reachable.
    /// </summary>
    static GameEngine _instance;

    // Filled by the scene.
    public GameObject cubePrefab;
    public GameObject cubeBackgroundPrefab;
    public GameObject cubePowerGenBulletPrefab;
    public GameObject gameVictoryParticlePrefab;
    public GameObject diamondTipsPrefab;
    public bool autoTest;
    public int autoTestStartLevel = 1;
    public int autoTestEndLevel = 1;
    public bool autoTestCaptureSnapshotFlag;
    public int tileBgType = 1;
    public bool displayTileBgBorder;
    public Color tileBorderColor = Color.white;
    /// <summary>
    /// Cell size in panel units; cube positions, scales and the view slide all scale by these two
    /// values.
    /// </summary>
    public int tileWidth = 80;
    public int tileHeight = 80;

    bool autoGenerateLevelData;

    UIPanel _gamePanel;
    UIPanel _backgroundPanel;
    UIPanel _backgroundTilePanel;
    UIPanel _background1Panel;
    UIPanel _powerPanel;
    GameObject _gameParticleObjs;

    /// <summary>
    /// Board size in cells, read from StageManager in GameStart; row indexes the first array
    /// dimension (x) and colum the second (y).
    /// </summary>
    int row;
    int colum;
    /// <summary>
    /// First row of the playable window; the window checks across the class accept rows from here
    /// to here + StageManager.WINDOW_ROWS - 1.
    /// </summary>
    int _currentWindowStartRow;
    // The cube's type per cell (its colour for colour and power cubes), 0 for none, -2 while
    // Switch's pieces travel.
    int[,] _data;
    /// <summary>
    /// Holds the same cells as _data; CreateCube, FallCubes, NotifyCubeSwitchArrived and RemoveCube
    /// update both grids together.
    /// </summary>
    GameObject[,] _cubeData;
    // The board as this frame began.
    GameCube[,] cubesScriptReflection;
    /// <summary>
    /// Copy of _data taken at the start of each Update, read by IsCubeOfType and its variants.
    /// </summary>
    int[,] cubesTypeReflection;
    GameObject[,] _backgroundBlockObjs;
    /// <summary>
    /// Frame objects that GameStart lays wherever the stage asks for a coloured frame.
    /// </summary>
    GameObject[,] _backgroundFrameColor;
    Vector3 _orignalPosition;

    /// <summary>
    /// GAME_STATE_INIT until SlideViewWindow reaches its target, then GAME_STATE_PLAYING.
    /// </summary>
    int _gameState;
    bool _gamePlaying;
    bool gameInitFinished;
    bool _viewWindowSlipping;
    float _viewWindowY;
    /// <summary>
    /// Once CheckMoveEnd sets either flag, input and Update's phases stop until GameStart clears
    /// it.
    /// </summary>
    bool _pendingGameLose;
    bool _pendingGameVictory;
    bool victoryAnimingFlag;
    bool _gamePendingV;
    /// <summary>
    /// Set after a kept move or a fall, clear or collect phase; Update runs CheckMoveEnd once the
    /// board is still and then lowers the flag.
    /// </summary>
    bool _pendingCheckFruitsMoveFlag;
    bool _pendingCheckIfCanSwitch;
    bool _waitingForNextStepFlag;
    /// <summary>
    /// Held true by DestroyingCubesStopCo while cubes are being destroyed or bullets fly; it blocks
    /// drags and Update's phases.
    /// </summary>
    bool destroyingCubesFlag;
    System.DateTime destroyingTime;
    /// <summary>
    /// matchCombo counts clear phases since the last Switch; ClearMatchedRuns copies it into
    /// scoreFactor, which scales each cleared cube's score.
    /// </summary>
    int matchCombo;
    int scoreFactor;
    int reinitTryTimes;
    float _idleTime;
    bool _hintShowing;

    /// <summary>
    /// -1 means no pressed cell; NotifyClickCube sets both values, and NotifyCubePress resets X
    /// before each press.
    /// </summary>
    int _pressedCubeX = -1;
    int _pressedCubeY = -1;
    /// <summary>
    /// True from Switch until the swap is kept or the return trip ends.
    /// </summary>
    bool _switching;
    /// <summary>
    /// True on the return trip started by ReSwitch, so the next pair of arrivals just ends the
    /// switch.
    /// </summary>
    bool _switchingPass;
    /// <summary>
    /// Counts how many of the two pieces have arrived; the swap is settled on the second arrival.
    /// </summary>
    int _switchingCount;
    int _switchingCube1X;
    int _switchingCube1Y;
    int _switchingCube2X;
    int _switchingCube2Y;

    int diamondTipsFrameIndex;
    int diamondTipsNum;
    UISprite[] diamondTipsSprites;

    /// <summary>
    /// Filled by GetAllPossibleMoves with MoveOV entries; UpdateIdleHint uses the first entry.
    /// </summary>
    ArrayList allPossibleMovesList = new ArrayList();
    int loopTime;
    int currentTestStage;
    FileInfo testResultFileInfo;
    FileInfo logResultFileInfo;
    StreamWriter testResultWriter;
    StreamWriter logResultWriter;
    string outputLogBufferString = string.Empty;

    #region 执行一步前的判断 

    // 是否有可动的方块
    public bool HaveMovableCubeColum(int c)
    {
        // True when any row of column c, across the whole board rather than the window, holds a
        // cube that IsMovableCube accepts.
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
        // A cube can fall only if it is in this cell now and was already there when the frame
        // began (its snapshot entry), and it is not fixed; off-board cells never fall.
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
        // A cell counts as empty when the stage marks no wall there and it holds no cube.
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
        // Only plain colour and power cubes pass: empty cells and fixed, diamond, enemy, piggy,
        // eggy, UFO and ball cubes all refuse a swap.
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

    bool IsMostLeftCube(GameCube cubeScript)
    {
        // Compares screen positions, not indices, with every other draggable cube in the same row,
        // and returns false as soon as one lies further left. When cubeScript is itself a diamond,
        // every other cube is skipped and the result is true.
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
        // Mirror of IsMostLeftCube: false as soon as another draggable cube in the row lies
        // further right.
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

    bool IsMostTopCube(GameCube cubeScript)
    {
        // Scans only the window rows of the cube's column; false as soon as another draggable cube
        // there sits higher, that is, has a larger local y, which grows with the row index.
        for (int i = _currentWindowStartRow; i < _currentWindowStartRow + StageManager.WINDOW_ROWS; i++)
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
        // As IsMostTopCube, but false as soon as another cube sits lower.
        for (int i = _currentWindowStartRow; i < _currentWindowStartRow + StageManager.WINDOW_ROWS; i++)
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
    public static GameEngine GetInstance()
    {
        return _instance;
    }

    public int CurrentWindowStartRow
    {
        get { return _currentWindowStartRow; }
    }

    public Vector3 GetCubePosition(int xCo, int yCo)
    {
        // The column maps to x and the row to y, each scaled by the tile size: with 80x80 tiles,
        // cell (2, 3) sits at (240, 160, 0).
        return new Vector3(yCo * tileWidth, xCo * tileHeight, 0);
    }

    bool Splashing
    {
        get { return BackgroundSplashSprite.GetInstance().IsSplashing(); }
    }

    public bool InState(int state)
    {
        return _gameState == state;
    }

    public bool GameTimePlaying()
    {
        // Both must hold: GameStart sets _gamePlaying before the view slide, while the state turns
        // to playing only when SlideViewWindow arrives.
        return _gamePlaying && _gameState == GAME_STATE_PLAYING;
    }

    public GameCube GetCubeScriptWithTarget(int xCo, int yCo)
    {
        // The single bounds-and-null gate that most helpers below rely on; any cell off the board
        // or without a cube yields null.
        if (xCo < 0 || xCo >= row || yCo < 0 || yCo >= colum || _cubeData[xCo, yCo] == null)
        {
            return null;
        }
        return _cubeData[xCo, yCo].GetComponent(typeof(GameCube)) as GameCube;
    }

    public bool HaveCubeWithTarget(int xCo, int yCo)
    {
        return GetCubeScriptWithTarget(xCo, yCo) != null;
    }

    public bool ISDestroying(int xCo, int yCo)
    {
        GameCube c = GetCubeScriptWithTarget(xCo, yCo);
        return c != null && c.IsDestroying();
    }

    public bool IsCubeChained(int xCo, int yCo)
    {
        GameCube c = GetCubeScriptWithTarget(xCo, yCo);
        return c != null && c.IsChained();
    }

    public bool IsCubeMushroom(int xCo, int yCo)
    {
        GameCube c = GetCubeScriptWithTarget(xCo, yCo);
        return c != null && c.IsMushroomCube();
    }

    public bool IsCubeFoam(int xCo, int yCo)
    {
        GameCube c = GetCubeScriptWithTarget(xCo, yCo);
        return c != null && c.IsFoamCube();
    }

    public bool IsCubeFoamFix(int xCo, int yCo)
    {
        GameCube c = GetCubeScriptWithTarget(xCo, yCo);
        return c != null && c.IsFoamFixCube();
    }

    public bool IsCubeHat(int xCo, int yCo)
    {
        GameCube c = GetCubeScriptWithTarget(xCo, yCo);
        return c != null && c.IsHatCube();
    }

    /// <summary>
    /// How many cubes on the board pass the test.
    /// </summary>
    int CountCubes(System.Predicate<GameCube> test)
    {
        // Each call scans the whole board, not only the window, so HaveMovingCubes and
        // HaveDestroyingCubes cost row × colum lookups on every Update.
        int num = 0;
        for (int i = 0; i < row; i++)
        {
            for (int j = 0; j < colum; j++)
            {
                GameCube c = GetCubeScriptWithTarget(i, j);
                if (c != null && test(c))
                {
                    num++;
                }
            }
        }
        return num;
    }

    public bool HaveMovingCubes()
    {
        return CountCubes(c => c.IsMoving()) > 0;
    }

    public bool HaveMuskMoving()
    {
        return CountCubes(c => c.IsMusked() && c.IsMoving()) > 0;
    }

    bool HaveDestroyingCubes()
    {
        return CountCubes(c => c.IsDestroying()) > 0;
    }

    public int GetBallNum()
    {
        return CountCubes(c => c.IsBallCube());
    }

    bool HaveFlyingBullets()
    {
        // DestroyCubePopStone parents its bullets to _gamePanel, so a scan of that panel's direct
        // children finds each bullet still alive.
        for (int i = 0; i < _gamePanel.transform.childCount; i++)
        {
            if (_gamePanel.transform.GetChild(i).GetComponent(typeof(CubePowerGenBulletScript)) != null)
            {
                return true;
            }
        }
        return false;
    }

    #endregion

    // 边框精灵检查
    public bool CheckFrameBorder(int xCo, int yCo, int direction)
    {
        // Direction codes as NotifyCubeDragged sends them: 1 and 2 read the right border of the
        // cell at y-1 and of this cell, 3 and 4 the bottom border of the cell at x+1 and of this
        // cell. A bottom border of cell x thus lies between x and x-1, and a right border of y
        // between y and y+1. Any of the five border kinds blocks the swap.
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

    public bool CheckFrameBorderRow(int r)
    {
        // True if any cell in row r, across all columns, has a right border of any kind.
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

    public bool CheckFrameBorderColum(int c)
    {
        // Only window rows are checked here, while CheckFrameBorderRow scans a whole row.
        for (int i = _currentWindowStartRow; i < _currentWindowStartRow + StageManager.WINDOW_ROWS; i++)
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
    void DestroyCubePopStone(int xCo, int yCo, int index, int resPower, GameCube clickedCubeScript)
    {
        // Reached for each focused cube except a clicked cube that is to become the power. When a
        // power is due, the cube first launches a half-transparent, tile-sized bullet at the
        // clicked cube, carrying resPower; either way the cube is then destroyed.
        GameCube gameCube = _cubeData[xCo, yCo].GetComponent(typeof(GameCube)) as GameCube;
        if (resPower > 0 && !gameCube.Equals(clickedCubeScript))
        {
            GameObject bullet = Instantiate(cubePowerGenBulletPrefab) as GameObject;
            bullet.transform.parent = _gamePanel.transform;
            bullet.transform.localPosition = gameCube.transform.localPosition;
            bullet.transform.localScale = new Vector3(tileWidth, tileHeight, 1.0f);
            UISprite sprite = bullet.GetComponent(typeof(UISprite)) as UISprite;
            sprite.alpha = 0.7f;
            CubePowerGenBulletScript script = bullet.GetComponent(typeof(CubePowerGenBulletScript)) as CubePowerGenBulletScript;
            script.TargetCubeScript = clickedCubeScript;
            script.PowerType = resPower;
        }
        gameCube.DestroyMeNormal(0);
    }

    public bool DoEliminationOneCube(int resPower, GameCube clickedCubeScript)
    {
        // Handles one focused cube per call and clears its Focus, so DoElimination can call it
        // until it returns false. The scan starts at the window's first row but runs on to the
        // board's last row.
        for (int i = _currentWindowStartRow; i <= row - 1; i++)
        {
            for (int j = 0; j < colum; j++)
            {
                if (_cubeData[i, j] != null)
                {
                    GameCube gameCube = _cubeData[i, j].GetComponent(typeof(GameCube)) as GameCube;
                    if (gameCube.Focus)
                    {
                        // With a power due, the clicked cube is kept and flagged to become the
                        // power; with none due it is destroyed like the rest.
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

        // Group size and the player's Stage choose the power, and the first test that passes wins:
        // 11+ at Stage 5 gives BOMB3 + 1, 9+ at Stage 4 gives BOMB3 + 2, 7+ at Stage 3 gives
        // BOMB3, and 5+ at Stage 2 gives COLUM or COLUM - 1; otherwise 0, meaning no power.
        // Example: 10 cubes at Stage 5 fail the first test and get BOMB3 + 2.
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
            // Unity's integer Random.Range excludes its maximum, so this yields 1 or 2 with even
            // odds.
            if (Random.Range(1, 3) == 1)
            {
                resPower = BLOCKS_POWER_COLUM - 1;
            }
            else
            {
                resPower = BLOCKS_POWER_COLUM;
            }
        }
        // Relies on each DoEliminationOneCube call clearing one Focus flag; once no focused cube
        // is left, the coroutine that raises destroyingCubesFlag starts.
        while (true)
        {
            if (DoEliminationOneCube(resPower, clickedCubeScript))
            {
            }
            else
            {
                destroyingTime = System.DateTime.Now;
                // The coroutine is started by name, so this string must match the method
                // DestroyingCubesStopCo.
                StartCoroutine("DestroyingCubesStopCo");
                break;
            }

        }

    }


    int CheckCanEliminate(int xCo, int yCo, int type)
    {
        // Flood fill over four neighbours inside the window, counting same-type cubes that are
        // neither power nor musked cubes. Focus marks the visited cubes so each is counted once,
        // and it also marks the group DoElimination will clear, so callers must clear Focus first,
        // as ClearGroup does. Example: an L of three reds returns 3.
        int num = 0;
        if (xCo < _currentWindowStartRow || xCo >= _currentWindowStartRow + StageManager.WINDOW_ROWS)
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

    int CheckHintCanEliminate(int xCo, int yCo, int type)
    {
        // Same flood fill as CheckCanEliminate, but over the whole board with musked cubes
        // included, and each counted cube shows its hint.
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
        // Whole-board type test on the live _data; it refuses musked cubes but, unlike
        // CubeOfType1, accepts power cubes.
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

    bool CubeOfType1(int xCo, int yCo, int type)
    {
        // Window-only variant that also refuses power cubes.
        if (xCo < _currentWindowStartRow || xCo >= _currentWindowStartRow + StageManager.WINDOW_ROWS)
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
    public bool NotifyClickCube(int xCo, int yCo, GameObject cube)
    {
        // Returns false on every path; its only effect is to record the pressed cell when every
        // gate passes, so a rejected press leaves the reset that NotifyCubePress made.
        if (_switching) return false;
        // Before the view slide ends, presses are still accepted while the training banner shows.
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

    public void ClearSelection()
    {
        // Clears Focus across the whole board, not only the window, so no earlier flood fill's
        // marks remain.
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
    public void NotifyCubePress(int xCo, int yCo, GameCube cubeScript, Vector3 position)
    {
        // Any press restarts the idle timer and hides a hint that is showing.
        _idleTime = 0;
        if (_hintShowing)
        {
            GameHint.GetInstance().Hide();
            _hintShowing = false;
        }
        // Cleared first so that a press the gates reject cannot leave an older cell for
        // NotifyCubeDragged to match; -1 never equals a row index.
        _pressedCubeX = -1;
        NotifyClickCube(xCo, yCo, cubeScript.gameObject);
    }

    /// <summary>
    /// A drag from the pressed cell swaps it with its neighbour in that direction: 1 = x+1,
    /// 2 = x-1, 3 = y-1, 4 = y+1.
    /// </summary>
    public void NotifyCubeDragged(int xCo, int yCo, int direction, GameObject cube)
    {
        // Only a drag that starts on the cell recorded at press time counts.
        if (xCo != _pressedCubeX || yCo != _pressedCubeY)
        {
            return;
        }
        // Ignored while pieces still move or clear.
        if (!gameInitFinished || _switching || _pendingCheckFruitsMoveFlag || destroyingCubesFlag || HaveMovingCubes() || HaveDestroyingCubes())
        {
            return;
        }
        int toX = xCo;
        int toY = yCo;
        int border;
        // Each drag direction picks the target cell and the CheckFrameBorder code of the border
        // between the two cells. Example: direction 1 targets (x+1, y) and checks the bottom
        // border of that target cell.
        switch (direction)
        {
            case 1:
                toX++;
                border = 3;
                break;
            case 2:
                toX--;
                border = 4;
                break;
            case 3:
                toY--;
                border = 1;
                break;
            case 4:
                toY++;
                border = 2;
                break;
            default:
                return;
        }
        // Both rows must lie in the window; columns need no check here, because IsMovableCube
        // refuses cells off the board.
        if (xCo < _currentWindowStartRow || xCo >= _currentWindowStartRow + StageManager.WINDOW_ROWS || toX < _currentWindowStartRow || toX >= _currentWindowStartRow + StageManager.WINDOW_ROWS)
        {
            return;
        }
        // A swap needs two movable cubes, neither of them chained.
        if (!IsMovableCube(xCo, yCo) || !IsMovableCube(toX, toY) || IsCubeChained(xCo, yCo) || IsCubeChained(toX, toY))
        {
            return;
        }
        if (CheckFrameBorder(xCo, yCo, border))
        {
            return;
        }
        // Switch reads the source cell from _pressedCubeX and _pressedCubeY.
        Switch(toX, toY);
    }

    /// <summary>
    /// Counts the pieces of a switch as they arrive. When both are in, the cells swap; a first trip
    /// that makes a line is a move, else the pieces go back.
    /// </summary>
    public void NotifyCubeSwitchArrived()
    {
        // Each of the two pieces calls this once it arrives; the first call only counts.
        _switchingCount++;
        if (_switchingCount < 2)
        {
            return;
        }
        // The objects swap in _cubeData only now, after both pieces have travelled; both _data
        // cells are then rewritten from the cubes' own types, replacing the -2 that Switch stored.
        GameObject cube1 = _cubeData[_switchingCube1X, _switchingCube1Y];
        _cubeData[_switchingCube1X, _switchingCube1Y] = _cubeData[_switchingCube2X, _switchingCube2Y];
        _cubeData[_switchingCube2X, _switchingCube2Y] = cube1;
        GameCube cubeScript1 = GetCubeScriptWithTarget(_switchingCube1X, _switchingCube1Y);
        GameCube cubeScript2 = GetCubeScriptWithTarget(_switchingCube2X, _switchingCube2Y);
        _data[_switchingCube1X, _switchingCube1Y] = cubeScript1.GetCubeType();
        _data[_switchingCube2X, _switchingCube2Y] = cubeScript2.GetCubeType();
        // A return trip ends here: the cells are back as they were and no move is spent.
        if (_switchingPass)
        {
            _switching = false;
            return;
        }
        // IsPossibleMove is asked, for each cell, about the type now in it and the partner cube.
        bool match1 = IsPossibleMove(_switchingCube1X, _switchingCube1Y, cubeScript1.GetCubeType(), cubeScript2);
        bool match2 = IsPossibleMove(_switchingCube2X, _switchingCube2Y, cubeScript2.GetCubeType(), cubeScript1);
        if (!match1 && !match2)
        {
            ReSwitch();
            return;
        }
        // A kept swap spends one move and flags the end-of-move check.
        _switching = false;
        _pendingCheckFruitsMoveFlag = true;
        StageManager.GetInstance().StageMoves--;
        // Two power cubes are both destroyed; a super bomb with any partner clears the partner's
        // colour; otherwise each cell that matched clears its own group.
        if (cubeScript1.IsPowerCube() && cubeScript2.IsPowerCube())
        {
            DestroyCube(_switchingCube1X, _switchingCube1Y);
            DestroyCube(_switchingCube2X, _switchingCube2Y);
        }
        else if (cubeScript1.IsPowerSuperBomb() || cubeScript2.IsPowerSuperBomb())
        {
            GameCube superScript = cubeScript1.IsPowerSuperBomb() ? cubeScript1 : cubeScript2;
            GameCube colourScript = cubeScript1.IsPowerSuperBomb() ? cubeScript2 : cubeScript1;
            // The super power is spent on its partner's colour.
            superScript.SetPowerType(0);
            DestroyCube(superScript.GetCOX(), superScript.GetCOY());
            InvokeCubePowerAt(colourScript.GetCOX(), colourScript.GetCOY(), GameCube.POWER_TYPE_SUPER_POWER, colourScript.GetCubeType());
        }
        else
        {
            // When both cells match, ClearGroup runs twice; each call clears Focus before its own
            // flood fill.
            if (match1)
            {
                ClearGroup(_switchingCube1X, _switchingCube1Y);
            }
            if (match2)
            {
                ClearGroup(_switchingCube2X, _switchingCube2Y);
            }
        }
    }

    /// <summary>
    /// A swapped cell that makes a line clears its whole group.
    /// </summary>
    void ClearGroup(int xCo, int yCo)
    {
        // ClearSelection must come first, or Focus left from an earlier fill would stop
        // CheckCanEliminate and add old cubes to this clear.
        ClearSelection();
        int num = CheckCanEliminate(xCo, yCo, _data[xCo, yCo]);
        DoElimination(num, GetCubeScriptWithTarget(xCo, yCo));
    }

    #endregion

    #region Switching
    void ReSwitch()
    {
        // Sends the two cubes back to the cells they came from; _switchingPass makes the next pair
        // of arrivals end the switch without checking again. While the pieces travel, their cells
        // hold -2 in _data, so no type test counts them.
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
        _data[_switchingCube1X, _switchingCube1Y] = -2;

        gameCube = _cubeData[_switchingCube2X, _switchingCube2Y].GetComponent(typeof(GameCube)) as GameCube;
        gameCube.SetGameCoordinate(_switchingCube1X, _switchingCube1Y);
        gameCube.StartMoveSwitch();
        _data[_switchingCube2X, _switchingCube2Y] = -2;
        ComboManager.GetInstance().Wrong();
    }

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
        // A new move resets the cascade counter and the number of re-roll attempts.
        matchCombo = 0;
        reinitTryTimes = 0;
        _switching = true;
        _switchingPass = false;
        // Cell 1 is the pressed cell and cell 2 the drag target; NotifyCubeSwitchArrived and
        // ReSwitch read these four values.
        _switchingCube1X = _pressedCubeX;
        _switchingCube1Y = _pressedCubeY;
        _switchingCube2X = xCo;
        _switchingCube2Y = yCo;
        _switchingCount = 0;
        gameCube = _cubeData[_pressedCubeX, _pressedCubeY].GetComponent(typeof(GameCube)) as GameCube;
        gameCube.SetGameCoordinate(xCo, yCo);
        gameCube.StartMoveSwitch();
        // -2 keeps the cell out of every type test while its piece is in flight.
        _data[_pressedCubeX, _pressedCubeY] = -2;
        gameCube = _cubeData[xCo, yCo].GetComponent(typeof(GameCube)) as GameCube;
        gameCube.SetGameCoordinate(_pressedCubeX, _pressedCubeY);
        gameCube.StartMoveSwitch();
        _data[xCo, yCo] = -2;
    }
    #endregion

    private void DestroyGameBackground()
    {
        if (_background1Panel != null)
        {
            _background1Panel.gameObject.SetActive(false);
            _backgroundTilePanel.gameObject.SetActive(false);
        }
        // Keeps the four hint and label children by name and destroys the rest. Unity's Destroy
        // takes effect at the end of the frame, so childCount and the child indices stay valid
        // through this loop.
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

    void DestroyCubeEx(int xCo, int yCo, GameCube lastEggScript, int delayFrames = 0)
    {
        // Acts only inside the window. An empty cell with a blank background turns gold; a cube
        // gets its score (unless it is a power cube) and the egg script passed in, then DestroyMe
        // runs.
        if (xCo < 0 || xCo >= row)
        {
            return;
        }
        if (yCo < 0 || yCo >= colum)
        {
            return;
        }
        if (xCo < _currentWindowStartRow || xCo >= _currentWindowStartRow + StageManager.WINDOW_ROWS)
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
                // The score grows through a cascade: 100 plus 10 per step, so a cube cleared in
                // the second clear phase after a move scores 120.
                gameCube.FruitScore = 100 + 10 * scoreFactor;
            }
            gameCube.LastEggScript = lastEggScript;
            gameCube.DestroyMe(delayFrames, true);
        }
    }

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
        if (xCo < _currentWindowStartRow || xCo >= _currentWindowStartRow + StageManager.WINDOW_ROWS)
        {
            return 0;
        }
        // Measures, from the frame's snapshot and within the window, the vertical run through the
        // cell (length spanh, lowest row r1) and the horizontal run (length spanl, lowest column
        // r2). A failing neighbour sets r3 to -1 or 100 to end its loop.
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
                r3 = -1;
            }
        }
        r3 = xCo + 1;
        for (; r3 < _currentWindowStartRow + StageManager.WINDOW_ROWS; r3++)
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
            // Only colour cubes whose type the stage gathers report their OutputNum as the return
            // value.
            if (gameCube.GetCubeType() <= (int)GameWorld.CubeType.CUBE_7 && StageManager.GetInstance().IsCubeTypeInGather(gameCube.GetCubeType()))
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

            // A cube reached first by one run and now by the other is a cross; the two flags
            // record which runs have already taken it. Example: a cube at (5, 3) in a horizontal
            // run over columns 2 to 4 and a vertical run over rows 4 to 6 first gets MatchRowFlag.
            // The vertical call then fires pieces from (4, 3) toward lower rows, from (6, 3)
            // toward higher rows, and from (5, 2) and (5, 4) outward along the row.
            if ((rowMatch && gameCube.MatchColumFlag) || (!rowMatch && gameCube.MatchRowFlag))
            {
                if (!crossed)
                {
                    // This test stops a cube that already carries both flags from firing again.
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
        // Same as DestroyCubeEx without setting LastEggScript. Outside the window nothing happens,
        // which is why the power loops over the whole board still clear only window cells.
        if (xCo < 0 || xCo >= row)
        {
            return;
        }
        if (yCo < 0 || yCo >= colum)
        {
            return;
        }
        if (xCo < _currentWindowStartRow || xCo >= _currentWindowStartRow + StageManager.WINDOW_ROWS)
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

    bool IsCubeOfTypeExDestroying(int xCo, int yCo, int type)
    {
        // Like IsCubeOfType but with no egg test, and also true for a cube whose IsBombOfCubeType
        // accepts the type.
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

    bool IsCubeOfType(int xCo, int yCo, int type)
    {
        // Presence, a positive type and the cube's state come from the snapshot taken at the start
        // of Update, so a cube placed later in the same frame does not count. Moving cubes, super
        // bombs, musked cubes and eggs being destroyed never match.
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
        // _data alone: a power cube keeps its colour there, and GetAllPossibleMoves writes the
        // swapped type into a cell whose reflection still holds the cube moved out.
        return _data[xCo, yCo] == type;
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
            // F marks a cell with no cube object.
            return "F";
        }
        GameCube gameCube = _cubeData[xCo, yCo].GetComponent(typeof(GameCube)) as GameCube;
        return gameCube.GetCubeType().ToString();
    }

    public string GetCubeType(int x, int y)
    {
        // A string of the cell's three views joined by colons: live _data, the cube's own type and
        // the snapshot type; for example "3:3:3".
        return _data[x, y].ToString() + ":" + GetCubeTypeStringEx(x, y) + ":" + cubesTypeReflection[x,y];
    }

    public bool HasCubeObject(int x, int y)
    {
        // Reads the snapshot, so the answer reflects the board as the frame began.
        return cubesScriptReflection[x, y] != null;
    }

    #region Logic

    public void ResetAllCubesPowerTipsFlag()
    {
        // Covers window rows only, walking from the highest index down.
        for (int i = _currentWindowStartRow + StageManager.WINDOW_ROWS - 1; i >= _currentWindowStartRow; i--)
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
        for (int i = _currentWindowStartRow + StageManager.WINDOW_ROWS - 1; i >= _currentWindowStartRow; i--)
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

    public void UpdateAllCubesPowerTips()
    {
        // Tips are rebuilt from scratch each time. The reset clears every target link, so a
        // non-null PowerTipsTargetCube below was set during this same pass.
        ResetAllCubesPowerTipsFlag();
        for (int i = _currentWindowStartRow + StageManager.WINDOW_ROWS - 1; i >= _currentWindowStartRow; i--)
        {
            for (int j = 0; j < colum; j++)
            {
                if (_cubeData[i, j] == null)
                {
                    continue;
                }
                GameCube gameCube = _cubeData[i, j].GetComponent(typeof(GameCube)) as GameCube;
                // Types above 6 get no tips.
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
                    // The thresholds mirror DoElimination's but map to tip codes 6, 5 and 1, or 3
                    // or 2 for five or six cubes. That coin flip is rolled here on its own, apart
                    // from the roll DoElimination makes on the actual clear.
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
    void Awake()
    {
        // Awake runs before any Start in the scene, so GetInstance works in other objects' Start
        // methods.
        _instance = this;
    }

    void Start()
    {
        // The panels are found by child name, so the scene must keep these five names.
        _gamePanel = transform.Find("GamePanel").GetComponent(typeof(UIPanel)) as UIPanel;
        _backgroundPanel = transform.Find("BackgroundPanel").GetComponent(typeof(UIPanel)) as UIPanel;
        _backgroundTilePanel = transform.Find("BackgroundTilePanel").GetComponent(typeof(UIPanel)) as UIPanel;
        _background1Panel = transform.Find("Background1Panel").GetComponent(typeof(UIPanel)) as UIPanel;
        _powerPanel = transform.Find("PowerPanel").GetComponent(typeof(UIPanel)) as UIPanel;
        // The victory particles go to the game view.
        _gameParticleObjs = GameView.GetInstance().gameObject;
    }

    void Update()
    {
        // Nothing runs before GameStart allocates the grids.
        if (!_gamePlaying)
        {
            return;
        }
        // The snapshot must be taken first each frame, because every IsCubeOfType call in this
        // frame reads it.
        for (int i = 0; i < row; i++)
        {
            for (int j = 0; j < colum; j++)
            {
                cubesScriptReflection[i, j] = GetCubeScriptWithTarget(i, j);
                cubesTypeReflection[i, j] = _data[i, j];
            }
        }
        UpdateGameDiamondTipsShadow();
        // During the opening slide only the view moves.
        if (_viewWindowSlipping)
        {
            SlideViewWindow();
            return;
        }
        if (!gameInitFinished || _pendingGameLose || _pendingGameVictory)
        {
            return;
        }
        // Any animation or pending switch keeps the idle timer at zero and pauses the phases
        // below.
        if (_switching || destroyingCubesFlag || HaveMovingCubes() || HaveDestroyingCubes())
        {
            _idleTime = 0;
            return;
        }
        // The board is still: fill it, clear the runs that stand, collect the diamonds.
        if (FallCubes() || ClearMatchedRuns() || CollectDiamonds())
        {
            // Reached when a phase started something. Because || stops at the first true, runs are
            // cleared only once nothing falls, and diamonds are collected only once no run stands;
            // the end-of-move check waits until all three are quiet.
            _pendingCheckFruitsMoveFlag = true;
            _idleTime = 0;
            return;
        }
        // CheckMoveEnd runs once each time the board settles, not on every still frame.
        if (_pendingCheckFruitsMoveFlag)
        {
            _pendingCheckFruitsMoveFlag = false;
            CheckMoveEnd();
        }
        else if (!AutoTest)
        {
            UpdateIdleHint();
        }
    }

    /// <summary>
    /// Lays the stage that StageManager holds and starts play.
    /// </summary>
    public void GameStart()
    {
        StageManager stage = StageManager.GetInstance();
        // Resets every per-game flag so that a replay starts from the same state as the first
        // game.
        _gameState = GAME_STATE_INIT;
        gameInitFinished = false;
        _viewWindowSlipping = false;
        _pendingGameLose = false;
        _pendingGameVictory = false;
        victoryAnimingFlag = false;
        _pendingCheckFruitsMoveFlag = false;
        _pendingCheckIfCanSwitch = false;
        _switching = false;
        destroyingCubesFlag = false;
        _hintShowing = false;
        _idleTime = 0;
        _pressedCubeX = -1;
        matchCombo = 0;
        scoreFactor = 0;
        reinitTryTimes = 0;
        // The grid sizes come from the stage, so the arrays are reallocated for each game.
        row = stage.GetRowNum();
        colum = stage.GetColumNum();
        _currentWindowStartRow = stage.GetStartRow();
        _data = new int[row, colum];
        _cubeData = new GameObject[row, colum];
        cubesScriptReflection = new GameCube[row, colum];
        cubesTypeReflection = new int[row, colum];
        _backgroundBlockObjs = new GameObject[row, colum];
        _backgroundFrameColor = new GameObject[row, colum];
        // Fixed cubes first, so that the random ones can avoid lines with them.
        for (int i = 0; i < row; i++)
        {
            for (int j = 0; j < colum; j++)
            {
                if (stage.GetCubeType(i, j) > 0)
                {
                    CreateCube(i, j, stage.GetCubeType(i, j), stage.GetCubeColour(i, j), stage.GetCubePower(i, j), stage.GetCubeCovers(i, j));
                }
            }
        }
        for (int i = 0; i < row; i++)
        {
            for (int j = 0; j < colum; j++)
            {
                // Colours are rolled in row order, so RollColour sees only fixed cubes and the
                // colours rolled before this cell.
                if (stage.GetCubeType(i, j) == 0)
                {
                    int colour = RollColour(i, j);
                    CreateCube(i, j, colour, colour, 0, "");
                }
            }
        }
        _background1Panel.gameObject.SetActive(true);
        _backgroundTilePanel.gameObject.SetActive(true);
        GenerateGameTileBackground();
        GamePostInit();
        for (int i = 0; i < row; i++)
        {
            for (int j = 0; j < colum; j++)
            {
                if (stage.BackgroundFrameColor(i, j))
                {
                    GameObject frame = Instantiate(cubeBackgroundPrefab) as GameObject;
                    frame.transform.parent = _backgroundPanel.transform;
                    frame.transform.localScale = new Vector3(tileWidth, tileHeight, 1);
                    frame.transform.localPosition = GetCubePosition(i, j);
                    frame.name = "FrameColor";
                    UISprite sprite = frame.GetComponent(typeof(UISprite)) as UISprite;
                    sprite.spriteName = "FrameColor";
                    _backgroundFrameColor[i, j] = frame;
                }
            }
        }
        GenerateGameDiamondTipsShadow();
        // Update takes frames from here on, though input stays off until the view slide ends.
        _gamePlaying = true;
        // A training stage waits for its banner, since CheckStartupViewWindowMove returns early
        // while the banner shows.
        if (stage.IsTrainingStage())
        {
            MessageWindow.GetInstance().ShowTrainingBanner();
        }
        else
        {
            CheckStartupViewWindowMove();
        }
    }

    public void GameDestroy()
    {
        // Stops Update first, then destroys every cube and zeroes _data; the reflection arrays
        // keep their contents until the next GameStart reallocates them.
        _gamePlaying = false;
        gameInitFinished = false;
        for (int i = 0; i < row; i++)
        {
            for (int j = 0; j < colum; j++)
            {
                if (_cubeData[i, j] != null)
                {
                    Destroy(_cubeData[i, j]);
                }
                _cubeData[i, j] = null;
                _data[i, j] = 0;
            }
        }
        DestroyGameBackground();
        HideGameBackgroundParticle();
        GameHint.GetInstance().Hide();
        _hintShowing = false;
    }

    /// <summary>
    /// Waits while the training banner shows; then the view slides from the board's top down to
    /// the play window, and play begins.
    /// </summary>
    public void CheckStartupViewWindowMove()
    {
        if (MessageWindow.GetInstance().IsShowTrainingBanner())
        {
            return;
        }
        // The view starts at the board's far end: for a board three rows taller than the window,
        // with 80-unit tiles, at -240.
        _viewWindowY = -(row - StageManager.WINDOW_ROWS) * tileHeight;
        _viewWindowSlipping = true;
        SlideViewWindow();
    }

    void SlideViewWindow()
    {
        // Moves up by VIEW_WINDOW_SLIDE_SPEED units per second, capped at the window's own offset;
        // a board no taller than the window jumps there at once. Example: the slide from -240 to a
        // target of 0 takes 0.6 seconds.
        float target = -_currentWindowStartRow * tileHeight;
        _viewWindowY = row <= StageManager.WINDOW_ROWS ? target : System.Math.Min(_viewWindowY + VIEW_WINDOW_SLIDE_SPEED * Time.deltaTime, target);
        SetViewWindowByY(_viewWindowY);
        // Arrival opens input and flags a move check, so once the board is still, Update runs
        // CheckMoveEnd and builds the move list.
        if (_viewWindowY >= target)
        {
            _viewWindowSlipping = false;
            gameInitFinished = true;
            _gameState = GAME_STATE_PLAYING;
            _pendingCheckFruitsMoveFlag = true;
        }
    }

    GameCube CreateCube(int xCo, int yCo, int type, int colour, int power, string covers)
    {
        // Places the cube at its cell and writes both grids; callers that want it elsewhere, such
        // as FallCubes, move it afterwards.
        GameObject cube = Instantiate(cubePrefab) as GameObject;
        cube.transform.parent = _gamePanel.transform;
        cube.transform.localPosition = GetCubePosition(xCo, yCo);
        cube.transform.localScale = new Vector3(tileWidth, tileHeight, 1);
        GameCube cubeScript = cube.GetComponent(typeof(GameCube)) as GameCube;
        cubeScript.SetCube(type, colour, power, covers);
        cubeScript.SetGameCoordinate(xCo, yCo);
        _cubeData[xCo, yCo] = cube;
        _data[xCo, yCo] = type;
        return cubeScript;
    }

    /// <summary>
    /// A random colour that makes no line of three at this cell with the cubes laid so far.
    /// </summary>
    int RollColour(int xCo, int yCo)
    {
        // Integer Random.Range excludes its maximum, so colours run from 1 to the stage's colour
        // count. After 20 failed tries the last roll is kept, even if it makes a line.
        int colours = StageManager.GetInstance().GetColourNum();
        int colour = Random.Range(1, colours + 1);
        for (int tries = 0; tries < 20 && MakesLine(xCo, yCo, colour); tries++)
        {
            colour = Random.Range(1, colours + 1);
        }
        return colour;
    }

    bool MakesLine(int xCo, int yCo, int type)
    {
        // Two same-type neighbours on one axis, both on one side or split across both, make a line
        // of three with this cell. Cells not yet laid hold 0 and never match a colour.
        return RunLength(xCo, yCo, 1, 0, type) + RunLength(xCo, yCo, -1, 0, type) >= 2
            || RunLength(xCo, yCo, 0, 1, type) + RunLength(xCo, yCo, 0, -1, type) >= 2;
    }

    int RunLength(int xCo, int yCo, int dx, int dy, int type)
    {
        int num = 0;
        // Walks from the next cell in direction (dx, dy) while the cell is on the board and of the
        // type; the start cell itself is not counted.
        for (int i = xCo + dx, j = yCo + dy; i >= 0 && i < row && j >= 0 && j < colum && _data[i, j] == type; i += dx, j += dy)
        {
            num++;
        }
        return num;
    }

    /// <summary>
    /// Gives every plain colour cube a new colour, when no move is left.
    /// </summary>
    void ReRollColours()
    {
        // Pass 0 zeroes every eligible cell, so that pass 1, rolling in row order, tests each new
        // colour only against fixed cubes and colours already re-rolled, never against the old
        // layout.
        for (int pass = 0; pass < 2; pass++)
        {
            for (int i = 0; i < row; i++)
            {
                for (int j = 0; j < colum; j++)
                {
                    GameCube c = GetCubeScriptWithTarget(i, j);
                    if (c == null || c.IsNonClickableCube() || c.IsPowerCube() || c.IsChained())
                    {
                        continue;
                    }
                    if (pass == 0)
                    {
                        _data[i, j] = 0;
                    }
                    else
                    {
                        int colour = RollColour(i, j);
                        c.SetCube(colour, colour, 0, "");
                        _data[i, j] = colour;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Cubes fall into the empty playable cells below them, through blanks but not walls; new
    /// random cubes enter at the top row. True when anything started to move.
    /// </summary>
    bool FallCubes()
    {
        StageManager stage = StageManager.GetInstance();
        bool moved = false;
        // Works column by column, filling each empty cell from the nearest cube at a higher row
        // index.
        for (int j = 0; j < colum; j++)
        {
            int entering = 0;
            for (int i = 0; i < row; i++)
            {
                // Cells that are already full, walls, sun cells, or blanks meant to stay empty are
                // never filled.
                if (_cubeData[i, j] != null || stage.BackgroundWallSingle(i, j) || stage.BackgroundSun(i, j) || stage.BackgroundBlockBlankNoCube(i, j))
                {
                    continue;
                }
                int k = i + 1;
                // The search stops at a cube or a wall; a wall with no cube leaves k at an empty
                // cell, which IsFallableCube refuses, so cell i stays empty.
                while (k < row && _cubeData[k, j] == null && !stage.BackgroundBlockWall(k, j))
                {
                    k++;
                }
                GameCube cubeScript;
                if (k < row)
                {
                    // A fixed cube, or a cube that was absent from the frame's snapshot, leaves
                    // cell i empty.
                    if (!IsFallableCube(k, j))
                    {
                        continue;
                    }
                    // The cube moves in both grids at once and learns its new coordinate; its
                    // transform still holds the old position when StartMoveFall is called.
                    _cubeData[i, j] = _cubeData[k, j];
                    _data[i, j] = _data[k, j];
                    _cubeData[k, j] = null;
                    _data[k, j] = 0;
                    cubeScript = GetCubeScriptWithTarget(i, j);
                    cubeScript.SetGameCoordinate(i, j);
                }
                else
                {
                    // Reached only when no cube lies above up to the board's end. A new random
                    // colour is placed with no line check beyond the last row, and entering stacks
                    // several new cubes of one column: the first at row index row, the next at row
                    // + 1.
                    int colour = Random.Range(1, stage.GetColourNum() + 1);
                    cubeScript = CreateCube(i, j, colour, colour, 0, "");
                    cubeScript.transform.localPosition = GetCubePosition(row + entering, j);
                    entering++;
                }
                cubeScript.StartMoveFall();
                moved = true;
            }
        }
        return moved;
    }

    /// <summary>
    /// Each run of three or more in the window clears through DestroyCubeByMatch on each of its
    /// cells. True when a run was found.
    /// </summary>
    bool ClearMatchedRuns()
    {
        // Runs are marked first and cleared afterwards, so a cell in both a horizontal and a
        // vertical run gets both DestroyCubeByMatch calls, the row call first, which lets
        // DestroyCubeByMatch detect the cross.
        bool[,] rowRun = new bool[row, colum];
        bool[,] columRun = new bool[row, colum];
        bool found = false;
        int windowEnd = System.Math.Min(row, _currentWindowStartRow + StageManager.WINDOW_ROWS);
        for (int i = _currentWindowStartRow; i < windowEnd; i++)
        {
            for (int j = 0; j < colum; j++)
            {
                int type = _data[i, j];
                // Only colour types 1 to CUBE_7 start runs, and the cell itself must pass
                // IsCubeOfType, which reads the frame snapshot.
                if (type < 1 || type > (int)GameWorld.CubeType.CUBE_7 || !IsCubeOfType(i, j, type))
                {
                    continue;
                }
                int n = 1;
                while (IsCubeOfType(i, j + n, type))
                {
                    n++;
                }
                // A run is marked from its first cell only.
                if (n >= 3 && !IsCubeOfType(i, j - 1, type))
                {
                    // Example: types 2, 2, 2, 5 from column 0 give n = 3 at column 0, whose left
                    // neighbour is off the board, so columns 0 to 2 are marked; at column 1 n is 2
                    // and nothing more is marked.
                    for (int k = 0; k < n; k++)
                    {
                        rowRun[i, j + k] = true;
                    }
                    found = true;
                }
                n = 1;
                // Vertical runs stop at the window's end; the start-row test lets a run that
                // begins at the window's first row be marked even when a same-type cube sits just
                // outside the window.
                while (i + n < windowEnd && IsCubeOfType(i + n, j, type))
                {
                    n++;
                }
                if (n >= 3 && (i == _currentWindowStartRow || !IsCubeOfType(i - 1, j, type)))
                {
                    for (int k = 0; k < n; k++)
                    {
                        columRun[i + k, j] = true;
                    }
                    found = true;
                }
            }
        }
        if (!found)
        {
            return false;
        }
        // Each clear phase since the last Switch raises the combo by one, so plain cubes score 110
        // in the first phase and 120 in the next.
        matchCombo++;
        scoreFactor = matchCombo;
        for (int i = _currentWindowStartRow; i < windowEnd; i++)
        {
            for (int j = 0; j < colum; j++)
            {
                if (rowRun[i, j])
                {
                    DestroyCubeByMatch(i, j, 0, null, true);
                }
                if (columRun[i, j])
                {
                    DestroyCubeByMatch(i, j, 0, null, false);
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Diamonds that reach the bottom row are collected.
    /// </summary>
    bool CollectDiamonds()
    {
        bool found = false;
        int bottom = StageManager.GetInstance().GetBottomRow();
        for (int j = 0; j < colum; j++)
        {
            GameCube c = GetCubeScriptWithTarget(bottom, j);
            if (c != null && c.IsDiamondCube())
            {
                c.DestroyMeNormal(0);
                found = true;
            }
        }
        return found;
    }

    /// <summary>
    /// The end of a move, once the board is still: victory, out of moves, or a check that a move
    /// is left.
    /// </summary>
    void CheckMoveEnd()
    {
        // Victory is checked before the move count, so a last move that completes every gather
        // wins.
        if (StageManager.GetInstance().IsAllGatherFinished())
        {
            _pendingGameVictory = true;
            victoryAnimingFlag = true;
            ShowGameBackgroundParticle();
            MessageWindow.GetInstance().ShowVictoryWindow();
            return;
        }
        if (StageManager.GetInstance().StageMoves <= 0)
        {
            _pendingGameLose = true;
            MessageWindow.GetInstance().ShowOutMovesWindow();
            return;
        }
        _pendingCheckIfCanSwitch = true;
        GetAllPossibleMoves();
        // With no move left, the colours are re-rolled and the list rebuilt, up to
        // REINIT_TRY_TIMES_MAX tries counted since the last Switch; after that, play goes on with
        // an empty list.
        while (allPossibleMovesList.Count == 0 && reinitTryTimes < REINIT_TRY_TIMES_MAX)
        {
            reinitTryTimes++;
            ReRollColours();
            GetAllPossibleMoves();
        }
        UpdateAllCubesPowerTips();
        _pendingCheckIfCanSwitch = false;
        if (AutoTest)
        {
            StartCoroutine(WaitForNextStep());
        }
    }

    /// <summary>
    /// After HINT_IDLE_TIME seconds untouched, the hint shows the first possible move.
    /// </summary>
    void UpdateIdleHint()
    {
        if (_hintShowing)
        {
            return;
        }
        _idleTime += Time.deltaTime;
        if (_idleTime < HINT_IDLE_TIME)
        {
            return;
        }
        // The timer restarts even when no move is found, so the search repeats every
        // HINT_IDLE_TIME seconds.
        _idleTime = 0;
        GetAllPossibleMoves();
        if (allPossibleMovesList.Count > 0)
        {
            MoveOV move = allPossibleMovesList[0] as MoveOV;
            int x1 = move.Cube1Script.GetCOX();
            int y1 = move.Cube1Script.GetCOY();
            // The hint receives both cells' coordinates, then the first cell's coordinates again.
            GameHint.GetInstance().Show(new int[] { x1, y1, move.Cube2Script.GetCOX(), move.Cube2Script.GetCOY(), x1, y1 });
            _hintShowing = true;
        }
    }

    /// <summary>
    /// Clears outward from a run's end, in direction d (as a drag's), to the window's edge.
    /// </summary>
    void InvokeKingPowerPieceAt(int xCo, int yCo, int direction)
    {
        // Direction 1 steps x+1, 2 steps x-1, 3 steps y-1 and 4 steps y+1. The start cell itself
        // is skipped, and the walk ends at the window's edge or the board's side.
        int dx = direction == 1 ? 1 : (direction == 2 ? -1 : 0);
        int dy = direction == 4 ? 1 : (direction == 3 ? -1 : 0);
        for (int i = xCo + dx, j = yCo + dy; i >= _currentWindowStartRow && i < _currentWindowStartRow + StageManager.WINDOW_ROWS && j >= 0 && j < colum; i += dx, j += dy)
        {
            DestroyCube(i, j);
        }
    }

    /// <summary>
    /// A power fires: ROW clears its row, COLUM its column, WRAP the 3x3 around it, RANDOM a row or
    /// a column, SUPER_POWER every cube of the colour.
    /// </summary>
    public void InvokeCubePowerAt(int xCo, int yCo, int powerType, int colour)
    {
        // Integer Random.Range excludes its maximum, so the pick lies from POWER_TYPE_ROW to
        // POWER_TYPE_COLUM inclusive.
        if (powerType == GameCube.POWER_TYPE_RANDOM)
        {
            powerType = Random.Range(GameCube.POWER_TYPE_ROW, GameCube.POWER_TYPE_COLUM + 1);
        }
        for (int i = 0; i < row; i++)
        {
            for (int j = 0; j < colum; j++)
            {
                // Checks every cell of the board, but DestroyCube ignores cells outside the
                // window. WRAP at (4, 4) names rows 3 to 5 by columns 3 to 5, nine cells;
                // SUPER_POWER reads the live _data, where power cubes keep their colour, so they
                // are hit too.
                if ((powerType == GameCube.POWER_TYPE_ROW && i == xCo)
                    || (powerType == GameCube.POWER_TYPE_COLUM && j == yCo)
                    || (powerType == GameCube.POWER_TYPE_WRAP && System.Math.Abs(i - xCo) <= 1 && System.Math.Abs(j - yCo) <= 1)
                    || (powerType == GameCube.POWER_TYPE_SUPER_POWER && _data[i, j] == colour))
                {
                    DestroyCube(i, j);
                }
            }
        }
    }

    /// <summary>
    /// A destroyed cube leaves the board.
    /// </summary>
    public void RemoveCube(GameCube cubeScript)
    {
        // Clears the cell only if it still holds this very cube, so a cube destroyed after another
        // cube took its cell leaves that cell alone.
        if (GetCubeScriptWithTarget(cubeScript.GetCOX(), cubeScript.GetCOY()) == cubeScript)
        {
            _cubeData[cubeScript.GetCOX(), cubeScript.GetCOY()] = null;
            _data[cubeScript.GetCOX(), cubeScript.GetCOY()] = 0;
        }
    }

    /// <summary>
    /// Keeps destroyingCubesFlag up until no cube is being destroyed and no bullet flies.
    /// </summary>
    IEnumerator DestroyingCubesStopCo()
    {
        destroyingCubesFlag = true;
        while (HaveDestroyingCubes() || HaveFlyingBullets())
        {
            // The test repeats once per frame.
            yield return null;
        }
        destroyingCubesFlag = false;
    }

    #endregion

}
