using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class AutoTestTests
{
	// Runs the auto test on one stage in a fresh folder until the run passes it or the frames run
	// out, and gives AutoTestResult.txt.
	static string RunAutoTest(int stage, int frames)
	{
		string folder = Directory.GetCurrentDirectory();
		string temp = Directory.CreateTempSubdirectory().FullName;
		Directory.SetCurrentDirectory(temp);
		try
		{
			UnityEngine.Random.InitState(1);
			Scene.Build(true, stage, stage);
			for (int i = 0; i < frames && UserManager.GetInstance().Stage <= stage; i++)
			{
				PlayerLoop.Step();
			}
			return File.ReadAllText(Path.Combine(temp, "AutoTestResult.txt"));
		}
		finally
		{
			Directory.SetCurrentDirectory(folder);
			Directory.Delete(temp, true);
		}
	}

	// Stage 3 with this seed once stalled on a move that the scan listed and the swap refused.
	[Fact]
	public void AutoTestPlaysTheStageTenTimes()
	{
		string result = RunAutoTest(3, 30000);
		Assert.Equal(4, UserManager.GetInstance().Stage);
		string[] levels = Regex.Matches(result, @"Start Test Level \[(\d+)\]").Select(m => m.Groups[1].Value).ToArray();
		string[] loops = Regex.Matches(result, @"Start Test Loop \[(\d+)\]").Select(m => m.Groups[1].Value).ToArray();
		// Ten loops of stage 3, then the run stops as stage 4's first loop starts.
		Assert.Equal(Enumerable.Repeat("3", 10).Append("4"), levels);
		Assert.Equal(Enumerable.Range(1, 10).Append(1).Select(n => n.ToString()), loops);
		Assert.True(Regex.Matches(result, @"Moves\[\d+\] Target-1\[\d+/002\]").Count >= 10);
	}

	// Stage 94's two cells never make a line: DoNextStep finds no move and waits to look again.
	[Fact]
	public void AutoTestLooksAgainWhenNoMoveIsLeft()
	{
		string result = RunAutoTest(94, 300);
		Assert.True(Regex.Matches(result, @"Moves\[05\]").Count > 2);
	}
}
