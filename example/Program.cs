// The host's part: starts the title scene, then plays the typed lines as pointer input, 60 frames a
// second, and prints what the screen shows after each line.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

public static class Program
{
	public static void Main()
	{
		// The screenshots format floats with the current culture, so this keeps them printing a
		// decimal point on any machine.
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
		string home = Environment.GetEnvironmentVariable("HOME") ?? ".";
		Scenes.Setup(Path.Combine(home, ".bubblepop"));
		Engine.LoadScene("title");
		// One second of frames first, so the title scene's Start and first Updates have run before
		// the first screenshot.
		Engine.Run(1);
		Console.WriteLine(Screenshot());
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			if (line.Trim() == "") continue;
			try { Play(line); }
			catch (FormatException) { Console.WriteLine("? tap X Y | hold X Y SECONDS | drag X1 Y1 X2 Y2 SECONDS | wait SECONDS"); continue; }
			Console.WriteLine(Screenshot());
		}
	}

	/// <summary>One typed line: tap X Y, hold X Y SECONDS, drag X1 Y1 X2 Y2 SECONDS or wait SECONDS.</summary>
	public static void Play(string line)
	{
		string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		// A word that is not a number makes float.Parse throw FormatException, which Main answers
		// with the usage line.
		float[] a = w.Skip(1).Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
		switch (w[0])
		{
			// A tap is one held frame followed by the release frame.
			case "tap": Press(a[0], a[1], a[0], a[1], 1 / 60f); break;
			case "hold": Press(a[0], a[1], a[0], a[1], a[2]); break;
			case "drag": Press(a[0], a[1], a[2], a[3], a[4]); break;
			case "wait": Engine.Run(a[0]); break;
			default: throw new FormatException();
		}
	}

	static void Press(float x1, float y1, float x2, float y2, float seconds)
	{
		// At least one held frame. For example, 0.5 seconds gives 30 frames.
		int frames = Math.Max(1, Mathf.RoundToInt(seconds * 60));
		for (int i = 0; i < frames; i++)
		{
			// t goes from 0 to 1 inclusive, so the first frame is at the start point and the last
			// at the end. For example, 3 frames give t = 0, 0.5, 1.
			float t = frames == 1 ? 1 : i / (frames - 1f);
			Engine.pointer = new Vector3(x1 + (x2 - x1) * t, y1 + (y2 - y1) * t, 0);
			Engine.pointerHeld = true;
			Engine.Frame();
		}
		// The release is a frame of its own, so scripts see the button go up after the last held
		// position.
		Engine.pointerHeld = false;
		Engine.Frame();
	}

	/// <summary>What the screen shows, in screen pixels with the origin bottom left, as taps are typed.</summary>
	public static string Screenshot()
	{
		StringBuilder s = new StringBuilder();
		s.AppendLine($"== {Application.loadedLevelName} | lives {MAIN.vite} | level {MAIN.current_level} | score {MAIN.score:F0} | shots {MAIN.tiro_n}");
		Camera cam = Camera.main;
		foreach (TextMesh t in Engine.SceneObjects<TextMesh>())
		{
			if (t.text == "" || !cam) continue;
			Vector3 p = cam.WorldToScreenPoint(t.transform.position);
			// Texts whose anchor lies off the screen are left out.
			if (p.x < 0 || p.x > Screen.width || p.y < 0 || p.y > Screen.height) continue;
			s.AppendLine($"text  \"{Flat(t.text)}\" at {p.x:F0} {p.y:F0}" + (t.color.a < 0.5f ? " (dim)" : ""));
		}
		// Labels with a height under one pixel are left out.
		foreach (var (r, text) in GUI.labels.Where(l => l.rect.height >= 1))
			s.AppendLine($"label \"{Flat(text)}\" at {r.x + r.width / 2:F0} {Screen.height - r.y - r.height / 2:F0}");
		foreach (Collider2D c in Engine.SceneObjects<Collider2D>())
			if (cam && c.enabled && Engine.Tappable(c.gameObject))
			{
				Vector3 p = cam.WorldToScreenPoint(c.transform.position);
				s.AppendLine($"tap   {c.name} at {p.x:F0} {p.y:F0}");
			}
		foreach (string name in Scenes.Watched)
			foreach (SpriteRenderer r in Engine.SceneObjects<SpriteRenderer>().Where(r => r.name == name && r.sprite && cam))
			{
				Vector3 p = cam.WorldToScreenPoint(r.transform.position);
				if (p.y >= 0 && p.y <= Screen.height) s.AppendLine($"{name} {r.sprite.name} at {p.x:F0} {p.y:F0}");
			}
		foreach (cannon c in Engine.SceneObjects<cannon>()) s.AppendLine($"aim {Angle(c.transform.rotation.eulerAngles.z):F0}");
		// Marbles are grouped by y rounded to 0.1, so each row prints as one line, top row first
		// and left to right.
		foreach (var row in GameObject.FindGameObjectsWithTag("marble").GroupBy(g => Math.Round(g.transform.position.y, 1)).OrderByDescending(g => g.Key))
			s.AppendLine($"row {row.Key:F1}: " + string.Join(" ", row.OrderBy(g => g.transform.position.x)
				.Select(g => $"{g.name.Replace("marble_", "")}@{g.transform.position.x:F1}" + (g.GetComponent<SpriteRenderer>().color.a < 0.3f ? "?" : ""))));
		return s.ToString().TrimEnd();
	}

	/// <summary>
	/// Turns an Euler z of 0..360 into -180..180. For example, 350 gives -10.
	/// </summary>
	static float Angle(float z) => z > 180 ? z - 360 : z;
	static string Flat(string text) => text.Replace("\n", " / ");
}
