/*
 * Holds the game's state in static fields that scripts read and write directly, with no instance.
 * LOADDATA first resets the lives, level, time, settings and the per-level records to their
 * defaults. It then overwrites them from the save file if there is one, applies the volume and
 * raises load_finish. SAVEDATA writes the same values back, one per line, in the order LOADDATA
 * reads them, so the two must change together. Numbers go through the invariant culture both ways,
 * so a locale with a decimal comma cannot break the file.
 */
using UnityEngine;
using System.Collections;
using System.Globalization;
using System.IO;

/// <summary>
/// The game's state shared by every scene: lives, levels, records, settings and the flags of the
/// level being played, with the save file and a few formatting helpers.
/// </summary>
public class MAIN {

	public static bool is_tutorial;
	public static bool won;
	public static bool lost;
	public static bool stop;
	public static bool launched;
	public static bool wait_boss;
	public static bool viewing_level;
	public static bool upd_achiv;
	public static bool load_finish;
	public static bool puzzlebubble;

	public static int vite = 5;
	public static int vitaogni = 600;
	public static int current_time;
	public static int current_level = 1;
	public static int LAST_LEVEL = 147;
	public static ArrayList records = new ArrayList();

	public static float volume = 1;
	public static float sensibility = 1;
	public static float curr_map_y = 14.7f;
	public static float map_max_y = 190f;

	public static string action_selected = "";
	public static int n_achiv;
	public static int tiro_n;
	public static int entry_lines;
	public static int falled_bubs;
	public static int abbass;
	public static int current_falling;
	public static int timer_mul;
	public static float score;
	public static GameObject check_stab;
	public static GameObject lastlaunched;

	/// <summary>
	/// Scenes places the board's top row at this y and each further row 0.7 lower.
	/// </summary>
	public static float STARTY = 18.9f;
	public static float diam = 0.8f;
	public static int chain = 3;

	static string savepath {
		get { return Path.Combine(Application.persistentDataPath, "save.txt"); }
	}

	// Left by a level while it is played; init takes a life when it is still there at start-up.
	public static string cheatpath {
		get { return Path.Combine(Application.persistentDataPath, "cheat"); }
	}

	public static IEnumerator LOADDATA () {
		load_finish = false;
		current_level = 1;
		vite = 5;
		current_time = 0;
		volume = 1;
		sensibility = 1;
		records = new ArrayList();
		// These LAST_LEVEL zeros are filled before the file is read, so a file with fewer record
		// lines leaves the rest at zero.
		for ( int i=0; i<LAST_LEVEL; i++ ) records.Add(0f);
		if ( File.Exists(savepath) ) {
			string[] l = File.ReadAllLines(savepath);
			current_level = int.Parse(l[0]);
			vite = int.Parse(l[1]);
			current_time = int.Parse(l[2]);
			volume = float.Parse(l[3], CultureInfo.InvariantCulture);
			sensibility = float.Parse(l[4], CultureInfo.InvariantCulture);
			// Record lines start at the sixth line. A file with fewer than five lines, or a
			// malformed number, throws before load_finish is set again.
			for ( int i=0; i<LAST_LEVEL && i+5<l.Length; i++ ) records[i] = float.Parse(l[i+5], CultureInfo.InvariantCulture);
		}
		AudioListener.volume = volume;
		load_finish = true;
		// The coroutine ends in its first step, so starting it runs the whole load at once.
		yield break;
	}

	public static void SAVEDATA () {
		// This makes the folder on a first save, where StreamWriter would otherwise find no
		// directory.
		Directory.CreateDirectory(Application.persistentDataPath);
		using ( StreamWriter w = new StreamWriter(savepath) ) {
			w.WriteLine(current_level);
			w.WriteLine(vite);
			w.WriteLine(current_time);
			w.WriteLine(volume.ToString(CultureInfo.InvariantCulture));
			w.WriteLine(sensibility.ToString(CultureInfo.InvariantCulture));
			// Each entry is unboxed as float, so anything else stored in records, such as a boxed
			// int, makes this throw.
			foreach ( float r in records ) w.WriteLine(r.ToString(CultureInfo.InvariantCulture));
		}
	}

	// 550 gives "9:10".
	public static string timerformat (int seconds) {
		return (seconds/60).ToString() + ":" + (seconds%60).ToString("00");
	}

	// "1234567" gives "1.234.567".
	public static string migliaia (string digits) {
		string s = string.Empty;
		for ( int i=0; i<digits.Length; i++ ) {
			// A dot goes where the digits still to come are a multiple of three, so "1234" gives
			// "1.234" and "123" stays as it is.
			if ( i > 0 && (digits.Length-i)%3 == 0 ) s += ".";
			s += digits[i];
		}
		return s;
	}

	// Pixels of a 160 dpi reference screen turned into this screen's pixels.
	public static int todpi (int px) {
		// Unity reports a dpi of 0 when it is unknown, and the value then passes through
		// unchanged. Otherwise 24 at 320 dpi gives 48.
		if ( Screen.dpi == 0 ) return px;
		return Mathf.RoundToInt(px*Screen.dpi/160f);
	}

	public static IEnumerator audioplay (AudioClip clip, float delay) {
		yield return new WaitForSeconds(delay);
		// The clip plays at the world origin once delay seconds have passed.
		AudioSource.PlayClipAtPoint(clip, Vector3.zero);
	}
}
