/*
 * Runs an automated test player for the match board. It lists candidate swaps and scores each one
 * by simulating, on copied board arrays, which cells would be destroyed or grown. It then plays
 * the best swap by faking a press and a drag. DoNextStep runs that cycle, and the WaitForNextStep
 * coroutine paces it: it polls until HaveMuskMoving, HaveMovingCubes and both pending flags are
 * clear, logs the state, may take a screenshot, and then calls DoNextStep again. The Notify
 * handlers, called when the splash, out-of-moves, victory or failure windows appear, play each
 * level ten times before moving to the next.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public partial class GameEngine : MonoBehaviour
{
	/// <summary>
	/// Holds one candidate swap: the two cubes to exchange and a running score. Each move starts at
	/// 100, which the scoring branches either add to or, for some super-cube pairs, replace with a
	/// fixed value.
	/// </summary>
	private class MoveOV
	{
		private GameCube cube1Script;
		private GameCube cube2Script;
		private int direction;
		private int score;
		
		public MoveOV(GameCube c1, GameCube c2, int d)
		{
			cube1Script = c1;
			cube2Script = c2;
			direction = d;
			score = 100;
		}
		
		public int Score
		{
			get
			{
				return score;
			}
			set
			{
				score = value;
			}
		}
		
		public int Direction
		{
			get
			{
				return direction;
			}
			set
			{
				direction = value;
			}
		}
		
		public GameCube Cube1Script
		{
			get
			{
				return cube1Script;
			}
			set
			{
				cube1Script = value;
			}
		}

	    public GameCube Cube2Script
	    {
	        get
	        {
	            return cube2Script;
	        }
	        set
	        {
	            cube2Script = value;
	        }
	    }
	}
	
	#region Privates

    /**
	 * 计算所有可能Move分数
	 */
	void CaculateAllMovesScores()
	{
		// 如果没有可用的Move，直接退出
		if(allPossibleMovesList.Count <= 0)
		{
			return;
		}
		
		// 测试开关
		bool testFlag = false;
		// testFlag ends up true, so every logging call below runs; OutputLog itself still drops
		// messages unless AutoTest is set.
		testFlag = true;
		if(testFlag)
		{
			OutputLog("CaculateAllMovesScores  enter    Left moves ["+StageManager.GetInstance().StageMoves+"] ********");
		}
		
		// 可见行数/列数
		int cubeLineNum = colum;
		int selectedWindowRow = row;
		
		// Scratch grids indexed like _data. testBoolArray marks cells the move would destroy,
		// growCubeFlags and growCubeTurn record cells that would grow and how many times, and the
		// two copies hold the board after a simulated swap. The same grids serve every move and
		// are cleared again at the end of each iteration.
		bool[,] testBoolArray = new bool[selectedWindowRow,cubeLineNum];
		bool[,] growCubeFlags = new bool[selectedWindowRow,cubeLineNum];
		int[,] growCubeTurn = new int[selectedWindowRow,cubeLineNum];
		
		int[,] copiedData = new int[selectedWindowRow,cubeLineNum];
		GameObject[,] copiedCubeData = new GameObject[selectedWindowRow,cubeLineNum];
		
		// 初始化数组
		for(int i=CurrentWindowStartRow;i<selectedWindowRow;i++)
		{
			for(int j=0;j<colum;j++)
			{
				// Only rows from CurrentWindowStartRow onward are copied; the same range is
				// restored after each move.
				copiedData[i,j] = _data[i,j];
				copiedCubeData[i,j] = _cubeData[i,j];
				growCubeFlags[i,j] = false;
				growCubeTurn[i,j] = 0;
				testBoolArray[i,j] = false;
			}
		}
		
		GameCube  cube1Script;
		GameCube  cube2Script;
		int c1cox, c1coy, c2cox, c2coy;
		
		// Each move falls into one of three cases: at least one super cube, two power cubes, or an
		// ordinary swap that must form a run of three or more.
		foreach(MoveOV moveOV in allPossibleMovesList)
		{
			cube1Script = moveOV.Cube1Script;
			cube2Script = moveOV.Cube2Script;
			
			c1cox = cube1Script.GetCOX();
			c1coy = cube1Script.GetCOY();
			c2cox = cube2Script.GetCOX();
			c2coy = cube2Script.GetCOY();
			
			if(testFlag)
			{
				OutputLog("CaculateAllMovesScores  start caculate a new MOVE KKKKKKK");
			}
			
			// 开始分三种形式考虑
			// 一种是一方为超级方块类型
			// 一种是双方都是特效类型
			// 一种是正常匹配
			if(cube1Script.GetPowerType()==GameCube.POWER_TYPE_SUPER_POWER && cube2Script.GetPowerType()==GameCube.POWER_TYPE_SUPER_POWER)
			{
				// 3个超级加在一起分数远远多余屏幕型方块所有可能分数和
				if(testFlag)
				{
					OutputLog("CaculateAllMovesScores  super super power");
				}
				// A fixed score replaces the base of 100, and continue skips the cell scoring; no
				// cell has been marked yet, so the grids stay clear without the reset.
				moveOV.Score = MOVE_SCORE_SUPER_POWER_SUPER_POWER;
				continue;
			}
			else 
			if(cube1Script.GetPowerType()==GameCube.POWER_TYPE_SUPER_POWER || cube2Script.GetPowerType()==GameCube.POWER_TYPE_SUPER_POWER)
			{
				// 将cube1Script设置为超级方块
				if(testFlag)
				{
					OutputLog("CaculateAllMovesScores  one super power");
				}
				// Swapping the local references makes cube1Script the super cube and cube2Script
				// its partner from here on; the MoveOV itself is not changed.
				if(cube2Script.GetPowerType()==GameCube.POWER_TYPE_SUPER_POWER)
				{
					cube2Script = moveOV.Cube1Script;
					cube1Script = moveOV.Cube2Script;
				}
				
				// 判断一下对方特效是什么类型
				if(cube2Script.IsPowerCube())
				{
					// A super cube paired with another power cube gets a flat score, and the
					// default case keeps the current score. As in the double-super case, continue
					// skips cell scoring and nothing needs clearing.
					switch(cube2Script.GetPowerType())
					{
					case GameCube.POWER_TYPE_WRAP:
						moveOV.Score = 3000;
						break;
					case GameCube.POWER_TYPE_COLUM:
						moveOV.Score = 3000;
						break;
					case GameCube.POWER_TYPE_RANDOM:
						moveOV.Score = MOVE_SCORE_SUPER_POWER_AND_BUTTERFLY;
						break;
						
					case GameCube.POWER_TYPE_ROW:
						moveOV.Score = 3000;
						break;
						
					default:
						break;
					}
					continue;
				}
				else
				if(cube2Script.IsBallCube())
				{
					// 加上与彩色方块的加分
					moveOV.Score+=MOVE_SCORE_SUPER_POWER_AND_BALL;
				}
				
				// 同类型的方块都要被消除
				for(int i=0;i<selectedWindowRow;i++)
				{
					for(int j=0;j<cubeLineNum;j++)
					{
						// Every cell in the grid whose type matches the partner's type is marked
						// destroyed. Cubes that are neither chained nor IsMusked also grow their
						// neighbours through GrowAroundCube.
						if(copiedData[i,j]==cube2Script.GetCubeType())
						{
							// 如果是生长方块生长一下
							GameCube cellScript = GetCubeScriptWithTarget(i,j);
							if(!cellScript.IsChained() && !cellScript.IsMusked())
							{
								GrowAroundCube(i,j,ref growCubeFlags,ref growCubeTurn,selectedWindowRow,cubeLineNum);
							}
							// 同类型方块是要被消除的
							testBoolArray[i,j] = true;
						}
					}
				}
			}
			else if(cube1Script.IsPowerCube() && cube2Script.IsPowerCube())
			{
				// 两个特效方块互相消除
				if(testFlag)
				{
					OutputLog("CaculateAllMovesScores  tow normal power");
				}
				if(cube1Script.GetPowerType()==GameCube.POWER_TYPE_RANDOM && cube2Script.GetPowerType()==GameCube.POWER_TYPE_RANDOM)
				{
					// 蝴蝶消除法则
					DestroyAndGrowAroundCube(c1cox,c1coy,ref testBoolArray,ref growCubeFlags,ref growCubeTurn,selectedWindowRow,cubeLineNum,ref copiedCubeData);
					DestroyAndGrowAroundCube(c2cox,c2coy,ref testBoolArray,ref growCubeFlags,ref growCubeTurn,selectedWindowRow,cubeLineNum,ref copiedCubeData);
					// Each Random.Range(10,90) draw gives 10 to 89, so the three draws add between
					// 30 and 267 points.
					moveOV.Score+=UnityEngine.Random.Range(10,90);
					moveOV.Score+=UnityEngine.Random.Range(10,90);
					moveOV.Score+=UnityEngine.Random.Range(10,90);
				}
				else if((cube1Script.GetPowerType()==GameCube.POWER_TYPE_ROW || cube1Script.GetPowerType()==GameCube.POWER_TYPE_COLUM)
				        && (cube2Script.GetPowerType()==GameCube.POWER_TYPE_ROW || cube2Script.GetPowerType()==GameCube.POWER_TYPE_COLUM))
				{
					// 两个横竖线特效互相消除时形成十字
					DestroyAndGrowAroundCube(c1cox,c1coy,ref testBoolArray,ref growCubeFlags,ref growCubeTurn,
					                          selectedWindowRow,cubeLineNum,ref copiedCubeData);
					DestroyAndGrowAroundCube(c2cox,c2coy,ref testBoolArray,ref growCubeFlags,ref growCubeTurn,
					                          selectedWindowRow,cubeLineNum,ref copiedCubeData);
					for(int i=0;i<selectedWindowRow;i++)
					{
						testBoolArray[i,c1coy] = true;
						testBoolArray[i,c2coy] = true;
					}
					for(int j=0;j<cubeLineNum;j++)
					{
						testBoolArray[c1cox,j] = true;
						testBoolArray[c2cox,j] = true;
					}
				}
				// 如果是两个炸弹特效方块互相消除的
				else if(cube1Script.GetPowerType()==GameCube.POWER_TYPE_WRAP && cube2Script.GetPowerType()==GameCube.POWER_TYPE_WRAP)
				{
					// 两个炸弹自相消除
					DestroyAndGrowAroundCube(c1cox,c1coy,ref testBoolArray,ref growCubeFlags,ref growCubeTurn,
					                          selectedWindowRow,cubeLineNum,ref copiedCubeData);
					DestroyAndGrowAroundCube(c2cox,c2coy,ref testBoolArray,ref growCubeFlags,ref growCubeTurn,
					                          selectedWindowRow,cubeLineNum,ref copiedCubeData);
					int lowX,highX;
					// Ordering the two coordinates lets the area loop below run upward from the
					// lower one.
					if(c1cox > c2cox)
					{
						lowX = c2cox;
						highX = c1cox;
					}
					else 
					{
						lowX = c1cox;
						highX = c2cox;
					}
					int lowY,highY;
					if(c1coy > c2coy)
					{
						lowY = c2coy;
						highY = c1coy;
					}
					else 
					{
						lowY = c1coy;
						highY = c2coy;
					}
					// The area reaches one cell past the pair on every side: for adjacent cells at
					// x 3 and 4 the loop covers x 2 to 5.
					for(int i=(lowX-1);i<=(highX+1);i++)
					{
						for(int j=(lowY-1);j<=(highY+1);j++)
						{
							if(i >= 0 && i < selectedWindowRow && j >= 0 && j < cubeLineNum)
							{
								testBoolArray[i,j] = true;
							}
						}
					}
				}
				// 如果一个是炸弹的一个是横竖线的就是横向三排加纵向三排
				else if((cube1Script.GetPowerType()==GameCube.POWER_TYPE_WRAP
				         && (cube2Script.GetPowerType()==GameCube.POWER_TYPE_COLUM || cube2Script.GetPowerType()==GameCube.POWER_TYPE_ROW))
				        ||
				        (cube2Script.GetPowerType()==GameCube.POWER_TYPE_WRAP
				         && (cube1Script.GetPowerType()==GameCube.POWER_TYPE_COLUM || cube1Script.GetPowerType()==GameCube.POWER_TYPE_ROW)))
				{
					// 横向的上下扩三个取值
					DestroyAndGrowAroundCube(c1cox,c1coy,ref testBoolArray,ref growCubeFlags,ref growCubeTurn,
					                          selectedWindowRow,cubeLineNum,ref copiedCubeData);
					DestroyAndGrowAroundCube(c2cox,c2coy,ref testBoolArray,ref growCubeFlags,ref growCubeTurn,
					                          selectedWindowRow,cubeLineNum,ref copiedCubeData);
					
					// Three whole lines through cube1's first coordinate are marked, shifted
					// inward at an edge. At 0 they are 0, 1 and 2; at the last index they are the
					// last three; otherwise one line on either side. Only cube1's position sets
					// the bands.
					if(c1cox == 0)
					{
						for(int i=0;i<cubeLineNum;i++)
						{
							testBoolArray[c1cox,i] = true;
							testBoolArray[c1cox+1,i] = true;
							testBoolArray[c1cox+2,i] = true;
						}
					}
					else if(c1cox == (selectedWindowRow-1))
					{
						for(int i=0;i<cubeLineNum;i++)
						{
							testBoolArray[c1cox,i] = true;
							testBoolArray[c1cox-1,i] = true;
							testBoolArray[c1cox-2,i] = true;
						}
					}
					else
					{
						for(int i=0;i<cubeLineNum;i++)
						{
							testBoolArray[c1cox,i] = true;
							testBoolArray[c1cox-1,i] = true;
							testBoolArray[c1cox+1,i] = true;
						}
					}
					// 纵向的左右扩三个取值
					if(c1coy == 0)
					{
						// The band along the second coordinate follows the same rule, centred on
						// cube1's second coordinate.
						for(int i=0;i<selectedWindowRow;i++)
						{
							testBoolArray[i,c1coy] = true;
							testBoolArray[i,c1coy+1] = true;
							testBoolArray[i,c1coy+2] = true;
						}
					}
					else if(c1coy == (cubeLineNum-1))
					{
						for(int i=0;i<selectedWindowRow;i++)
						{
							testBoolArray[i,c1coy] = true;
							testBoolArray[i,c1coy-1] = true;
							testBoolArray[i,c1coy-2] = true;
						}
					}
					else
					{
						for(int i=0;i<selectedWindowRow;i++)
						{
							testBoolArray[i,c1coy] = true;
							testBoolArray[i,c1coy+1] = true;
							testBoolArray[i,c1coy-1] = true;
						}
					}
				}
				// 要是蝴蝶与横竖线特效则加上一个随机值
				else if((cube1Script.GetPowerType()==GameCube.POWER_TYPE_RANDOM 
				        && (cube2Script.GetPowerType()==GameCube.POWER_TYPE_COLUM || cube2Script.GetPowerType()==GameCube.POWER_TYPE_ROW))
				       ||(cube2Script.GetPowerType()==GameCube.POWER_TYPE_RANDOM
				          && (cube1Script.GetPowerType()==GameCube.POWER_TYPE_COLUM || cube1Script.GetPowerType()==GameCube.POWER_TYPE_ROW)))
				{
					// Besides both cells, this branch adds a random bonus of 100 to 319. It also
					// marks the full line of whichever cube is a line type, in that cube's own
					// direction: ROW marks its first-coordinate line, and COLUM marks its
					// second-coordinate line.
					DestroyAndGrowAroundCube(c1cox,c1coy,ref testBoolArray,ref growCubeFlags,ref growCubeTurn,
					                          selectedWindowRow,cubeLineNum,ref copiedCubeData);
					DestroyAndGrowAroundCube(c2cox,c2coy,ref testBoolArray,ref growCubeFlags,ref growCubeTurn,
					                          selectedWindowRow,cubeLineNum,ref copiedCubeData);
					// 加上多一个的随机值
					moveOV.Score+=UnityEngine.Random.Range(100,320);
					// 横向的总是造成横向影响
					if(cube1Script.GetPowerType()==GameCube.POWER_TYPE_ROW)
					{
						for(int i=0;i<cubeLineNum;i++)
						{
							testBoolArray[c1cox,i] = true;
						}
					}
					// 横向的总是造成横向影响
					if(cube2Script.GetPowerType()==GameCube.POWER_TYPE_ROW)
					{
						for(int i=0;i<cubeLineNum;i++)
						{
							testBoolArray[c2cox,i] = true;
						}
					}
					// 纵向的总是造成纵向影响
					if(cube1Script.GetPowerType()==GameCube.POWER_TYPE_COLUM)
					{
						for(int i=0;i<selectedWindowRow;i++)
						{
							testBoolArray[i,c1coy] = true;
						}
					}
					// 纵向的总是造成纵向影响
					if(cube2Script.GetPowerType()==GameCube.POWER_TYPE_COLUM)
					{
						for(int i=0;i<selectedWindowRow;i++)
						{
							testBoolArray[i,c2coy] = true;
						}
					}
				}
				// 要是蝴蝶与炸弹特效则加上炸弹范围
				else if((cube1Script.GetPowerType()==GameCube.POWER_TYPE_RANDOM && cube2Script.GetPowerType()==GameCube.POWER_TYPE_WRAP)
				       ||(cube2Script.GetPowerType()==GameCube.POWER_TYPE_RANDOM && cube1Script.GetPowerType()==GameCube.POWER_TYPE_WRAP))
				{
					DestroyAndGrowAroundCube(c1cox,c1coy,ref testBoolArray,ref growCubeFlags,ref growCubeTurn,selectedWindowRow,cubeLineNum,ref copiedCubeData);
					DestroyAndGrowAroundCube(c2cox,c2coy,ref testBoolArray,ref growCubeFlags,ref growCubeTurn,selectedWindowRow,cubeLineNum,ref copiedCubeData);
					// 加上多一个的随机值
					moveOV.Score+=UnityEngine.Random.Range(100,320);
					// Only the WRAP cube gets a 3x3 area, clipped at the grid edges; the RANDOM
					// cube contributes just its own cell and the bonus.
					if(cube1Script.GetPowerType()==GameCube.POWER_TYPE_WRAP)
					{
						// The 3x3 area around the bomb.
						for(int i=(c1cox-1);i<=(c1cox+1);i++)
						{
							for(int j=(c1coy-1);j<=(c1coy+1);j++)
							{
								if(i >= 0 && i < selectedWindowRow && j >= 0 && j < cubeLineNum)
								{
									testBoolArray[i,j] = true;
								}
							}
						}
					}
					if(cube2Script.GetPowerType()==GameCube.POWER_TYPE_WRAP)
					{
						for(int i=(c2cox-1);i<=(c2cox+1);i++)
						{
							for(int j=(c2coy-1);j<=(c2coy+1);j++)
							{
								if(i >= 0 && i < selectedWindowRow && j >= 0 && j < cubeLineNum)
								{
									testBoolArray[i,j] = true;
								}
							}
						}
					}
				}
			}
			else
			{
				// 正常的匹配
				if(testFlag)
				{
					OutputLog("CaculateAllMovesScores  normal match");
				}

				// 判断两个交换位置横纵方向的相同方块数量
				// 交换两个CUBE数字
				copiedData[c1cox,c1coy]=_data[c2cox,c2coy];
				copiedData[c2cox,c2coy]=_data[c1cox,c1coy];
				
				copiedCubeData[c1cox,c1coy] = copiedCubeData[c2cox,c2coy];
				copiedCubeData[c2cox,c2coy] = _cubeData[c1cox,c1coy];
				
				// 开始分横向计算
				int nextCo;
				int h1,h2,v1,v2;
				// Each count starts at 1 for the swapped cell itself and rises while neighbours in
				// one direction share its type, stopping at the first mismatch. h counts along the
				// first coordinate and v along the second; for example, if x+1 and x+2 match and
				// x-1 does not, h1 is 3.
				h1=v1=h2=v2=1;
				for(nextCo = c1cox+1;nextCo<selectedWindowRow;nextCo++)
				{
					if(IsSameCubeType(copiedData[c1cox,c1coy],nextCo,c1coy,ref copiedData,ref copiedCubeData))
					{
						h1++;
					}
					else
					{
						break;
					}
				}
				for(nextCo = c1cox-1;nextCo>=0;nextCo--)
				{
					if(IsSameCubeType(copiedData[c1cox,c1coy],nextCo,c1coy,ref copiedData,ref copiedCubeData))
					{
						h1++;
					}
					else
					{
						break;
					}
				}
				for(nextCo = c2cox+1;nextCo<selectedWindowRow;nextCo++)
				{
					if(IsSameCubeType(copiedData[c2cox,c2coy],nextCo,c2coy,ref copiedData,ref copiedCubeData))
					{
						h2++;
					}
					else
					{
						break;
					}
				}
				for(nextCo = c2cox-1;nextCo>=0;nextCo--)
				{
					if(IsSameCubeType(copiedData[c2cox,c2coy],nextCo,c2coy,ref copiedData,ref copiedCubeData))
					{
						h2++;
					}
					else
					{
						break;
					}
				}
				// 纵向计算
				for(nextCo = c1coy+1;nextCo<cubeLineNum;nextCo++)
				{
					if(IsSameCubeType(copiedData[c1cox,c1coy],c1cox,nextCo,ref copiedData,ref copiedCubeData))
					{
						v1++;
					}
					else
					{
						break;
					}
				}
				for(nextCo = c1coy-1;nextCo>=0;nextCo--)
				{
					if(IsSameCubeType(copiedData[c1cox,c1coy],c1cox,nextCo,ref copiedData,ref copiedCubeData))
					{
						v1++;
					}
					else
					{
						break;
					}
				}
				for(nextCo = c2coy+1;nextCo<cubeLineNum;nextCo++)
				{
					if(IsSameCubeType(copiedData[c2cox,c2coy],c2cox,nextCo,ref copiedData,ref copiedCubeData))
					{
						v2++;
					}
					else
					{
						break;
					}
				}
				for(nextCo = c2coy-1;nextCo>=0;nextCo--)
				{
					if(IsSameCubeType(copiedData[c2cox,c2coy],c2cox,nextCo,ref copiedData,ref copiedCubeData))
					{
						v2++;
					}
					else
					{
						break;
					}
				}
				// 需要优先生成超级方块
				if(v1 >= 5)
				{
					// Bonuses stack. A run of 5 or more adds MOVE_SCORE_FORM_SUPER, runs over 3 in
					// both directions from one cell add 30, and a run of exactly 4 adds 15. For h1
					// = v1 = 4 that comes to 30 + 15 + 15 = 60 on top of the base.
					moveOV.Score+=MOVE_SCORE_FORM_SUPER;
				}
				if(h1 >= 5)
				{
					moveOV.Score+=MOVE_SCORE_FORM_SUPER;
				}
				if(v2 >= 5)
				{
					moveOV.Score+=MOVE_SCORE_FORM_SUPER;
				}
				if(h2 >= 5)
				{
					moveOV.Score+=MOVE_SCORE_FORM_SUPER;
				}
				// 同时拥有纵横大于3行的分数优先级更高
				if(v1 > 3 && h1 > 3)
				{
					moveOV.Score+=30;
				}
				if(v2 > 3 && h2 > 3)
				{
					moveOV.Score+=30;
				}
				// 生成特效方块的优先级偏高
				if(v1==4)
				{
					moveOV.Score+=15;
				}
				if(v2==4)
				{
					moveOV.Score+=15;
				}
				if(h1==4)
				{
					moveOV.Score+=15;
				}
				if(h2==4)
				{
					moveOV.Score+=15;
				}
				// 开始真正计算消除方块
				// 如果横向消除大于等于3个
				{
					// A run of three or more marks the swapped cell and then walks out both ways
					// again, marking each matching cell. A cell in both a horizontal and a
					// vertical run gets DestroyAndGrowAroundCube once per run.
					if(h1 >= 3)
					{
						DestroyAndGrowAroundCube(c1cox,c1coy,ref testBoolArray,ref growCubeFlags,ref growCubeTurn,
						                          selectedWindowRow,cubeLineNum,ref copiedCubeData);
						for(nextCo = c1cox+1;nextCo<selectedWindowRow;nextCo++)
						{
							if(IsSameCubeType(copiedData[c1cox,c1coy],nextCo,c1coy,ref copiedData,ref copiedCubeData))
							{
								DestroyAndGrowAroundCube(nextCo,c1coy,ref testBoolArray,ref growCubeFlags,ref growCubeTurn,
								                          selectedWindowRow,cubeLineNum,ref copiedCubeData);
							}
							else
							{
								break;
							}
						}
						for(nextCo = c1cox-1;nextCo>=0;nextCo--)
						{
							if(IsSameCubeType(copiedData[c1cox,c1coy],nextCo,c1coy,ref copiedData,ref copiedCubeData))
							{
								DestroyAndGrowAroundCube(nextCo,c1coy,ref testBoolArray,ref growCubeFlags,ref growCubeTurn,
								                          selectedWindowRow,cubeLineNum,ref copiedCubeData);
							}
							else
							{
								break;
							}
						}
					}
					if(h2 >= 3)
					{
						DestroyAndGrowAroundCube(c2cox,c2coy,ref testBoolArray,ref growCubeFlags,ref growCubeTurn,
						                          selectedWindowRow,cubeLineNum,ref copiedCubeData);
						for(nextCo = c2cox+1;nextCo<selectedWindowRow;nextCo++)
						{
							if(IsSameCubeType(copiedData[c2cox,c2coy],nextCo,c2coy,ref copiedData,ref copiedCubeData))
							{
								DestroyAndGrowAroundCube(nextCo,c2coy,ref testBoolArray,ref growCubeFlags,ref growCubeTurn,
								                          selectedWindowRow,cubeLineNum,ref copiedCubeData);
							}
							else
							{
								break;
							}
						}
						for(nextCo = c2cox-1;nextCo>=0;nextCo--)
						{
							if(IsSameCubeType(copiedData[c2cox,c2coy],nextCo,c2coy,ref copiedData,ref copiedCubeData))
							{
								DestroyAndGrowAroundCube(nextCo,c2coy,ref testBoolArray,ref growCubeFlags,ref growCubeTurn,
								                          selectedWindowRow,cubeLineNum,ref copiedCubeData);
							}
							else
							{
								break;
							}
						}
					}
					if(v1 >= 3)
					{
						DestroyAndGrowAroundCube(c1cox,c1coy,ref testBoolArray,ref growCubeFlags,ref growCubeTurn,
						                          selectedWindowRow,cubeLineNum,ref copiedCubeData);
						for(nextCo = c1coy+1;nextCo<cubeLineNum;nextCo++)
						{
							if(IsSameCubeType(copiedData[c1cox,c1coy],c1cox,nextCo,ref copiedData,ref copiedCubeData))
							{
								DestroyAndGrowAroundCube(c1cox,nextCo,ref testBoolArray,ref growCubeFlags,ref growCubeTurn,
								                          selectedWindowRow,cubeLineNum,ref copiedCubeData);
							}
							else
							{
								break;
							}
						}
						for(nextCo = c1coy-1;nextCo>=0;nextCo--)
						{
							if(IsSameCubeType(copiedData[c1cox,c1coy],c1cox,nextCo,ref copiedData,ref copiedCubeData))
							{
								DestroyAndGrowAroundCube(c1cox,nextCo,ref testBoolArray,ref growCubeFlags,ref growCubeTurn,
								                          selectedWindowRow,cubeLineNum,ref copiedCubeData);
							}
							else
							{
								break;
							}
						}
					}
					if(v2 >= 3)
					{
						DestroyAndGrowAroundCube(c2cox,c2coy,ref testBoolArray,ref growCubeFlags,ref growCubeTurn,
						                          selectedWindowRow,cubeLineNum,ref copiedCubeData);
						for(nextCo = c2coy+1;nextCo<cubeLineNum;nextCo++)
						{
							if(IsSameCubeType(copiedData[c2cox,c2coy],c2cox,nextCo,ref copiedData,ref copiedCubeData))
							{
								DestroyAndGrowAroundCube(c2cox,nextCo,ref testBoolArray,ref growCubeFlags,ref growCubeTurn,
								                          selectedWindowRow,cubeLineNum,ref copiedCubeData);
							}
							else
							{
								break;
							}
						}
						for(nextCo = c2coy-1;nextCo>=0;nextCo--)
						{
							if(IsSameCubeType(copiedData[c2cox,c2coy],c2cox,nextCo,ref copiedData,ref copiedCubeData))
							{
								DestroyAndGrowAroundCube(c2cox,nextCo,ref testBoolArray,ref growCubeFlags,ref growCubeTurn,
								                          selectedWindowRow,cubeLineNum,ref copiedCubeData);
							}
							else
							{
								break;
							}
						}
					}
				}
				
			}
			
			if(testFlag)
			{
				OutputLog("CaculateAllMovesScores  calculate normal scores");
			}
			// 普通的计算
			for(int i=CurrentWindowStartRow;i<CurrentWindowStartRow+StageManager.WINDOW_ROWS;i++)
			{
				for(int j=0;j<cubeLineNum;j++)
				{
					// Sums over the WINDOW_ROWS rows starting at CurrentWindowStartRow. A
					// destroyed cell adds DestroyCubeScore; only a cell that is not destroyed can
					// add GrowCubeScore with its grow count.
					if(testBoolArray[i,j])
					{
						int t1Score = DestroyCubeScore(i,j);
						if(testFlag)
						{
							OutputLog("DestroyCubeScore ["+i+","+j+"] destroy cube score="+t1Score);
						}
						moveOV.Score+=t1Score;
					}
					else if(growCubeFlags[i,j])
					{
						int t2Score = GrowCubeScore(i,j,growCubeTurn[i,j]);
						if(testFlag)
						{
							OutputLog("GrowCubeScore ["+i+","+j+"] grow cube score="+t2Score);
						}
						moveOV.Score+=t2Score;
					}
				}
			}
			
			// 回复数组
			for(int i=CurrentWindowStartRow;i<selectedWindowRow;i++)
			{
				for(int j=0;j<colum;j++)
				{
					// Restores the grids so that the next move starts from the real board with no
					// marks.
					copiedData[i,j] = _data[i,j];
					copiedCubeData[i,j] = _cubeData[i,j];
					growCubeFlags[i,j] = false;
					growCubeTurn[i,j] = 0;
					testBoolArray[i,j] = false;
				}
			}
		}

        if (testFlag)
        {
            // Writes every move's final score straight to the log file; with an empty list the
            // method returned earlier, so nothing is written.
            OutputAllPossibleMovesScore();
        }
	}

	/**
	 * 输出标志数组
	 */
	void OutputTestArray(ref bool[,] flags,int r,int c)
	{
		// Logs the first r by c cells of a flag grid, one line per first-coordinate index, as 1
		// for true and 0 for false.
		OutputLog("OutputTestArray enter ===================");
		string oString=string.Empty;
		for(int i=0;i<r;i++)
		{
			for(int j=0;j<c;j++)
			{
				oString=oString+"  "+(flags[i,j]?"1":"0");
			}
			OutputLog(oString);
			oString=string.Empty;
		}
		OutputLog("OutputTestArray enter ===================");
    }
    
    /**
     * 执行下一步
     */
    void DoNextStep()
    {
        // One automated turn: list the legal swaps, score them and play the best one. With no
        // swap, control goes back to WaitForNextStep, which waits half a second before looking
        // again.
        bool tFlag=false;
        tFlag=true;
        if(tFlag)
        {
            OutputLog("DoNextStep enter");
        }
        // 计算所有可能的移动
        GetAllPossibleMoves();
        if(tFlag)
        {
            OutputLog("DoNextStep get total ["+allPossibleMovesList.Count+"] moves");
        }
        // 计算所有移动的分数
        CaculateAllMovesScores();
        // 如果没有可用的情况直接退出
        if(allPossibleMovesList.Count <= 0)
        {
             // Returning here keeps the selection below from reading element 0 of an empty list.
             StartCoroutine(WaitForNextStep());
            return;
        }
        // 选出最高分的DoMove
        MoveOV selectedMOV = allPossibleMovesList[0] as MoveOV;
        // The strict < keeps the earliest of equally scored moves; for scores 150, 210 and 210 the
        // second move is chosen.
        foreach(MoveOV everyOV in allPossibleMovesList)
        {
            if(selectedMOV.Score < everyOV.Score)
            {
                selectedMOV = everyOV;
            }
        }
        // 组织数据直接输出
        int s_direction = 0;
        int c1cox = selectedMOV.Cube1Script.GetCOX();
        int c1coy = selectedMOV.Cube1Script.GetCOY();
        int c2cox = selectedMOV.Cube2Script.GetCOX();
        int c2coy = selectedMOV.Cube2Script.GetCOY();
        // Encodes where cube2 lies relative to cube1 for NotifyCubeDragged. The value is 1 when
        // cube2's first coordinate is larger and 2 when it is smaller; otherwise it is 4 when
        // cube2's second coordinate is larger and 3 when it is smaller. It stays 0 if both
        // coordinates match.
        if(c1cox<c2cox)
        {
            s_direction=1;
        }
        else if(c1cox>c2cox)
        {
            s_direction=2;
        }
        else if(c1coy<c2coy)
        {
            s_direction=4;
        }
        else if(c1coy>c2coy)
        {
            s_direction=3;
        }
        
        // 准备输出regression数据
        OutputSelectedMove(selectedMOV);
        
        // 模拟触发一次移动
        if(tFlag)
        {
            OutputLog("DoNextStep Trigger a move");
        }
        // Replays input on cube1: a press at its cell with a zero vector, then a drag in
        // s_direction.
        NotifyCubePress(c1cox,c1coy,selectedMOV.Cube1Script,new UnityEngine.Vector3(0,0,0));
        NotifyCubeDragged(c1cox,c1coy,s_direction,selectedMOV.Cube1Script.gameObject); 
    }
	
	/**
     * 等待下一下
     */
    IEnumerator WaitForNextStep()
    {
		OutputLog("WaitForNextStep  =======");
		// The guard flag stops overlapping coroutines from issuing two moves at once. A second
		// call while one is waiting only logs. It is cleared before DoNextStep, so that the wait
		// DoNextStep starts when it finds no move runs.
		if(!_waitingForNextStepFlag && _gamePlaying)
		{
			_waitingForNextStepFlag = true;
			// The last look found no move: wait before the next, else DoNextStep calls straight back.
			if(allPossibleMovesList.Count <= 0)
			{
				yield return new WaitForSeconds(0.5f);
			}
			// 如果有正在移动的就一直等待
			while(HaveMuskMoving()||HaveMovingCubes()||_pendingCheckFruitsMoveFlag||_pendingCheckIfCanSwitch)
			{
				yield return new WaitForSeconds(0.5f);
				OutputLog("WaitForNextStep  waiting 0.5 seconds");
				{
					// Stops polling once the game is no longer playing, so the coroutine ends
					// instead of waiting forever.
					if(!_gamePlaying)
					{
						break;
					}
				}
			}
			 // 如果没有的话等待一定时间看效果
			if(_gamePlaying)
			{
				OutputCurrentState();
				// A screenshot is taken on every step when autoTestCaptureSnapshotFlag is set, and
				// otherwise only when StageMoves is 1 or less. Application.CaptureScreenshot saves
				// at the end of the frame, so the 0.2 s wait lets it capture the board before the
				// next move starts.
				if(autoTestCaptureSnapshotFlag)
				{
					// Stage 5, loop 3 and 12 moves give Snaps/Level_5_Loop_3_Moves_12.png.
					Application.CaptureScreenshot("Snaps/Level_"+UserManager.GetInstance().Stage+"_Loop_"+loopTime+"_Moves_"+StageManager.GetInstance().StageMoves+".png");
					yield return new WaitForSeconds(0.2f);
				}
				else if(StageManager.GetInstance().StageMoves <= 1)
				{
					Application.CaptureScreenshot("Snaps/Level_"+UserManager.GetInstance().Stage+"_Loop_"+loopTime+"_Moves_"+StageManager.GetInstance().StageMoves+".png");
					yield return new WaitForSeconds(0.2f);
				}
				_waitingForNextStepFlag=false;
				DoNextStep();
			}
			else
			{
				// Clearing the flag here too lets a later call start a new wait.
				_waitingForNextStepFlag=false;
			}
		}
		else
		{
			OutputLog("WaitForNextStep  dummy");
		}
	}
	
	#endregion
	
	#region Test methords
	
	void OutputLog(string s)
	{
		// Messages collect in outputLogBufferString. Once it exceeds OUTPUT_LOG_BUFFER_LEN, the
		// whole buffer is appended to the log file and the new message starts a fresh buffer. The
		// length is checked before each append, so the buffer can run one message past the limit.
		if(!AutoTest)
		{
			return;
		}
		// 避免文件过多错误，定义一个log输出缓冲区，到指定区域在输出
		if(outputLogBufferString.Length > OUTPUT_LOG_BUFFER_LEN)
		{
			logResultWriter = logResultFileInfo.AppendText();
			logResultWriter.WriteLine(outputLogBufferString);
			logResultWriter.Close();
			logResultWriter.Dispose();
			outputLogBufferString = s + '\n';
		}
		else
		{
			outputLogBufferString+=s;
			outputLogBufferString+='\n';
		}
	}
	
	void OutputSelectedMove(MoveOV selectMove)
	{
		// Writes straight to the log file, bypassing both the buffer and the AutoTest check, so
		// this line can appear ahead of buffered messages that were logged earlier.
		logResultWriter = logResultFileInfo.AppendText();
		logResultWriter.WriteLine("            --Trigger Move["+selectMove.Cube1Script.GetCOX()
		                          +","+selectMove.Cube1Script.GetCOY()+"] to ["+selectMove.Cube2Script.GetCOX()
		                          +","+selectMove.Cube2Script.GetCOY()+"].Score="+selectMove.Score);
		logResultWriter.Close();
		logResultWriter.Dispose();
	}
	
	void OutputAllPossibleMovesScore()
	{
		logResultWriter = logResultFileInfo.AppendText();
		// One line per candidate in list order, giving both cells and the final score.
		foreach(MoveOV move in allPossibleMovesList)
		{
			logResultWriter.WriteLine("            Move["+move.Cube1Script.GetCOX()
			                          +","+move.Cube1Script.GetCOY()+"] to ["+move.Cube2Script.GetCOX()
			                          +","+move.Cube2Script.GetCOY()+"].Score="+move.Score);
		}
		logResultWriter.Close();
		logResultWriter.Dispose();
	}
	
	void OutputCurrentState()
	{
		// Appends one progress line: moves padded to two digits (7 becomes 07), each of the four
		// gather counts and targets padded to three digits, and the window start row.
		testResultWriter = testResultFileInfo.AppendText();
		testResultWriter.WriteLine("        Moves["+StageManager.GetInstance().StageMoves.ToString("00")+"] Target-1["+ StageManager.GetInstance().GetGatherNum(1).ToString("000")+
		                           "/"+StageManager.GetInstance().GetGatherTarget(1).ToString("000")+"] Target-2["+ StageManager.GetInstance().GetGatherNum(2).ToString("000")+
		                           "/"+StageManager.GetInstance().GetGatherTarget(2).ToString("000")+"] Target-3["+ StageManager.GetInstance().GetGatherNum(3).ToString("000")+
		                           "/"+StageManager.GetInstance().GetGatherTarget(3).ToString("000")+"] Target-4["+ StageManager.GetInstance().GetGatherNum(4).ToString("000")+
		                           "/"+StageManager.GetInstance().GetGatherTarget(4).ToString("000")+"] start row="+CurrentWindowStartRow.ToString("00"));
		testResultWriter.Close();
		testResultWriter.Dispose();
	}
	
	void OutputLoopLine()
	{
		testResultWriter = testResultFileInfo.AppendText();
		testResultWriter.WriteLine("    Start Test Loop ["+loopTime+"] ");
		testResultWriter.Close();
		testResultWriter.Dispose();
	}
	
	void OutputLevelLine()
	{
		testResultWriter = testResultFileInfo.AppendText();
		testResultWriter.WriteLine("Start Test Level ["+currentTestStage+"] ====");
		testResultWriter.Close();
		testResultWriter.Dispose();
	}
	
	void CloseTestResultFile()
	{
		testResultWriter.Close();
		testResultWriter.Dispose();
	}
	
	void OpenTestResultFile()
	{
		// Deletes any previous result and log files so each run starts empty. The FileInfo objects
		// only hold paths; AppendText creates each file on its first write.
		string path = Application.dataPath+"//AutoTestResult.txt";
		if(File.Exists(path))
		{
			File.Delete(path);
		}
		// Create result file
		testResultFileInfo = new FileInfo(path);
		
		// Create Log
		string logResultPath = Application.dataPath+"//AutoTestLog.txt";
		if(File.Exists(logResultPath))
		{
			File.Delete(logResultPath);
		}
		logResultFileInfo = new FileInfo(logResultPath);
	}
	
	#endregion
	
	#region 测试相关接口
	
	//========================================================= 测试相关接口 =====================
	
	/*
	 * 当闪屏窗口显示的时候开始自动测试
	 */
	public void NotifySplashViewShowed()
	{
		if(AutoTest)
		{
			// The move list must exist before the first DoNextStep; the counters start at loop 1
			// of AutoTestStartLevel.
			allPossibleMovesList = new ArrayList();
			
			loopTime = 1;
			currentTestStage = AutoTestStartLevel;
			
			OpenTestResultFile();
			OutputLevelLine();
			
			StartNextTestLoop();
		}
	}
	
	/*
	 * 当游戏窗口显示的时候
	 */
	public void NotifyGameViewShowed()
	{
		;
	}
	
	/*
	 * 当地图窗口显示的时候
	 */
	public void NotifyMapViewShowed()
	{
		;
	}
	
	/*
	 * 当步数用完窗口显示的时候开始下一轮测试
	 */
	public void NotifyOutmoveWindowShowed()
	{
		if(AutoTest)
		{
			loopTime++;
			// Each level is played in 10 loops, numbered 1 to 10, before the next level starts.
			if(loopTime > 10)
			{
				loopTime = 1;
				currentTestStage++;
			}
			// Sets the stage for the next loop; after loop 10 of stage 4, for example, the counter
			// resets to 1 and stage 5 is set.
			UserManager.GetInstance().Stage = currentTestStage;
			GameDestroy();
			MessageWindow.GetInstance().CloseOutMovesWindow();
			// The level header is written before every loop, not only when the level changes, so
			// it repeats ten times for each level.
			OutputLevelLine();
			
			StartNextTestLoop();
		}
	}
	
	/*
	 * 当胜利窗口显示的时候开始下一轮测试
	 */
	public void NotifyVictoryWindowShowed()
	{
		if(AutoTest)
		{
			loopTime++;
			if(loopTime > 10)
			{
				loopTime = 1;
				currentTestStage++;
			}
			UserManager.GetInstance().Stage = currentTestStage;
			// Unlike the out-of-moves path, no window is closed here; the board is still destroyed
			// before the next loop.
			GameDestroy();
			OutputLevelLine();
			
			StartNextTestLoop();
		}
	}
	
	/*
	 * 当关卡失败窗口显示的时候开始下一轮测试
	 */
	public void NotifyStageFailedWindowShowed()
	{
		if(AutoTest)
		{
			loopTime++;
			if(loopTime > 10)
			{
				loopTime = 1;
				currentTestStage++;
			}
			UserManager.GetInstance().Stage = currentTestStage;
			
			// This path calls StageFailedClose instead of GameDestroy before the next loop starts.
			MessageWindow.GetInstance().StageFailedClose();
			
			OutputLevelLine();
			
			StartNextTestLoop();
		}
	}
	
	#endregion
	
	#region 暂时不用
	
	public void DisplayBorders()
	{
	}
	
	#endregion
}
