/*
 * ReInitStageData reads the stage text line by line. Keyword lines set moves, colour count, start
 * row, training and up to four gathers, and the rows after a cubes or background keyword fill
 * per-cell tables of type, colour, power, covers and background codes. Getters check bounds and
 * return a neutral default off the board. Gather progress, score and moves also live here: a
 * cube's removal feeds AddGatherNum, ClearFrameMud and AddScore, while the win test and the
 * bottom-row search read the loaded state.
 */
using System.Collections.Generic;
using UnityEngine;

// The stage being played: its board, background, gathers, moves and score, read from
// Resources/Stages/Stage<N>.txt. x is the row (0 at the bottom), y the column.
public class StageManager : MonoBehaviour
{
	/// <summary>
	/// This is the number of rows, counted up from the start row, that GetBottomRow searches.
	/// </summary>
	public const int WINDOW_ROWS = 9;
	/// <summary>
	/// '\r' is a separator so that lines split on '\n' from CRLF text leave no trailing carriage
	/// return on their last word.
	/// </summary>
	static readonly char[] Separators = { ' ', '\t', '\r' };

	static StageManager _instance;

	int _rowNum;
	int _columNum;
	int _startRow;
	int _colourNum;
	bool _training;
	/// <summary>
	/// Per-cell tables are indexed [x, y] and are empty until ReInitStageData sizes them; until
	/// then IsInBoard is false everywhere, so every lookup returns its default.
	/// </summary>
	int[,] _cubeType = new int[0, 0];
	int[,] _cubeColour = new int[0, 0];
	int[,] _cubePower = new int[0, 0];
	string[,] _cubeCovers = new string[0, 0];
	/// <summary>
	/// Each cell's background is a list of codes taken from a '+'-joined token such as W+C.
	/// </summary>
	List<string>[,] _background = new List<string>[0, 0];
	/// <summary>
	/// Gold and mud are never read from the file; only the setters fill them, and each
	/// ReInitStageData reallocates them cleared.
	/// </summary>
	bool[,] _gold = new bool[0, 0];
	int[,] _mud = new int[0, 0];
	/// <summary>
	/// Only the first _gatherCount slots of the three gather arrays are used, at most 4, and the
	/// public getters take 1-based indices.
	/// </summary>
	int _gatherCount;
	int[] _gatherType = new int[4];
	int[] _gatherNum = new int[4];
	int[] _gatherTarget = new int[4];

	public int StageMoves { get; set; }

	public int StageScore { get; private set; }

	void Awake()
	{
		_instance = this;
	}

	public static StageManager GetInstance()
	{
		return _instance;
	}

