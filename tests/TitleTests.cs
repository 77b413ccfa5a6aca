/*
 * Starts the game on the title scene with chosen connectivity, save contents and cheat file. It
 * checks the title text and the fade to the map, and how lives (MAIN.vite) are refilled from the
 * saved time against server time, including the rewritten save.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class TitleTests
{
	[Fact]
	public void NoServerShowsNoConnectionAndStaysOnTitle()
	{
		Game.Start(online: false);
		Assert.Contains("\"No Connection.\"", Game.Screen);
		Game.Play("tap 300 300", "wait 2");
		Assert.Equal("title", Application.loadedLevelName);
	}

	[Fact]
	public void FreshStartShowsPlayAndTapFadesToMap()
	{
		Game.Start();
		Assert.Contains("\"PLAy\"", Game.Screen);
		Assert.Equal(5, MAIN.vite);
		Assert.True(File.Exists(Path.Combine(Game.dir, "save.txt")));
		Game.Play("tap 300 300", "wait 0.3");
		// After 0.3 s the fade is still on the title, and by 0.8 s the map is loaded.
		Assert.Equal("title", Application.loadedLevelName);
		Game.Play("wait 0.5");
		Assert.Equal("map", Application.loadedLevelName);
	}

	[Fact]
	public void LivesEarnedAwayAreAddedFromTheRunningCountdown()
	{
		long then = Game.ServerTime() - 1900;
		Game.Start(Game.Save(1, 2, then));
		// first is the number of seconds from then to the next 600-second mark. For example, then
		// % 600 = 100 gives first = 500. With away = 1900 the expected lives are min(5, 2 + 1 +
		// 1400 / 600) = 5.
		int first = 600 - (int)(then % 600), away = MAIN.current_time - (int)then;
		Assert.InRange(away, 1900, 1902);
		Assert.Equal(System.Math.Min(5, 2 + 1 + (away - first) / 600), MAIN.vite);
		// The save is rewritten with the level, the new lives and current_time as its first three
		// lines.
		Assert.StartsWith("1\n" + MAIN.vite + "\n" + MAIN.current_time + "\n", File.ReadAllText(Path.Combine(Game.dir, "save.txt")).Replace("\r", ""));
	}

	[Fact]
	public void CheatFileCostsALifeAndLivesStayInZeroToFive()
	{
		// A save stamped a few seconds ahead of the server earns no life.
		long soon = Game.ServerTime() + 5;
		Game.Start(Game.Save(1, 3, soon), cheat: true);
		// The cheat file takes a life (3 becomes 2) and is deleted. At 0 no life is taken, and
		// 100000 seconds away fills 4 up to the cap of 5.
		Assert.Equal(2, MAIN.vite);
		Assert.False(File.Exists(MAIN.cheatpath));
		Game.Start(Game.Save(1, 0, soon), cheat: true);
		Assert.Equal(0, MAIN.vite);
		Game.Start(Game.Save(1, 4, soon - 100000));
		Assert.Equal(5, MAIN.vite);
	}
}
