/*
 * Fades the screen to a solid colour, loads a level, then fades back. LoadLevel makes an object
 * that survives the scene load. Its coroutine raises alpha from 0 to 1 over fadeOutTime seconds,
 * requests the level, lowers alpha to 0 over fadeInTime, and then destroys the object. OnGUI
 * paints the colour at that alpha over the whole screen every frame.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Scene change behind a full-screen colour: fades it in, loads the level, fades it out again.
/// </summary>
public class AutoFade : MonoBehaviour {

	private Color color;
	private float alpha;
	private Texture2D tex;

	public static void LoadLevel (string level, float fadeOutTime, float fadeInTime, Color color) {
		GameObject g = new GameObject("AutoFade");
		DontDestroyOnLoad(g);
		AutoFade f = g.AddComponent<AutoFade>();
		f.color = color;
		f.tex = new Texture2D(1, 1);
		f.StartCoroutine( f.fade(level, fadeOutTime, fadeInTime) );
	}

	IEnumerator fade (string level, float fadeOutTime, float fadeInTime) {
		while ( alpha < 1 ) {
			yield return null;
			// A fadeOutTime of 0 makes the step infinite, and the clamp then gives 1 on the first
			// frame.
			alpha = Mathf.Clamp(alpha + Time.deltaTime/fadeOutTime, 0.0f, 1.0f);
		}
		Application.LoadLevel(level);
		// One more frame passes, so the load has happened before the overlay starts to clear.
		yield return null;
		while ( alpha > 0 ) {
			yield return null;
			alpha = Mathf.Clamp(alpha - Time.deltaTime/fadeInTime, 0.0f, 1.0f);
		}
		Destroy(gameObject);
	}

	void OnGUI () {
		GUI.color = new Color(color.r, color.g, color.b, alpha);
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), tex);
	}
}