	/// <summary>
	/// Every field is reset before parsing. A missing file is logged and leaves a 0 by 0 board with
	/// no gathers and 0 moves.
	/// </summary>
	public void ReInitStageData(int stage)
	{
		StageMoves = 0;
		StageScore = 0;
		_startRow = 0;
		_colourNum = 0;
		_training = false;
		_gatherCount = 0;
		_gatherType = new int[4];
		_gatherNum = new int[4];
		_gatherTarget = new int[4];
		List<string[]> cubeRows = new List<string[]>();
		List<string[]> backgroundRows = new List<string[]>();
		// For example, stage 12 loads Stages/Stage12 from Resources.
		TextAsset asset = Resources.Load("Stages/Stage" + stage) as TextAsset;
		if (asset == null)
		{
			Debug.Log("StageManager: no stage file for stage " + stage);
		}
		else
		{
			// Rows after "cubes" or "background" go to that section.
			List<string[]> section = null;
			foreach (string fileLine in asset.text.Split('\n'))
			{
				string line = fileLine;
				// Everything from '#' to the end of the line is a comment, so a line holding only
				// a comment is skipped as empty.
				int comment = line.IndexOf('#');
				if (comment >= 0)
				{
					line = line.Substring(0, comment);
				}
				string[] words = line.Split(Separators, System.StringSplitOptions.RemoveEmptyEntries);
				if (words.Length == 0)
				{
					continue;
				}
				// Keyword lines are acted on even inside a section, so a moves line after cubes
				// still sets moves and is not read as a row. Other lines before any section
				// keyword are dropped.
				switch (words[0])
				{
					case "moves":
						StageMoves = ReadWord(words, 1);
						break;
					case "colours":
						_colourNum = ReadWord(words, 1);
						break;
					case "start":
						_startRow = ReadWord(words, 1);
						break;
					case "training":
						_training = ReadWord(words, 1) != 0;
						break;
					case "gather":
						// A fifth gather line and any later ones are skipped.
						if (_gatherCount < 4)
						{
							_gatherType[_gatherCount] = ReadWord(words, 1);
							_gatherTarget[_gatherCount] = ReadWord(words, 2);
							_gatherCount++;
						}
						break;
					case "cubes":
						section = cubeRows;
						break;
					case "background":
						section = backgroundRows;
						break;
					default:
						if (section != null)
						{
							section.Add(words);
						}
						break;
				}
			}
		}

		// The row count comes from the cube section alone and the column count from its first row.
		// Extra background rows are ignored, and a cube row shorter than the first is padded with
		// empty cells.
		_rowNum = cubeRows.Count;
		_columNum = _rowNum > 0 ? cubeRows[0].Length : 0;
		_cubeType = new int[_rowNum, _columNum];
		_cubeColour = new int[_rowNum, _columNum];
		_cubePower = new int[_rowNum, _columNum];
		_cubeCovers = new string[_rowNum, _columNum];
		_background = new List<string>[_rowNum, _columNum];
		_gold = new bool[_rowNum, _columNum];
		_mud = new int[_rowNum, _columNum];
		// With 9 cube rows, file row 0 becomes x = 8 and the last file row becomes x = 0.
		for (int line = 0; line < _rowNum; line++)
		{
			// Files list the top row first.
			int x = _rowNum - 1 - line;
			for (int y = 0; y < _columNum; y++)
			{
				// A missing cube token reads as "-", which gives type -1. A missing background
				// token reads as ".", a code that none of the background queries test.
				ReadCube(x, y, y < cubeRows[line].Length ? cubeRows[line][y] : "-");
				string codes = line < backgroundRows.Count && y < backgroundRows[line].Length ? backgroundRows[line][y] : ".";
				// Splitting on '+' keeps each code whole, and HasCode tests exact membership, so
				// M1 never matches NM1.
				_background[x, y] = new List<string>(codes.Split('+'));
			}
		}
	}

	/// <summary>
	/// A missing or unparsable word gives 0, so a bare "moves" line sets 0 moves.
	/// </summary>
	static int ReadWord(string[] words, int index)
	{
		int value = 0;
		if (index < words.Length)
		{
			int.TryParse(words[index], out value);
		}
		return value;
	}

	// Cube token: <type>[/<colour>][*<power>][covers]; "-" or an unreadable token is no cube.
	void ReadCube(int x, int y, string token)
	{
		// For example, token 712/3*2cf gives type 712, colour 3, power 2 and covers "cf", and "-"
		// gives type -1 with every other value cleared.
		int i = 0;
		int type = ReadNumber(token, ref i);
		// Colour cubes default their colour to their own type; any other type gets 0 unless a
		// /colour part is given.
		int colour = type >= 1 && type <= (int)GameWorld.CubeType.CUBE_7 ? type : 0;
		int power = 0;
		if (i < token.Length && token[i] == '/')
		{
			i++;
			// A '/' or '*' with no digits after it gives 0 rather than -1.
			colour = System.Math.Max(0, ReadNumber(token, ref i));
		}
		if (i < token.Length && token[i] == '*')
		{
			i++;
			power = System.Math.Max(0, ReadNumber(token, ref i));
		}
		_cubeType[x, y] = type;
		// A negative type (no leading digits) clears the colour, power and covers, whatever text
		// follows.
		_cubeColour[x, y] = type < 0 ? 0 : colour;
		_cubePower[x, y] = type < 0 ? 0 : power;
		_cubeCovers[x, y] = type < 0 ? "" : token.Substring(i);
	}

	// Reads the digits from i on; -1 when there are none.
	static int ReadNumber(string text, ref int i)
	{
		// A run of digits too long for an int also gives -1, because TryParse fails, but i still
		// moves past it.
		int start = i;
		while (i < text.Length && text[i] >= '0' && text[i] <= '9')
		{
			i++;
		}
		int value;
		return i > start && int.TryParse(text.Substring(start, i - start), out value) ? value : -1;
	}

