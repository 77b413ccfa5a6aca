using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as the example does, with the server stand-in behind http_proxy.</summary>
public static class Game
{
	static readonly int port;
	static BubbleServer server;
	public static string dir;
	static readonly FieldInfo[] state = typeof(MAIN).GetFields(BindingFlags.Public | BindingFlags.Static);
	static readonly object[] firstStart = state.Select(f => f.GetValue(null)).ToArray();

	static Game()
	{
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port);
	}

	/// <summary>A new save folder (with that save, if any), the title scene, one second of frames.</summary>
	public static void Start(string save = null, bool online = true, bool cheat = false)
	{
		server?.Stop();
		server = online ? new BubbleServer(port) : null;
		dir = Path.Combine(Path.GetTempPath(), "bubblepop-test-" + Guid.NewGuid());
		Directory.CreateDirectory(dir);
		if (save != null) File.WriteAllText(Path.Combine(dir, "save.txt"), save);
		if (cheat) File.WriteAllText(Path.Combine(dir, "cheat"), "");
		Restart();
	}

	/// <summary>The game started again on the same save folder, with MAIN as at a first start.</summary>
	public static void Restart()
	{
		for (int i = 0; i < state.Length; i++) state[i].SetValue(null, firstStart[i]);
		Scenes.Setup(dir);
		Engine.LoadScene("title");
		Engine.Run(1);
	}

	/// <summary>A save in the game's format: level, lives, time, volume, sensibility, records.</summary>
	public static string Save(int level, int lives, long time, params float[] records) =>
		string.Join("\n", new object[] { level, lives, time, 1, 1 }.Concat(records.Cast<object>())) + "\n";

	public static long ServerTime() =>
		DateTimeOffset.UtcNow.ToUnixTimeSeconds();

	/// <summary>A start with that level unlocked and those lives, clear of the end of a life's period;
	/// the clock is then set back to the period's start, so no life comes from the countdown while a
	/// test runs.</summary>
	public static void StartAt(int level, int lives, params float[] records)
	{
		while (ServerTime() % 600 > 590) System.Threading.Thread.Sleep(500);
		Start(Save(level, lives, ServerTime() + 5, records));
		MAIN.current_time -= MAIN.current_time % MAIN.vitaogni;
	}

	/// <summary>A start with level n unlocked, then the way a player gets into it.</summary>
	public static void StartLevel(int n, int lives = 5)
	{
		StartAt(n, lives);
		ToLevel(n);
	}

	/// <summary>Title, then the map, then level n's preview and PLAy: the way a player gets there.</summary>
	public static void ToLevel(int n)
	{
		Play("tap 300 300", "wait 1.5");
		Engine.Run(0.5f);
		Marker(n);
		Play("wait 1.5", "tap 300 512", "wait 2");
		Assert.Equal(n.ToString(), Application.loadedLevelName);
	}

	/// <summary>Taps the marker of level n where the screen shows its number.</summary>
	public static void Marker(int n)
	{
		Tap(GameObject.FindGameObjectsWithTag("level").First(g => g.name == n.ToString()).transform);
	}

	/// <summary>Taps an object where the screen shows it.</summary>
	public static void Tap(Component c)
	{
		Vector3 p = Camera.main.WorldToScreenPoint(c.transform.position);
		Play($"tap {p.x:F0} {p.y:F0}");
	}

	public static T Find<T>(System.Func<T, bool> which) where T : Component => Engine.SceneObjects<T>().First(which);

	/// <summary>Lays the board out anew, as a level's editor would: the bubble's name without
	/// "marble_" (its colour, a prefab's or with "_nc", "_stab", "_destroyunder" added), x, y.</summary>
	public static marble[] Board(params (object name, float x, float y)[] bubbles)
	{
		foreach (GameObject g in Bubbles) UnityEngine.Object.Destroy(g);
		Transform level = GameObject.FindWithTag("level").transform;
		return bubbles.Select(b =>
		{
			string nome = "marble_" + b.name;
			UnityEngine.Object prefab = Resources.Load(nome) ?? Resources.Load(nome.Substring(0, 8));
			GameObject g = (GameObject)UnityEngine.Object.Instantiate(prefab, new Vector3(b.x, b.y, 0), Quaternion.identity);
			g.transform.parent = level;
			g.GetComponent<marble>().nome = nome;
			return g.GetComponent<marble>();
		}).ToArray();
	}

	/// <summary>Destroys every bubble but those at these places.</summary>
	public static void Keep(params (float x, float y)[] at)
	{
		foreach (GameObject g in Bubbles)
			if (!at.Any(p => Vector2.Distance(new Vector2(p.x, p.y), g.transform.position) < 0.1f)) UnityEngine.Object.Destroy(g);
	}

	/// <summary>The colour number of the next bubble the cannon shoots, or of the one after it.</summary>
	public static int Next(int which = 1) =>
		int.Parse(Find<SpriteRenderer>(r => r.name == "next" + which).sprite.name.Replace("marble_", ""));

	public static GameObject[] Bubbles => GameObject.FindGameObjectsWithTag("marble");

	public static void Play(params string[] lines)
	{
		foreach (string line in lines) Program.Play(line);
	}

	public static string Screen => Program.Screenshot();
}
