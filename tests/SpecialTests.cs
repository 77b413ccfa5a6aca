/*
 * Checks the special bubble kinds and timed board events by driving a level through the Game
 * harness. Each test starts a level with StartLevel and lays bubbles at board coordinates with
 * Board. It then moves time forward with Play scripts of taps and waits, or frame by frame with
 * Engine.Frame. Assertions read bubble names, positions and alpha, marble fields, MAIN statics and
 * the Screen text dump.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SpecialTests
{
	/// <summary>
	/// Returns the bubble within 0.1 of (x, y), or null, so tests can name cells by board
	/// coordinates instead of list order.
	/// </summary>
	static GameObject At(float x, float y) =>
		Game.Bubbles.FirstOrDefault(g => Vector2.Distance(g.transform.position, new Vector2(x, y)) < 0.1f);

	// A straight shot lands left of the bubble above it, at (-0.4, 18.2), by (0, 18.9) and (-0.8, 18.9).

	[Fact]
	public void ACoveredBubbleIsNotPoppedByItsGroupButFreedByAClearLanding()
	{
		Game.StartLevel(2);
		int s = Game.Next();
		// For any non-negative s, s % 4 + 1 differs from s (s = 4 gives 1), so the two side
		// bubbles never match the shot. Index 0 is the s bubble at (0, 18.9).
		marble covered = Game.Board((s, 0, 18.9f), (s % 4 + 1, -0.8f, 18.9f), (s % 4 + 1, 2.4f, 18.9f))[0];
		covered.covered = true;
		Game.Play("wait 0.1");
		Assert.Contains("cover(Clone) cover", Game.Screen);
		Game.Play("tap 300 300", "wait 1.5");
		// Names are parsed from character 7, after "marble_". OrderBy(c => c != s) sorts false
		// before true, so the s colours come first: three s bubbles, then one of the other colour.
		Assert.Equal(new[] { s, s, s, s % 4 + 1 }, Game.Bubbles.Select(g => int.Parse(g.name.Substring(7))).OrderBy(c => c != s));
		// Assert.True on a Unity object uses its bool conversion, so this only checks that the
		// covered bubble was not destroyed.
		Assert.True(covered);
		Assert.False(covered.covered);
		// A score of 0 means nothing popped, even though the covered bubble touched its own
		// colour.
		Assert.Equal(0, MAIN.score);
		Assert.DoesNotContain("cover(Clone)", Game.Screen);
	}

	[Fact]
	public void AHiddenBubbleShowsWhenAShotLandsByIt()
	{
		Game.StartLevel(2);
		int s = Game.Next();
		Game.Board((s % 4 + 1, 0, 18.9f), (s % 4 + 1, 2.4f, 18.9f))[0].hidden = true;
		Game.Play("wait 0.5");
		Assert.Contains($"{s % 4 + 1}@0.0?", Game.Screen);
		Game.Play("tap 300 300", "wait 2");
		// The hidden bubble's alpha reaches 1, to two places, only after the shot lands next to
		// it.
		Assert.Equal(1, At(0, 18.9f).GetComponent<SpriteRenderer>().color.a, 2);
	}

	[Fact]
	public void ABombCountsDownPerShotAndAtZeroAddsTwoRows()
	{
		Game.StartLevel(2);
		marble bomb = Game.Board((2, 2.4f, 18.9f))[0];
		bomb.bomb_timer = 3;
		// The label is built by hand and placed on the bomb so that its count shows in the screen
		// text.
		bomb.bombtext = new GameObject("count").AddComponent<TextMesh>();
		bomb.bombtext.transform.position = bomb.transform.position;
		Game.Play("wait 0.2");
		Assert.Contains("text  \"3\"", Game.Screen);
		// Two shots take the count from 3 to 1.
		Game.Play("tap 300 300", "wait 1", "tap 300 300", "wait 1");
		Assert.Contains("text  \"1\"", Game.Screen);
		Game.Play("tap 300 300");
		// The third shot reaches zero. Frames run, up to 120 of them, until entry_lines reads 1.
		// At that point seven bubbles are in "launch" state, which is the first row.
		for (int i = 0; i < 120 && MAIN.entry_lines != 1; i++) Engine.Frame();
		Assert.Equal(1, MAIN.entry_lines);
		Assert.Equal(7, Game.Bubbles.Count(g => g.GetComponent<marble>().status == "launch"));
		// By 0.6 s later entry_lines is back to 0 and the second row has come in, so the count is
		// checked as a range from 8 to 14.
		Game.Play("wait 0.6");
		Assert.Equal(0, MAIN.entry_lines);
		Assert.InRange(Game.Bubbles.Count(g => g.GetComponent<marble>().status == "launch"), 8, 14);
	}

	[Fact]
	public void AnExplosiveBubbleTakesTheSameColourAroundIt()
	{
		Game.StartLevel(2);
		int s = Game.Next(), other = s % 4 + 1;
		// Index 2, the s bubble at 0.8, is made explosive. After the shot lands, a single bubble
		// of the other colour must be all that is left.
		Game.Board((other, 0, 18.9f), (other, -0.8f, 18.9f), (s, 0.8f, 18.9f), (other, 1.6f, 18.9f), (s, 2.4f, 18.9f))[2].explosive = true;
		Game.Play("tap 300 300", "wait 2");
		Assert.Equal(new[] { "marble_" + other }, Game.Bubbles.Select(g => g.name).ToArray());
	}

	[Fact]
	public void AMagicBubbleTakesEveryBubbleOfTheTouchingColour()
	{
		Game.StartLevel(3);
		Game.Board((1, 2.4f, 18.9f));
		// One shot is spent on a throwaway board before the tested layout is placed.
		Game.Play("tap 300 300", "wait 2.5");
		int s = Game.Next(), other = s % 4 + 1;
		// The magic bubble is given by its kind string instead of a colour number.
		Game.Board(("magic_notr", 0, 18.9f), (other, -0.8f, 18.9f), (s, 2.4f, 18.9f), (other, 1.6f, 18.9f), (s, 2.0f, 18.2f));
		Game.Play("tap 300 300", "wait 2");
		Assert.Equal(new[] { "marble_" + other }, Game.Bubbles.Select(g => g.name).ToArray());
	}

	[Fact]
	public void GlassIsInvisibleNearNothingAndBreaksOnTheTop()
	{
		Game.StartLevel(3);
		marble glass = Game.Find<marble>(m => m.name.StartsWith("marble_glass"));
		Game.Keep((glass.transform.position.x, glass.transform.position.y), (1.6f, 18.9f));
		Game.Play("wait 1.5");
		// Glass with no neighbour but the kept bubble stays fully transparent.
		Assert.Equal(0, glass.GetComponent<SpriteRenderer>().color.a, 2);
		Game.Play("tap 300 300");
		marble shot = MAIN.lastlaunched.GetComponent<marble>();
		// The launched shot is itself a glass bubble of this kind. Hitting the top destroys it and
		// leaves exactly one broken-glass effect.
		Assert.Equal("marble_glass_notr_nc_stab_destroyunder", shot.nome);
		Game.Play("wait 1");
		Assert.False(shot);
		Assert.Single(Engine.SceneObjects<ParticleSystem>(), r => r.name == "stuff/ef_brokeglass(Clone)");
		Game.Board((1, 0, 18.9f), ("glass_notr_nc_stab_destroyunder", 0.4f, 18.2f));
		Game.Play("wait 1.5");
		// Glass placed beside a coloured bubble becomes visible, with alpha above 0.9.
		Assert.True(At(0.4f, 18.2f).GetComponent<SpriteRenderer>().color.a > 0.9f);
	}

	[Fact]
	public void AShotThroughAPortalLeavesFromItsPair()
	{
		Game.StartLevel(3);
		// The hold before the tap is expected to send the shot to negative x. Frames run, up to
		// 20, while x stays below 0.
		Game.Play("hold 100 300 0.52", "tap 300 300");
		marble shot = MAIN.lastlaunched.GetComponent<marble>();
		Vector2 from = shot.move_direction;
		for (int i = 0; i < 20 && shot.transform.position.x < 0; i++) Engine.Frame();
		// The shot must come out at x 1.2 to 1.7 and keep the same horizontal direction to three
		// places.
		Assert.InRange(shot.transform.position.x, 1.2f, 1.7f);
		Assert.Equal(from.x, shot.move_direction.x, 3);
	}

	[Fact]
	public void NeedNotClearStabAndDestroyUnderBubbles()
	{
		Game.StartLevel(3);
		Game.Board((1, 2.4f, 18.9f), ("2_stab", -2.4f, 16.1f), (3, -2.0f, 15.4f), (4, 2.0f, 15.4f), ("4_destroyunder", -0.8f, 11.9f));
		Game.Play("tap 300 300", "wait 2");
		// The stab bubble and the bubble beside it survive the shot. The other two, including the
		// destroyunder one, are gone, and the level is not lost.
		Assert.NotNull(At(-2.4f, 16.1f));
		Assert.NotNull(At(-2.0f, 15.4f));
		Assert.Null(At(2.0f, 15.4f));
		Assert.Null(At(-0.8f, 11.9f));
		Assert.False(MAIN.lost);
		Game.Board(("1_nc", 2.4f, 18.9f));
		Game.Play("wait 1");
		// Adding an nc bubble is followed by a win, while the stab bubble still stands.
		Assert.True(MAIN.won);
	}

	[Fact]
	public void EveryFifthShotARowRisesAndTheHelperSlidesInTwoShotsBefore()
	{
		Game.StartLevel(2);
		Transform helper = Game.Find<SpriteRenderer>(r => r.name == "helper").transform;
		Game.Board((1, 2.4f, 18.9f), (2, 1.6f, 18.9f));
		for (int i = 0; i < 3; i++) Game.Play("tap 300 300", "wait 1.2");
		// After three shots the helper has slid in past x -5. On the fourth shot its sprite
		// changes to helper_1.
		Assert.True(helper.position.x > -5);
		Game.Play("tap 300 300", "wait 1.2");
		Assert.Equal("helper_1", helper.GetComponent<SpriteRenderer>().sprite.name);
		Game.Play("tap 300 300");
		// On the fifth shot, frames run, up to 60, until any bubble is below y 10. That is the
		// risen row of up to seven bubbles.
		for (int i = 0; i < 60 && !Game.Bubbles.Any(g => g.transform.position.y < 10); i++) Engine.Frame();
		Assert.InRange(Game.Bubbles.Count(g => g.transform.position.y < 10), 1, 7);
		Game.Play("wait 3");
		Assert.True(helper.position.x < -5);
	}

	[Fact]
	public void AfterStartAbbassaShotsTheBoardDropsEveryAbbFreqShotAndTheTopShakesBefore()
	{
		Game.StartLevel(3);
		Transform top = GameObject.FindWithTag("solid").transform, bar = GameObject.FindWithTag("toppf_visual").transform;
		Game.Board((1, 2.4f, 18.9f), (2, 1.6f, 18.9f));
		Game.Play("tap 300 300", "wait 2.5", "tap 300 300", "wait 1.5");
		// After two shots the top has not moved.
		Assert.Equal(19.8f, top.position.y, 3);
		Game.Play("tap 300 300", "wait 1.5");
		Assert.Equal(1, MAIN.abbass);
		// On the third shot abbass becomes 1. The top falls 0.7, from 19.8 to 19.1, and the
		// highest bubble falls the same amount, from 18.9 to 18.2.
		Assert.Equal(19.1f, top.position.y, 3);
		Assert.Equal(18.2f, Game.Bubbles.Max(g => g.transform.position.y), 3);
		Game.Play("tap 300 300", "wait 1");
		float y = bar.position.y, moved = 0;
		for (int i = 0; i < 60; i++)
		{
			Engine.Frame();
			// Tracks the bar's largest offset over 60 frames. The shake before the next drop must
			// peak at 0.06.
			moved = System.Math.Max(moved, Mathf.Abs(bar.position.y - y));
		}
		Assert.Equal(0.06f, moved, 3);
	}

	[Fact]
	public void TheBossFrownsBurstsRowsThrowsFallenBubblesBackAndSmilesOnAWin()
	{
		Game.StartLevel(5);
		SpriteRenderer face = Game.Find<SpriteRenderer>(r => r.name == "boss");
		Assert.Equal("boss_2", face.sprite.name);
		Game.Play("wait 4.5");
		// The boss frowns at the start and looks neutral after 4.5 s, with no spwn object left on
		// the camera.
		Assert.Equal("boss_0", face.sprite.name);
		Assert.Null(Camera.main.GetComponent<boss_ctrl>().spwn);
		Game.Board((1, 2.4f, 18.9f), (2, 1.6f, 18.9f));
		Game.Play("wait 0.5");
		Assert.Equal("boss_2", face.sprite.name);
		// Placing bubbles sets mega_incazzed to 2 and the frown, and 3 s later it is back to 0.
		Assert.Equal(2, Game.Find<boss_ctrl>(b => b.is_boss).mega_incazzed);
		Game.Play("wait 3");
		Assert.Equal(0, Game.Find<boss_ctrl>(b => b.is_boss).mega_incazzed);
		Game.Board((1, 2.4f, 18.9f), (2, 1.6f, 18.9f));
		MAIN.falled_bubs = 2;
		Game.Play("wait 1.3");
		Assert.Equal(0, MAIN.falled_bubs);
		// The fallen counter of 2 is reset to 0, and four bubbles stand: the two placed plus two
		// thrown back.
		Assert.Equal(4, Game.Bubbles.Length);
		Game.Board((1, 0, 18.9f), (1, -0.8f, 18.9f));
		Game.Play("tap 300 300", "wait 1");
		// Clearing the last pair wins, and the boss changes to boss_3.
		Assert.True(MAIN.won);
		Assert.Equal("boss_3", face.sprite.name);
	}
}