	bool IsInBoard(int x, int y)
	{
		return x >= 0 && x < _rowNum && y >= 0 && y < _columNum;
	}

	bool HasCode(int x, int y, string code)
	{
		return IsInBoard(x, y) && _background[x, y].Contains(code);
	}

	public int GetRowNum()
	{
		return _rowNum;
	}

	public int GetColumNum()
	{
		return _columNum;
	}

	public int GetStartRow()
	{
		return _startRow;
	}

	public int GetColourNum()
	{
		return _colourNum;
	}

	public bool IsTrainingStage()
	{
		return _training;
	}

	public int GetCubeType(int x, int y)
	{
		// Off the board this returns -1, the same value as a cell with no cube.
		return IsInBoard(x, y) ? _cubeType[x, y] : -1;
	}

	public int GetCubeColour(int x, int y)
	{
		return IsInBoard(x, y) ? _cubeColour[x, y] : 0;
	}

	public int GetCubePower(int x, int y)
	{
		return IsInBoard(x, y) ? _cubePower[x, y] : 0;
	}

	public string GetCubeCovers(int x, int y)
	{
		return IsInBoard(x, y) ? _cubeCovers[x, y] : "";
	}

	/// <summary>
	/// Both wall queries test the same code, W.
	/// </summary>
	public bool BackgroundWallSingle(int x, int y)
	{
		return HasCode(x, y, "W");
	}

	public bool BackgroundBlockWall(int x, int y)
	{
		return HasCode(x, y, "W");
	}

	public bool BackgroundSun(int x, int y)
	{
		return HasCode(x, y, "S");
	}

	public bool BackgroundBlockBlank(int x, int y)
	{
		// No-cube blanks still count as blank here, which is why GetBottomRow also tests
		// BackgroundBlockBlankNoCube.
		return IsInBoard(x, y) && !HasCode(x, y, "W") && !HasCode(x, y, "S");
	}

	public bool BackgroundBlockBlankNoCube(int x, int y)
	{
		// Any one of the five no-cube codes is enough, and an off-board cell gives false.
		return HasCode(x, y, "N") || HasCode(x, y, "NM1") || HasCode(x, y, "NM2") || HasCode(x, y, "NM3") || HasCode(x, y, "NM4");
	}

	public bool BackgroundBlankNoCubeMud1(int x, int y)
	{
		return HasCode(x, y, "NM1");
	}

	public bool BackgroundBlankNoCubeMud2(int x, int y)
	{
		return HasCode(x, y, "NM2");
	}

	public bool BackgroundBlankNoCubeMud3(int x, int y)
	{
		return HasCode(x, y, "NM3");
	}

	public bool BackgroundBlankNoCubeMud4(int x, int y)
	{
		return HasCode(x, y, "NM4");
	}

	public bool BackgroundCannotDestroyBlock(int x, int y)
	{
		return HasCode(x, y, "D");
	}

	public bool BackgroundFrameMud1(int x, int y)
	{
		return HasCode(x, y, "M1");
	}

	public bool BackgroundFrameMud2(int x, int y)
	{
		return HasCode(x, y, "M2");
	}

	public bool BackgroundFrameMud3(int x, int y)
	{
		return HasCode(x, y, "M3");
	}

	public bool BackgroundFrameMud4(int x, int y)
	{
		return HasCode(x, y, "M4");
	}

	public bool BackgroundFrameMudAll(int x, int y)
	{
		return BackgroundFrameMud1(x, y) || BackgroundFrameMud2(x, y) || BackgroundFrameMud3(x, y) || BackgroundFrameMud4(x, y);
	}

	public bool BackgroundFramePaoAll(int x, int y)
	{
		return HasCode(x, y, "P");
	}

	public bool BackgroundFrameBorderRight1(int x, int y)
	{
		return HasCode(x, y, "R1");
	}

	public bool BackgroundFrameBorderRight2(int x, int y)
	{
		return HasCode(x, y, "R2");
	}

