// The host's part: builds the game's scenes and prefabs in code, as the engine would load them from
// its files, and sets the scripts' public fields as an editor would. Art and sound are blank.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Setup must run before any scene is built. Build and the scene methods read the prefabs and
/// sprites that Setup leaves in these static fields, and every load rebuilds its scene from
/// scratch.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// This is the orthographic half-height. On the 600 by 1024 screen the view is 15 units tall
	/// and about 8.8 wide (2 × 7.5 × 600 / 1024), so a camera at y 14.7 shows y 7.2 to 22.2.
	/// </summary>
	public const float CameraSize = 7.5f;
	/// <summary>
	/// These are prefabs made once and shared by every scene built later. They are assets, so a
	/// scene load does not remove them.
	/// </summary>
	static GameObject message, heartFull, heartEmpty, exitButton, multiplier, placeholder, cover;
	static GameObject[] colours;
	static Sprite[] doubles;

	/// <summary>Objects whose sprite the example prints, found by name.</summary>
	public static readonly string[] Watched = { "next1", "next2", "face", "red_line", "helper", "boss", "skull", "cover(Clone)", "portal_1_in", "portal_1_out" };

	/// <summary>Sets up the screen and the assets, and makes Engine load scenes from here.</summary>
	public static void Setup(string dataPath)
	{
		// Reset comes first because it empties the asset registry and every object, so anything
		// registered before it would be lost.
		Engine.Reset();
		Screen.width = 600;
		Screen.height = 1024;
		Screen.dpi = 160;
		Application.persistentDataPath = dataPath;
		UnityEngine.Random.InitState(1);
		Engine.sceneBuilder = Build;
		Resources.Add("guitext", new GUISkin());
		doubles = new Sprite[28];
		for (int i = 0; i < 28; i++) doubles[i] = Spr("double_" + i);
		// placeholder and cover must exist before the marble prefabs. Asset runs Marble's lambda
		// at once and that lambda copies both fields into each marble, so if they were made later
		// they would be null.
		placeholder = Asset("double", g => Sprite(g, "double"));
		cover = Asset("cover", g => Sprite(g, "cover"));
		colours = new GameObject[8];
		// colours[0] to colours[7] are marble_1 to marble_8, and Level takes the first k of them.
		for (int i = 0; i < 8; i++) colours[i] = Marble("marble_" + (i + 1));
		// These two are reached only through Resources, under their own names.
		foreach (string special in new[] { "marble_magic_notr", "marble_glass_notr_nc_stab_destroyunder" }) Marble(special);
		foreach (string effect in new[] { "cover_destr", "stuff/expl" }) Resources.Add(effect, Asset(effect, Fading));
		foreach (string effect in new[] { "stuff/ef_explosive", "stuff/ef_brokeglass" })
			Resources.Add(effect, Asset(effect, g => g.AddComponent<ParticleSystem>()));
		foreach (string clip in new[] { "stuff/bomb_off", "stuff/fire_expl", "stuff/glass_break" }) Resources.Add(clip, Clip(clip));
		Resources.Add("music", Asset("music", g =>
		{
			g.AddComponent<AudioSource>();
			g.AddComponent<allmusic>().mus = new[] { Clip("track_1"), Clip("track_2"), Clip("track_3") };
		}));
		message = Asset("message", g =>
		{
			message m = g.AddComponent<message>();
			m.tex = new Texture2D(1, 1);
			m.au_s = Clip("count");
			m.au_m = Clip("multiply");
		});
		heartFull = Asset("heart_full", g => Sprite(g, "heart_full"));
		heartEmpty = Asset("heart_empty", g => Sprite(g, "heart_empty"));
		exitButton = Asset("exit", g =>
		{
			Sprite(g, "exit");
			g.AddComponent<BoxCollider2D>().size = new Vector2(0.8f, 0.8f);
			g.AddComponent<exit_to_map_butt>().mex = message;
		});
		multiplier = Asset("multiplier", Fading);
	}

	/// <summary>
	/// Any other name is read as a level number, and int.Parse throws FormatException on text that
	/// is not one. Any number builds a board, so 200 gives 8 colours and 9 rows.
	/// </summary>
	static void Build(string name)
	{
		if (name == "title") Title();
		else if (name == "map") Map();
		else Level(int.Parse(name));
	}

	static void Title()
	{
		Camera();
		init i = Obj("init", 0, 14.7f).AddComponent<init>();
		i.srb = Sprite(Obj("backdrop", 0, 14.7f), "backdrop");
		i.srb.color = new Color(1, 1, 1, 0);
		i.textmesh = Text(Obj("title", 0, 14.7f), "");
		i.loading = Obj("loading", 0, 13.5f);
		Text(i.loading, "Loading...");
		i.button_play = Obj("button_play", 0, 14.7f);
		Sprite(i.button_play, "button_play");
		i.button_play.SetActive(false);
		i.bplay = Clip("bplay");
		Obj("timer", 0, 0).AddComponent<timer>();
	}

	static void Map()
	{
		// The tabs come first: their Start measures their offset from the camera before it moves.
		GameObject[] tabs = { Obj("settings", -4.1f, 17.5f), Obj("records", -4.1f, 16.2f), Obj("achiv", -4.1f, 14.9f) };
		Transform cam = Camera();
		cam.gameObject.AddComponent<cam_menu>();
		GameObject settings = Obj("settings_panel", 0, 14.7f, cam);
		// Text must come before GetComponent here, since the slider takes the TextMesh that Text
		// has just added.
		foreach (var (action, y, label) in new[] { ("volume", 16f, "VoLUME"), ("sens", 14.5f, "SENSIBILITy") })
		{
			GameObject s = Obj(action, 0, y, settings.transform);
			Text(s, label);
			s.AddComponent<BoxCollider2D>().size = new Vector2(8, 0.8f);
			ph_slider p = s.AddComponent<ph_slider>();
			p.action = action;
			p.tmesh = s.GetComponent<TextMesh>();
		}
		GameObject records = Obj("records_panel", 0, 14.7f, cam);
		GameObject achivPanel = Obj("achiv_panel", 0, 14.7f, cam);
		GameObject container = Obj("achiv_container", 0, 0, achivPanel.transform);
		int[] thresholds = { 7, 8, 21, 36, 56, 65, 86, 101, 118, 132, 147 };
		GameObject[] icons = new GameObject[thresholds.Length];
		for (int i = 0; i < icons.Length; i++)
		{
			// Icons stack 1.44 apart going down from y 17.5, so the eleventh sits at 17.5 − 14.4 =
			// 3.1.
			icons[i] = Obj("achiv_" + (i + 1), 0, 17.5f - 1.44f * i, container.transform);
			Sprite(icons[i], "achiv_" + (i + 1));
			Text(icons[i], "Level " + thresholds[i] + " passed");
			icons[i].AddComponent<achiv_alpha>();
		}
		container.AddComponent<achiv_ctrl>().achiv = icons;
		GameObject noachi = Obj("noachi", 0, 15.5f, achivPanel.transform);
		Text(noachi, "No achievements yet");
		// It sits 2 above the map's top, at y 192. It is not on the camera, and only the settings
		// tab is given it.
		GameObject comingsoon = Obj("comingsoon", 0, MAIN.map_max_y + 2);
		Text(comingsoon, "Coming soon");
		// panels[i] goes with tabs[i]. Each panel starts inactive, and each tab's action and
		// sprite come from its own name, as in tab_settings.
		GameObject[] panels = { settings, records, achivPanel };
		for (int i = 0; i < tabs.Length; i++)
		{
			panels[i].SetActive(false);
			Sprite(tabs[i], "tab_" + tabs[i].name);
			tabs[i].AddComponent<BoxCollider2D>().size = new Vector2(1, 1.1f);
			map_lateral l = tabs[i].AddComponent<map_lateral>();
			l.action = tabs[i].name;
			l.obj_action = panels[i];
			l.c2 = new Color(1, 0.9f, 0.6f, 1);
			l.ico = new Texture2D(1, 1);
			l.achiv_container = container;
			l.noachi = noachi;
			if (i == 0) l.comingsoon = comingsoon;
		}
		GameObject hearts = Obj("hearts", -1.3f, 21.5f, cam);
		show_hearts h = hearts.AddComponent<show_hearts>();
		h.hea_full = heartFull;
		h.hea_empty = heartEmpty;
		h.text = Text(Obj("countdown", 2.3f, 21.5f, cam), "");
		// Markers climb 1.2 per level and swing on x by 1.8·sin(1.1·i). Level 1 sits at (1.60,
		// 13.5), and level 147 at y 13.5 + 146 × 1.2 = 188.7, just under map_max_y.
		for (int i = 1; i <= MAIN.LAST_LEVEL; i++)
		{
			GameObject m = Obj(i.ToString(), 1.8f * Mathf.Sin(i * 1.1f), 13.5f + (i - 1) * 1.2f);
			m.tag = "level";
			Sprite(m, "marker");
			Sprite(Obj("shad", m.transform.position.x + 0.1f, m.transform.position.y - 0.1f, m.transform), "shadow");
			if (i % 5 == 0) Sprite(Obj("skull", m.transform.position.x, m.transform.position.y, m.transform), "skull");
			level_button b = m.AddComponent<level_button>();
			b.to_level = i.ToString();
			b.mess = message;
			b.textmesh = Text(Obj("num", m.transform.position.x, m.transform.position.y, m.transform), "");
		}
		GameObject link = Obj("link", 3.6f, 8.3f, cam);
		Sprite(link, "link");
		link.AddComponent<BoxCollider2D>().size = new Vector2(1, 0.8f);
		link.AddComponent<click_open_link>().link = "http://bubble-server.example/bubblepop/";
		for (int i = 0; i < 6; i++) Sprite(Obj("oval", 0, 12 + i * 30), "oval").gameObject.AddComponent<oval_color>();
		rot_obj star = Obj("star", 2.8f, 20).AddComponent<rot_obj>();
		star.rot = new Vector3(0, 0, 1);
		star.speed = 30;
		Obj("cylinder", -2.8f, 40).AddComponent<cylinder_rot>().rot = 20;
		Obj("cloud", 2.5f, 30).AddComponent<fixed_pos>();
		Obj("deco", 0, 60).AddComponent<set_name>().nome = "sign";
		// The map's own music fades in; a level's music is faded in and out by motor alone.
		GameObject music = Obj("music", 0, 0, cam);
		music.AddComponent<AudioSource>().clip = Clip("map_music");
		music.AddComponent<audio0to1>();
		GameObject sparks = Obj("sparks", 0, 25);
		sparks.AddComponent<ParticleSystem>();
		sparks.AddComponent<emitter_ctrl>();
		Obj("timer", 0, 0).AddComponent<timer>();
	}

	/// <summary>
	/// Everything is derived from n. The colour count, the row count and the seeded layout all
	/// follow from it, with extra pieces for levels 1, 2, 3 and 5.
	/// </summary>
	static void Level(int n)
	{
		Transform cam = Camera();
		GameObject level = Obj("level", 0, 0);
		level.tag = "level";
		GameObject top = Obj("top", 0, 19.8f);
		top.tag = "solid";
		top.AddComponent<BoxCollider2D>().size = new Vector2(8, 1);
		Obj("top_bar", 0, 19.45f, top.transform).tag = "toppf_visual";
		// The inner faces of the walls are at ±2.85, exactly where the outer bubbles of an even
		// row end (2.4 + radius 0.45).
		foreach (float x in new[] { -3.35f, 3.35f }) Obj("wall", x, 14.7f).AddComponent<BoxCollider2D>().size = new Vector2(1, 20);

		motor mo = cam.gameObject.AddComponent<motor>();
		mo.mex_pos = Obj("mex_pos", 0, 14.7f).transform;
		mo.mex_obj = message;
		mo.io_ico = Sprite(Obj("face", -2.6f, 10.4f), "face_0");
		mo.me = new Sprite[10];
		for (int i = 0; i < 10; i++) mo.me[i] = Spr("face_" + i);
		mo.mul_pos = Obj("mul_pos", 1.5f, 13).transform;
		mo.mul_obj = multiplier;
		mo.mul_spr = new Sprite[20];
		for (int i = 0; i < 20; i++) mo.mul_spr[i] = Spr("x" + (i + 1));
		if (n % 5 == 0) cam.gameObject.AddComponent<AudioSource>().clip = Clip("level_music");

		GameObject can = Obj("cannon", 0, 11.2f);
		cannon c = can.AddComponent<cannon>();
		c.next1sr = Sprite(Obj("next1", 0, 11.2f, can.transform), null);
		c.next2sr = Sprite(Obj("next2", 1.2f, 10.4f, can.transform), null);
		c.exitb = exitButton;
		c.coda = new int[0];
		// Colours: 4 up to level 19 and one more every 20 levels, capped at 8 from level 80. The
		// cap also keeps the range within the 8 entries of colours.
		int k = Math.Min(4 + n / 20, 8);
		c.marbles = colours[..k];

		GameObject red = Obj("red_line", 0, 13.8f);
		Sprite(red, "red_line");
		red.SetActive(false);
		Obj("general", 0, 0).AddComponent<general_ctrl>().red_line = red;
		Obj("timer", 0, 0).AddComponent<timer>();

		// Because it is seeded by n, a level's layout is the same every time it is built.
		System.Random rng = new System.Random(n);
		// Rows: 4 on level 1, otherwise 5 plus one per 30 levels, up to 9. Level 60 gives 7, and
		// level 120 on gives 9.
		int rows = n == 1 ? 4 : Math.Min(5 + n / 30, 9);
		// Odd rows hold six bubbles, so column 6 stays null on them.
		marble[,] board = new marble[rows, 7];
		for (int r = 0; r < rows; r++)
			for (int j = 0; j < (r % 2 == 0 ? 7 : 6); j++)
				board[r, j] = Bubble(level, colours[n == 1 ? (j / 2 + r / 2) % 3 : rng.Next(k)], r, j);
		// Level 5 gets this camera boss_ctrl as well as the one on the boss below, and level 2
		// later takes this one back through GetComponent.
		if (n == 2 || n == 5)
		{
			boss_ctrl b = Rows(cam.gameObject, c.marbles);
			b.disturb_freq = 5;
		}
		if (n == 2)
		{
			boss_ctrl b = cam.GetComponent<boss_ctrl>();
			b.dist_guy = Obj("helper", -6, 12.4f).transform;
			Sprite(b.dist_guy.gameObject, "helper_0");
			b.dg_ico = new[] { Spr("helper_0"), Spr("helper_1") };
			// All of these exist because level 2 has 5 rows, and odd row 3 still has a column 4.
			board[0, 3].covered = board[3, 4].covered = true;
			board[1, 2].hidden = true;
			board[4, 1].explosive = true;
			board[4, 3].bomb_timer = 3;
			// Its y of 16.1 is row 4's height (18.9 − 4 × 0.7).
			board[4, 3].bombtext = Text(Obj("bomb_count", 0, 16.1f, board[4, 3].transform), "");
		}
		if (n == 3)
		{
			Special(board, 4, 3, "marble_magic_notr");
			Special(board, 4, 5, "marble_glass_notr_nc_stab_destroyunder").invisible = true;
			board[0, 6].nome = board[0, 6].nome + "_nc";
			board[4, 0].nome = board[4, 0].nome + "_stab";
			board[4, 6].nome = board[4, 6].nome + "_destroyunder";
			foreach (var (tag, x, y) in new[] { ("portal_in", -1.6f, 13.0f), ("portal_out", 1.6f, 14.4f) })
			{
				// Substring(7) drops the "portal_" prefix, which gives portal_1_in and
				// portal_1_out.
				GameObject p = Obj("portal_1_" + tag.Substring(7), x, y);
				p.tag = tag;
				Sprite(p, tag);
				CircleCollider2D t = p.AddComponent<CircleCollider2D>();
				t.radius = 0.3f;
				t.isTrigger = true;
			}
			// The glass bubble takes index k in marbles, which is the first value of coda.
			c.marbles = colours[..k].Append((GameObject)Resources.Load("marble_glass_notr_nc_stab_destroyunder")).ToArray();
			c.coda = new[] { k, 0, 1 };
			c.start_abbassa = 2;
			c.abb_freq = 3;
		}
		if (n == 5)
		{
			GameObject boss = Obj("boss", 0, 20.6f);
			boss.tag = "boss";
			Sprite(boss, "boss_0");
			boss_ctrl b = Rows(boss, c.marbles);
			b.is_boss = true;
			b.ico = new[] { Spr("boss_0"), Spr("boss_1"), Spr("boss_2"), Spr("boss_3") };
			b.mega_incazzed = 3;
			b.rilancia = true;
			b.disturb_freq = 4;
			c.coda = new[] { 0, 1, 2, 3, 0 };
		}

		if (n == 1)
		{
			// The only direct children of level here are the bubbles, so this hides the whole
			// board.
			foreach (Transform b in level.transform) b.gameObject.SetActive(false);
			GameObject t = Obj("tutorial", 0, 14.7f);
			Text(Obj("hint", 0, 14.7f, t.transform), "Hold the lower corners to aim, tap the middle to shoot");
			tutorial tu = t.AddComponent<tutorial>();
			tu.level = level;
			tu.pop = Clip("pop");
		}
	}

	/// <summary>A bubble of the board, row r from the top, column j.</summary>
	static marble Bubble(GameObject level, GameObject prefab, int r, int j)
	{
		// Odd rows shift by half a diameter (0.4), and rows are 0.7 apart rather than 0.8. Row 1,
		// column 0 therefore sits at (−2.0, 18.2).
		float x = (r % 2 == 0 ? -2.4f : -2.0f) + 0.8f * j;
		GameObject g = (GameObject)UnityEngine.Object.Instantiate(prefab, new Vector3(x, MAIN.STARTY - 0.7f * r, 0), Quaternion.identity);
		g.transform.parent = level.transform;
		return g.GetComponent<marble>();
	}

	/// <summary>Puts a special bubble in the place of the board's bubble at row r, column j.</summary>
	static marble Special(marble[,] board, int r, int j, string nome)
	{
		GameObject old = board[r, j].gameObject;
		// Destroy takes effect later, so old's parent can still be read below.
		UnityEngine.Object.Destroy(old);
		return board[r, j] = Bubble(old.transform.parent.gameObject, (GameObject)Resources.Load(nome), r, j);
	}

	/// <summary>The spawner of the rows that rise from below.</summary>
	static boss_ctrl Rows(GameObject on, GameObject[] marbles)
	{
		boss_ctrl b = on.AddComponent<boss_ctrl>();
		b.spwn = Obj("spawn", -2.4f, 9.2f).transform;
		b.marbles_throw = marbles;
		b.pup = Clip("pup");
		return b;
	}

	static GameObject Marble(string nome)
	{
		GameObject g = Asset(nome, p =>
		{
			p.tag = "marble";
			Sprite(p, nome);
			// A radius of 0.45 is more than half the 0.8 spacing, so the colliders of neighbours
			// overlap by 0.1.
			p.AddComponent<CircleCollider2D>().radius = 0.45f;
			p.AddComponent<Rigidbody2D>().isKinematic = true;
			marble m = p.AddComponent<marble>();
			m.nome = nome;
			m.pop1 = Clip("pop");
			m.obj_double = placeholder;
			m.obj_cover = cover;
			m.spr_double = doubles;
		});
		Resources.Add(nome, g);
		return g;
	}

	/// <summary>An effect that fades out and goes by itself.</summary>
	static void Fading(GameObject g)
	{
		Sprite(g, g.name);
		g.AddComponent<cover_destroy>().dirx = 0;
	}

	static Transform Camera()
	{
		GameObject g = Obj("Main Camera", 0, 14.7f);
		g.transform.position = new Vector3(0, 14.7f, -10);
		g.tag = "MainCamera";
		g.AddComponent<Camera>().orthographicSize = CameraSize;
		return g.transform;
	}

	static GameObject Asset(string name, Action<GameObject> make)
	{
		GameObject g = Engine.Asset(name);
		// make runs straight away, so any static field it reads is taken now, not when the prefab
		// is cloned.
		make(g);
		return g;
	}

	static GameObject Obj(string name, float x, float y, Transform parent = null)
	{
		GameObject g = new GameObject(name);
		g.transform.position = new Vector3(x, y, 0);
		g.transform.parent = parent;
		return g;
	}

	static SpriteRenderer Sprite(GameObject g, string sprite)
	{
		SpriteRenderer r = g.AddComponent<SpriteRenderer>();
		r.sprite = sprite == null ? null : Spr(sprite);
		return r;
	}

	static TextMesh Text(GameObject g, string text)
	{
		TextMesh t = g.AddComponent<TextMesh>();
		t.text = text;
		t.color = Color.black;
		return t;
	}

	/// <summary>
	/// Each call makes a new object, so sprites that share a name are still different references.
	/// The face_0 shown by io_ico is not me[0].
	/// </summary>
	static Sprite Spr(string name) => new Sprite { name = name };
	static AudioClip Clip(string name) => new AudioClip { name = name };
}
