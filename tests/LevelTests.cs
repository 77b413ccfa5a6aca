using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelTests
{
	/// <summary>
	/// Keeps only the screen's label lines. With none shown it is the empty string, which the tests
	/// use to see that a panel has closed.
	/// </summary>
	static string Label => string.Join("\n", Game.Screen.Split('\n').Where(l => l.StartsWith("label")));

	[Fact]
	public void HoldingAStripAimsAndATapShootsABubbleThatBouncesSticksAndSnaps()
	{
		// Plays whole levels as a player would: each test unlocks a level with Game.StartLevel and
		// often swaps the board for a few bubbles with Game.Board. It then feeds taps, holds and
		// waits through Game.Play and reads MAIN's statics, the scene's objects and Game.Screen's
		// text. The tests share those statics and the scene, so they run one at a time, each from
		// a fresh start.
		Game.StartLevel(4);
		Game.Board((1, -2.4f, 18.9f));
		// Holding at (500, 300) for two seconds turns the cannon, and the test expects it to stop
		// at -77 degrees.
		Game.Play("hold 500 300 2");
		Assert.Equal(-77, Mathf.RoundToInt(Angle()));
		Game.Play("tap 300 300");
		Assert.Equal(1, MAIN.tiro_n);
		marble shot = MAIN.lastlaunched.GetComponent<marble>();
		List<float> xs = new List<float>();
		for (int i = 0; i < 180 && shot.status == "launch"; i++)
		{
			Engine.Frame();
			xs.Add(shot.transform.position.x);
		}
		Assert.Equal("placed", shot.status);
		// A bounce shows as x first growing and later shrinking from one frame to the next.
		Assert.True(xs[1] > xs[0] && xs.Zip(xs.Skip(1)).Any(p => p.Second < p.First), "bounced off the right wall");
		Game.Play("wait 0.5");
		Vector3 p = shot.transform.position;
		// Once settled, the shot's y and x must be whole multiples of 0.7 and 0.4 to three
		// decimals; 18.2, for one, is 26 × 0.7.
		Assert.Equal(0, p.y / 0.7f - Mathf.Round(p.y / 0.7f), 3);
		Assert.Equal(0, p.x / 0.4f - Mathf.Round(p.x / 0.4f), 3);
	}

	static float Angle()
	{
		float z = Game.Find<cannon>(c => true).transform.rotation.eulerAngles.z;
		// eulerAngles wraps into 0 to 360, so an angle above 180 is made negative: 283 becomes
		// -77.
		return z > 180 ? z - 360 : z;
	}

	[Fact]
	public void NextColourIsNeverOneGoneFromTheBoard()
	{
		Game.StartLevel(4);
		Game.Board((2, -2.4f, 18.9f), (2, 2.4f, 18.9f));
		for (int i = 0; i < 6; i++)
		{
			Game.Play("tap 300 300", "wait 1.5");
			HashSet<string> onBoard = Game.Bubbles.Select(g => g.name).ToHashSet();
			// After each shot, the second colour in the queue must still be among the names on the
			// board.
			Assert.Contains("marble_" + Game.Next(2), onBoard);
		}
	}

	[Fact]
	public void AGroupOfThreePopsAndBubblesCutOffFallAndScore()
	{
		Game.StartLevel(4);
		int s = Game.Next(), other = s % 4 + 1;
		// A straight shot lands left of the bubble above it, at (-0.4, 18.2).
		Game.Board((other, 2.4f, 18.9f), (other, 0, 18.9f), (other, -0.8f, 18.9f), (other, -1.2f, 18.2f), (other, -1.6f, 17.5f), (other, -2.0f, 16.8f));
		Game.Play("tap 300 300", "wait 2");
		Assert.Equal(new[] { "marble_" + other }, Game.Bubbles.Select(g => g.name).ToArray());
		// The expected score is 640, written as its parts 4 × 100 + 2 × 100 + 40, and only one
		// bubble, of colour other, is to be left.
		Assert.Equal(4 * 100 + 2 * 100 + 40, MAIN.score);
	}

	[Fact]
	public void TwoOfAColourDoNotPop()
	{
		Game.StartLevel(4);
		int s = Game.Next();
		Game.Board((s, 0, 18.9f), (s % 4 + 1, 2.4f, 18.9f));
		Game.Play("tap 300 300", "wait 1.5");
		Assert.Equal(3, Game.Bubbles.Length);
		Assert.Equal(0, MAIN.score);
	}

	/// <summary>Leaves two bubbles that the next straight shot pops with itself.</summary>
	static void ClearWithOneShot()
	{
		Game.Board((1, 0, 18.9f), (1, -0.8f, 18.9f));
		Game.Play("tap 300 300", "wait 1");
	}

	[Fact]
	public void ClearingTheLastBubbleWinsKeepsTheRecordAndNextLoadsTheNextLevel()
	{
		Game.StartLevel(4);
		ClearWithOneShot();
		Assert.True(MAIN.won);
		Assert.StartsWith("face face_", Game.Screen.Split('\n').First(l => l.StartsWith("face")));
		Assert.Contains(Game.Find<SpriteRenderer>(r => r.name == "face").sprite.name, new[] { "face_8", "face_9" });
		// The results appear in steps: the title line after 0.6 s, then 300 points with the x10
		// time multiplier 1.5 s later, then the total 3.000 (300 × 10, dot-grouped) 3 s after
		// that.
		Game.Play("wait 0.6");
		Assert.Contains("label \"Lv. 4 cleared! / <color=red>", Label);
		Game.Play("wait 1.5");
		Assert.Contains("<color=red>300</color><color=green> x10</color>", Label);
		Game.Play("wait 3");
		Assert.Contains("<color=red>3.000</color>\"", Label);
		// Level 4's record is at index 3, one below the level number.
		Assert.Equal(3000f, (float)MAIN.records[3]);
		Assert.Contains("label \"Next\" at 430 376", Label);
		Game.Play("tap 430 376", "wait 1.6");
		Assert.Equal("5", Application.loadedLevelName);
		Assert.Equal(5, MAIN.current_level);
		// A save begins with level and lives (see Game.Save), so level 5 is now unlocked and the 5
		// lives are kept.
		Assert.StartsWith("5\n5\n", File.ReadAllText(Path.Combine(Game.dir, "save.txt")).Replace("\r", ""));
	}

	[Fact]
	public void TimeMultiplierFallsEveryEightSecondsAndBackGoesToTheMap()
	{
		Game.StartLevel(4);
		Game.Play("wait 17");
		// The multiplier drops by one every 8 s, so after 17 s two drops take it from 10 to 8, and
		// the clear scores 300 × 8 = 2400.
		Assert.Equal(8, MAIN.timer_mul);
		ClearWithOneShot();
		Game.Play("wait 2");
		Assert.Contains("<color=red>300</color><color=green> x8</color>", Label);
		Game.Play("tap 170 376", "wait 1.6");
		Assert.Equal("map", Application.loadedLevelName);
		Assert.Equal(2400f, (float)MAIN.records[3]);
	}

	[Fact]
	public void NextAfterTheLastLevelGoesToTheMap()
	{
		Game.StartLevel(4);
		Engine.LoadScene(MAIN.LAST_LEVEL.ToString());
		Engine.Run(1);
		ClearWithOneShot();
		Game.Play("wait 1", "tap 430 376", "wait 1.6");
		Assert.Equal("map", Application.loadedLevelName);
	}

	[Fact]
	public void ABubbleStuckBelowTwelveLosesALifeAndRetryReloads()
	{
		Game.StartLevel(4, 2);
		int s = Game.Next(), other = s % 4 + 1;
		List<(object, float, float)> column = new List<(object, float, float)>();
		// Ten rows run down from 18.9 in steps of 0.7, with x alternating between 0 and -0.4, and
		// no row has the shot's colour. The shot therefore pops nothing and sticks under the
		// lowest row at 12.6, near 11.9, which is below twelve.
		for (int r = 0; r < 10; r++) column.Add((r % 2 == 0 ? other : other % 4 + 1 == s ? s % 4 + 1 : other % 4 + 1, r % 2 == 0 ? 0 : -0.4f, 18.9f - 0.7f * r));
		Game.Board(column.ToArray());
		Game.Play("tap 300 300", "wait 1");
		Assert.True(MAIN.lost);
		Assert.Equal(1, MAIN.vite);
		Game.Play("wait 3");
		Assert.Contains("label \"Level 4 Lost /  ❤ ♡ ♡ ♡ ♡ \"", Label);
		Assert.Contains("label \"Retry\" at 430 376", Label);
		Assert.All(Game.Bubbles, g => Assert.Equal(0.2f, g.GetComponent<SpriteRenderer>().color.r));
		Game.Play("tap 430 376", "wait 1.6");
		Assert.Equal("4", Application.loadedLevelName);
		Assert.False(MAIN.lost);
		// Retry reloads level 4's own layout of 33 bubbles.
		Assert.Equal(7 + 6 + 7 + 6 + 7, Game.Bubbles.Length);
	}

	[Fact]
	public void RetryWithNoLivesLeftOrBackGoesToTheMap()
	{
		Game.StartLevel(4, 1);
		Game.Board((1, 0, 11.9f));
		// A bubble already at 11.9 loses the level after 4 s without a shot. With one life, lives
		// reach 0 and Retry leads to the map.
		Game.Play("wait 4");
		Assert.Equal(0, MAIN.vite);
		Game.Play("tap 430 376", "wait 1.6");
		Assert.Equal("map", Application.loadedLevelName);
		Game.StartLevel(4, 2);
		Game.Board((1, 0, 11.9f));
		Game.Play("wait 4", "tap 170 376", "wait 1.6");
		Assert.Equal("map", Application.loadedLevelName);
	}

	[Fact]
	public void QuitToMapCostsALifeOrResumes()
	{
		Game.StartLevel(4);
		Game.Play("tap 26 752", "wait 0.5");
		Assert.Contains("Quit to Map?", Label);
		Assert.True(MAIN.stop);
		Game.Play("tap 500 512", "wait 1.2");
		Assert.Equal("", Label);
		Assert.False(MAIN.stop);
		Game.Play("tap 26 752", "wait 0.5", "tap 26 752", "wait 1");
		Assert.Equal("", Label);
		Assert.False(MAIN.stop);
		Game.Play("tap 26 752", "wait 0.5", "tap 100 512", "wait 1.6");
		Assert.Equal("map", Application.loadedLevelName);
		Assert.Equal(4, MAIN.vite);
		Assert.False(File.Exists(MAIN.cheatpath));
		// Quitting costs one life, 5 to 4, and the save then begins with level 4 and 4 lives.
		Assert.StartsWith("4\n4\n", File.ReadAllText(Path.Combine(Game.dir, "save.txt")).Replace("\r", ""));
	}

	[Fact]
	public void TutorialWaitsForATapThenShowsTheBubblesOneByOne()
	{
		Game.StartLevel(1);
		Assert.Contains("\"Hold the lower corners to aim, tap the middle to shoot\"", Game.Screen);
		Assert.Empty(Game.Bubbles);
		Game.Play("wait 2");
		Assert.Empty(Game.Bubbles);
		Game.Play("tap 26 752", "wait 0.2");
		// 0.2 s after the first tap only 2 to 10 bubbles have appeared; two seconds later all 26
		// have.
		Assert.InRange(Game.Bubbles.Length, 2, 10);
		Game.Play("tap 26 752");
		Assert.Equal("", Label);
		Game.Play("wait 2");
		Assert.Equal(26, Game.Bubbles.Length);
		Assert.False(MAIN.is_tutorial);
		Assert.DoesNotContain("Hold the lower", Game.Screen);
	}

	[Fact]
	public void MusicFadesInAndOutAndTheRedLineWarnsOfLowBubbles()
	{
		Game.StartLevel(4);
		AudioSource music = Game.Find<AudioSource>(a => a.name == "music(Clone)");
		Assert.True(music.isPlaying);
		Assert.StartsWith("track_", music.clip.name);
		// The music fades in: between 0.1 and 0.4 at the start, then 0.4 to 0.45 after 1.5 s.
		Assert.InRange(music.volume, 0.1f, 0.4f);
		Game.Play("wait 1.5");
		Assert.InRange(music.volume, 0.4f, 0.45f);
		Assert.DoesNotContain("red_line", Game.Screen);
		Game.Board((1, 0, 18.9f), (2, 0.4f, 18.2f), (1, 0, 13.3f));
		Game.Play("wait 0.6");
		Assert.Contains("red_line red_line", Game.Screen);
		float before = music.volume;
		ClearWithOneShot();
		Game.Play("wait 0.2");
		Assert.True(music.volume < before);
		Game.StartLevel(5);
		Assert.Equal("level_music", Camera.main.GetComponent<AudioSource>().clip.name);
		Assert.Empty(Engine.SceneObjects<allmusic>());
	}
}