	public bool BackgroundFrameBorderRight3(int x, int y)
	{
		return HasCode(x, y, "R3");
	}

	public bool BackgroundFrameBorderRight4(int x, int y)
	{
		return HasCode(x, y, "R4");
	}

	public bool BackgroundFrameBorderRightFix(int x, int y)
	{
		return HasCode(x, y, "RF");
	}

	public bool BackgroundFrameBorderBottom1(int x, int y)
	{
		return HasCode(x, y, "B1");
	}

	public bool BackgroundFrameBorderBottom2(int x, int y)
	{
		return HasCode(x, y, "B2");
	}

	public bool BackgroundFrameBorderBottom3(int x, int y)
	{
		return HasCode(x, y, "B3");
	}

	public bool BackgroundFrameBorderBottom4(int x, int y)
	{
		return HasCode(x, y, "B4");
	}

	public bool BackgroundFrameBorderBottomFix(int x, int y)
	{
		return HasCode(x, y, "BF");
	}

	public bool BackgroundFrameColor(int x, int y)
	{
		return HasCode(x, y, "C");
	}

	public void SetBackgroundGold(int x, int y)
	{
		if (IsInBoard(x, y))
		{
			_gold[x, y] = true;
		}
	}

	public bool BackgroundGold(int x, int y)
	{
		return IsInBoard(x, y) && _gold[x, y];
	}

	public void SetBackgroundMud1(int x, int y)
	{
		SetBackgroundMud(x, y, 1);
	}

	public void SetBackgroundMud2(int x, int y)
	{
		SetBackgroundMud(x, y, 2);
	}

	public void SetBackgroundMud3(int x, int y)
	{
		SetBackgroundMud(x, y, 3);
	}

	public void SetBackgroundMud4(int x, int y)
	{
		SetBackgroundMud(x, y, 4);
	}

	void SetBackgroundMud(int x, int y, int level)
	{
		if (IsInBoard(x, y))
		{
			_mud[x, y] = level;
		}
	}

	public int GetBackgroundMud(int x, int y)
	{
		return IsInBoard(x, y) ? _mud[x, y] : 0;
	}

	/// <summary>
	/// All frame mud codes go at once, whatever their level, the mud level is set to 0, and one
	/// unit is credited to a frame-mud gather. Later calls on the same cell do nothing, because the
	/// codes are already gone.
	/// </summary>
	public void ClearFrameMud(int x, int y)
	{
		if (BackgroundFrameMudAll(x, y))
		{
			// Frame mud codes are M1..M4 (no-cube mud starts with N).
			_background[x, y].RemoveAll(code => code.StartsWith("M"));
			_mud[x, y] = 0;
			AddGatherNum((int)GameWorld.CubeType.BACKGROUND_POINT_FRAME_MUD, 1);
		}
	}

	public void AddScore(int score)
	{
		StageScore += score;
	}

	/// <summary>
	/// Slots are 1-based, so i = 1 reads slot 0. An index of 0 or past the count gives 0, which is
	/// what stops Program.PrintState's gather loop.
	/// </summary>
	public int GetGatherType(int i)
	{
		return i >= 1 && i <= _gatherCount ? _gatherType[i - 1] : 0;
	}

	public int GetGatherNum(int i)
	{
		return i >= 1 && i <= _gatherCount ? _gatherNum[i - 1] : 0;
	}

	public int GetGatherTarget(int i)
	{
		return i >= 1 && i <= _gatherCount ? _gatherTarget[i - 1] : 0;
	}

	/// <summary>
	/// Credits every slot holding the type, so a type listed twice counts in both; nothing caps a
	/// slot at its target.
	/// </summary>
	public void AddGatherNum(int type, int num)
	{
		for (int i = 0; i < _gatherCount; i++)
		{
			if (_gatherType[i] == type)
			{
				_gatherNum[i] += num;
			}
		}
	}

