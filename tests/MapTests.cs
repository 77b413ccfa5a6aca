/*
 * Reaches the level map from the title with a given save and checks it as a player sees it. The
 * tests cover the camera's glide and drag limits, markers and their preview, the lives countdown,
 * the settings sliders and what they save, the records and achievements panels, and the link. The
 * checks read Game.Screen's text, MAIN's statics and the scene's objects.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MapTests
{
	static void ToMap(int level, int lives, params float[] records)
	{
		Game.StartAt(level, lives, records);
		Game.Play("tap 300 300", "wait 1.5");
		Assert.Equal("map", Application.loadedLevelName);
	}

	/// <summary>
	/// Finds the side tab whose action matches, such as settings, records or achiv.
	/// </summary>
	static map_lateral Tab(string action) => Game.Find<map_lateral>(t => t.action == action);

	[Fact]
	public void CameraGlidesToTheLevelAndAnOpenMarkerPreviewsLoadsOrCloses()
	{
		ToMap(3, 5);
		string screen = Game.Screen;
		Assert.Contains("text  \"3\"", screen);
		// With level 3 unlocked, marker 4 shows dimmed and marker 5 not at all.
		Assert.Matches("text  \"4\" at [0-9 ]+ \\(dim\\)", screen);
		Assert.DoesNotContain("text  \"5\"", screen);
		Game.Play("wait 3");
		Assert.InRange(Camera.main.transform.position.y, 15.2f, 15.9f);

		Game.Marker(3);
		Game.Play("wait 0.6");
		Assert.Contains("label \"Level 3 / <color=orange><size=18>0</size></color> /  / PLAy\" at 300 512", Game.Screen);
		Game.Play("tap 300 100", "wait 1.2");
		Assert.DoesNotContain("Level 3", Game.Screen);
		Game.Marker(3);
		Game.Play("wait 1", "tap 300 512", "wait 1");
		Assert.Equal("map", Application.loadedLevelName);
		Game.Play("wait 1");
		// PLAy loads the level after a delay: the scene is still the map 1 s after the tap and
		// level 3 after 2 s.
		Assert.Equal("3", Application.loadedLevelName);
	}

	[Fact]
	public void DragScrollsTheMapWithinItsBounds()
	{
		ToMap(1, 5);
		// One long drag raises the camera past 20. Forty drags pin it at map_max_y, and sixty the
		// other way hold it at 14.7 or more.
		Game.Play("drag 300 900 300 100 0.2", "wait 1");
		float y = Camera.main.transform.position.y;
		Assert.InRange(y, 20, MAIN.map_max_y);
		for (int i = 0; i < 40; i++) Game.Play("drag 300 1000 300 0 0.1");
		Game.Play("wait 3");
		Assert.InRange(Camera.main.transform.position.y, MAIN.map_max_y - 1, MAIN.map_max_y);
		for (int i = 0; i < 60; i++) Game.Play("drag 300 0 300 1000 0.1");
		Game.Play("wait 3");
		Assert.InRange(Camera.main.transform.position.y, 14.7f, 20);
		Assert.Equal(-10, Camera.main.transform.position.z);
	}

	[Fact]
	public void LockedMarkerOrNoLivesOpensNoPreview()
	{
		ToMap(1, 5);
		Game.Marker(2);
		Game.Play("wait 1");
		Assert.DoesNotContain("label", Game.Screen);
		ToMap(1, 0);
		Game.Marker(1);
		Game.Play("wait 1");
		Assert.DoesNotContain("label", Game.Screen);
	}

	[Fact]
	public void HeartsCountDownToTheNextLifeAndNeverPassFive()
	{
		ToMap(1, 4);
		// 597 seconds into a 600-second period leaves 3 s, shown as 0:03, and 4 s later the fifth
		// life comes.
		MAIN.current_time = 600 * 5000 + 597;
		Game.Play("wait 0.2");
		Assert.Contains("text  \"0:03\"", Game.Screen);
		Assert.Equal(4, Engine.SceneObjects<SpriteRenderer>().Count(r => r.name == "heart_full(Clone)"));
		Game.Play("wait 4");
		Assert.Equal(5, MAIN.vite);
		Assert.Equal(5, Engine.SceneObjects<SpriteRenderer>().Count(r => r.name == "heart_full(Clone)"));
		Assert.DoesNotContain(":", Game.Screen.Split('\n').First(l => l.StartsWith("text")));
		MAIN.current_time = 600 * 5001 + 597;
		// With five lives, the end of the next period adds none.
		Game.Play("wait 4");
		Assert.Equal(5, MAIN.vite);
	}

	[Fact]
	public void SettingsSetByDragAreSavedWhenThePanelCloses()
	{
		ToMap(1, 5);
		Game.Tap(Tab("settings"));
		Game.Play("wait 0.5", "drag 150 601 400 601 1", "drag 300 498 200 498 0.5");
		Assert.Equal(0.75f, AudioListener.volume, 3);
		Assert.Contains("\"SENSIBILITy: 52%\"", Game.Screen);
		Game.Tap(Tab("settings"));
		// Restart resets MAIN's statics, so the sensibility of 0.5 can only come back from the
		// save written when the panel closed.
		Game.Restart();
		Assert.Equal(0.75f, AudioListener.volume, 3);
		Assert.Equal(0.5f, MAIN.sensibility, 3);

		// On a landscape screen the sliders span the width too.
		ToMap(1, 5);
		Screen.width = 1024;
		Screen.height = 600;
		Game.Tap(Tab("settings"));
		Game.Play("wait 0.5", "drag 400 352 800 352 1", "drag 400 292 800 292 1");
		// On a 1024 × 600 screen, a 400-pixel drag is expected to give 630/684 for volume and
		// 630/(1024/1.5 − 340), about 1.84, for sensibility.
		Assert.Equal(630 / 684f, MAIN.volume, 3);
		Assert.Equal(630 / (1024 / 1.5f - 340), MAIN.sensibility, 3);
	}

	[Fact]
	public void RecordsPanelListsLevelsWithGroupedScores()
	{
		ToMap(2, 5, 1234567, 2500);
		Game.Tap(Tab("records"));
		Game.Play("wait 0.2");
		// Scores are grouped by dots, so 1234567 shows as 1.234.567, and the rows step down 85
		// pixels, from 745 to 660.
		Assert.Contains("label \"1\" at 184 745\nlabel \"1.234.567\" at 402 745\nlabel \"2\" at 184 660\nlabel \"2.500\" at 402 660", Game.Screen);
	}

	[Fact]
	public void AchievementsFollowTheCurrentLevel()
	{
		ToMap(1, 5);
		Game.Tap(Tab("achiv"));
		Game.Play("wait 1");
		Assert.Contains("\"No achievements yet\"", Game.Screen);
		ToMap(60, 5);
		Game.Play("wait 6");
		Game.Tap(Tab("achiv"));
		Game.Play("wait 1");
		Assert.Equal(5, MAIN.n_achiv);
		Assert.Equal(5, Engine.SceneObjects<achiv_alpha>().Count());
		Assert.DoesNotContain("No achievements", Game.Screen);
		// Dragging the list down brings the Level 56 entry into view.
		Game.Play("drag 300 300 300 900 0.5", "wait 0.5");
		Assert.Contains("\"Level 56 passed\"", Game.Screen);
	}

	[Fact]
	public void LinkOpensItsAddress()
	{
		ToMap(1, 5);
		StringWriter output = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(output);
		Game.Tap(Game.Find<click_open_link>(l => true));
		Console.SetOut(console);
		// The tap's console output is captured and must be the single OpenURL line with the link's
		// address.
		Assert.Equal("OpenURL http://bubble-server.example/bubblepop/", output.ToString().Trim());
	}
}