	public bool IsCubeTypeInGather(int type)
	{
		for (int i = 0; i < _gatherCount; i++)
		{
			if (_gatherType[i] == type)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Stops at the first slot of the type, and returns false with 0 of 0 when the type is not
	/// gathered at all.
	/// </summary>
	public bool IsGatherCubeTypeAndNotFinished(int type, out int num, out int total)
	{
		num = 0;
		total = 0;
		for (int i = 0; i < _gatherCount; i++)
		{
			if (_gatherType[i] == type)
			{
				num = _gatherNum[i];
				total = _gatherTarget[i];
				return num < total;
			}
		}
		return false;
	}

	public bool IsGatherCandyAndNotFinished(out int num, out int total)
	{
		return IsGatherCubeTypeAndNotFinished((int)GameWorld.CubeType.CUBE_720_CANDY, out num, out total);
	}

	public bool IsGatherEnemyAndNotFinished(out int num, out int total)
	{
		return IsGatherCubeTypeAndNotFinished((int)GameWorld.CubeType.CUBE_701_ENEMY, out num, out total);
	}

	public bool IsGatherFlowerAndNotFinished(out int num, out int total)
	{
		return IsGatherCubeTypeAndNotFinished((int)GameWorld.CubeType.CUBE_710_FLOWER, out num, out total);
	}

	public bool IsGatherFoamAndNotFinished(out int num, out int total)
	{
		return IsGatherCubeTypeAndNotFinished((int)GameWorld.CubeType.CUBE_711_FOAM, out num, out total);
	}

	public bool IsGatherHatAndNotFinished(out int num, out int total)
	{
		return IsGatherCubeTypeAndNotFinished((int)GameWorld.CubeType.CUBE_713_HAT, out num, out total);
	}

	public bool IsGatherHoneyAndNotFinished(out int num, out int total)
	{
		return IsGatherCubeTypeAndNotFinished((int)GameWorld.CubeType.CUBE_721_HONEY, out num, out total);
	}

	public bool IsGatherMushroomAndNotFinished(out int num, out int total)
	{
		return IsGatherCubeTypeAndNotFinished((int)GameWorld.CubeType.CUBE_705_MUSHROOM, out num, out total);
	}

	public bool IsGatherMuskAndNotFinished(out int num, out int total)
	{
		return IsGatherCubeTypeAndNotFinished((int)GameWorld.CubeType.CUBE_718_MUSK, out num, out total);
	}

	public bool IsGatherPanAndNotFinished(out int num, out int total)
	{
		return IsGatherCubeTypeAndNotFinished((int)GameWorld.CubeType.CUBE_714_PAN, out num, out total);
	}

	public bool IsGatherSpreadIceAndNotFinished(out int num, out int total)
	{
		return IsGatherCubeTypeAndNotFinished((int)GameWorld.CubeType.CUBE_719_SPREAD_ICE, out num, out total);
	}

	public bool IsGatherUFOAndNotFinished(out int num, out int total)
	{
		return IsGatherCubeTypeAndNotFinished((int)GameWorld.CubeType.CUBE_751_UFO, out num, out total);
	}

	public bool IsGatherWindmillAndNotFinished(out int num, out int total)
	{
		return IsGatherCubeTypeAndNotFinished((int)GameWorld.CubeType.CUBE_715_WINDMILL, out num, out total);
	}

	public bool IsGatherDiamond()
	{
		return IsCubeTypeInGather((int)GameWorld.CubeType.CUBE_700_DIAMOND);
	}

	// Won when the stage has gathers and every one is reached.
	public bool IsAllGatherFinished()
	{
		for (int i = 0; i < _gatherCount; i++)
		{
			if (_gatherNum[i] < _gatherTarget[i])
			{
				return false;
			}
		}
		// A stage with no gather lines never counts as won, even though the loop found nothing
		// short.
		return _gatherCount > 0;
	}

	// The lowest row of the play window with a playable cell (not a wall, sun or no-cube blank).
	public int GetBottomRow()
	{
		// Searches upward from _startRow through at most 9 rows, stopping at the top of the board;
		// for example, start 4 on a 10-row board checks rows 4 to 9. If no row qualifies, the
		// start row is returned.
		for (int x = _startRow; x < _startRow + WINDOW_ROWS && x < _rowNum; x++)
		{
			for (int y = 0; y < _columNum; y++)
			{
				if (BackgroundBlockBlank(x, y) && !BackgroundBlockBlankNoCube(x, y))
				{
					return x;
				}
			}
		}
		return _startRow;
	}
}
