// Stand-in for the game engine (UnityEngine), not the engine itself: input, camera, screen, time,
// application, resources, web requests, GUI, and the renderers and sounds, which are data holders.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended }
	public enum TextAnchor { UpperLeft, MiddleLeft, MiddleCenter }
	public enum ScaleMode { StretchToFill, ScaleToFit }

	public struct Touch
	{
		public Vector2 deltaPosition;
		public TouchPhase phase;
	}

	public static class Input
	{
		static bool held, down, up;
		static Vector3 last;
		static Touch touch;
		static MonoBehaviour[] pressed = new MonoBehaviour[0];

		public static Vector3 mousePosition { get; private set; }
		public static bool GetMouseButtonDown(int button) => button == 0 && down;
		public static bool GetMouseButton(int button) => button == 0 && held;
		public static bool GetMouseButtonUp(int button) => button == 0 && up;
		/// <summary>
		/// In this stub a held mouse counts as one touch. In Unity on a desktop, a mouse press
		/// gives no touch.
		/// </summary>
		public static int touchCount => held ? 1 : 0;
		public static Touch GetTouch(int index) => touch;

		internal static void Reset()
		{
			held = down = up = false;
			pressed = new MonoBehaviour[0];
		}

		/// <summary>Takes this frame's pointer and says which scripts get OnMouseDown or OnMouseDrag.</summary>
		internal static List<(MonoBehaviour, string)> Step(Vector3 position, bool isHeld)
		{
			down = isHeld && !held;
			up = !isHeld && held;
			held = isHeld;
			mousePosition = position;
			touch.deltaPosition = down ? Vector2.zero : (Vector2)(position - last);
			// A touch never reaches TouchPhase.Ended here, because touchCount simply drops to 0 on
			// release. Unity reports Ended for that frame.
			touch.phase = down ? TouchPhase.Began : touch.deltaPosition.magnitude > 0 ? TouchPhase.Moved : TouchPhase.Stationary;
			last = position;
			List<(MonoBehaviour, string)> messages = new List<(MonoBehaviour, string)>();
			if (down)
			{
				Collider2D hit = Physics2D.OverlapPointAll(Camera.main.ScreenToWorldPoint(position))
					.LastOrDefault(c => Engine.Tappable(c.gameObject));
				pressed = hit ? hit.gameObject.components.OfType<MonoBehaviour>().ToArray() : new MonoBehaviour[0];
				messages.AddRange(pressed.Select(m => (m, "OnMouseDown")));
			}
			// Only OnMouseDown and OnMouseDrag are sent in this stub. Unity also sends OnMouseUp
			// and OnMouseUpAsButton on release.
			if (held) messages.AddRange(pressed.Where(m => m).Select(m => (m, "OnMouseDrag")));
			else pressed = new MonoBehaviour[0];
			return messages;
		}
	}

	public static class Screen
	{
		public static int width = 600, height = 1024;
		public static float dpi = 160;
	}

	public static class Time
	{
		public static float deltaTime = 1 / 60f;
		public static float time;
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5;
		public static Camera main => GameObject.FindWithTag("MainCamera")?.GetComponent<Camera>();

		float HalfWidth => orthographicSize * Screen.width / Screen.height;
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3((p.x - c.x) / HalfWidth * Screen.width / 2 + Screen.width / 2f,
				(p.y - c.y) / orthographicSize * Screen.height / 2 + Screen.height / 2f, p.z - c.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 s)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (s.x - Screen.width / 2f) / (Screen.width / 2f) * HalfWidth,
				c.y + (s.y - Screen.height / 2f) / (Screen.height / 2f) * orthographicSize, 0);
		}
	}

	public static class Application
	{
		public static string loadedLevelName = "";
		/// <summary>Host: the folder the game keeps its files in.</summary>
		public static string persistentDataPath = ".";
		public static void LoadLevel(string name) => Engine.RequestLoad(name);
		/// <summary>
		/// This prints the address instead of opening it, unlike Unity.
		/// </summary>
		public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);
	}

	public static class Resources
	{
		internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
		/// <summary>Host: registers an asset under the path the scripts ask for.</summary>
		public static void Add(string path, Object asset) => assets[path] = asset;
		public static Object Load(string path) => assets.TryGetValue(path, out Object o) ? o : null;
	}

	/// <summary>A real HTTP GET; it honours the http_proxy setting. text is empty when it fails.</summary>
	public class WWW
	{
		readonly System.Threading.Tasks.Task<string> request;
		public WWW(string url) { request = Get(url); }
		static async System.Threading.Tasks.Task<string> Get(string url)
		{
			try
			{
				using (HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) })
					return await client.GetStringAsync(url);
			}
			catch (Exception) { return ""; }
		}
		internal void Wait() => request.Wait();
		public string text => request.Result;
	}

	public class GUIStyle
	{
		public TextAnchor alignment;
		public int fontSize;
	}

	public class GUISkin : Object
	{
		public GUIStyle label = new GUIStyle();
	}

	public static class GUI
	{
		static GUISkin current = new GUISkin();
		/// <summary>Null gives the default skin, as in the engine.</summary>
		public static GUISkin skin { get => current; set => current = value ?? new GUISkin(); }
		public static Color color = Color.white;
		/// <summary>Host: the labels drawn in this frame's OnGUI, with their rects (y from the top).</summary>
		public static readonly List<(Rect rect, string text)> labels = new List<(Rect, string)>();
		public static void Label(Rect position, string text) => labels.Add((position, text));
		/// <summary>
		/// This draws nothing, whereas Unity paints the texture.
		/// </summary>
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode = ScaleMode.StretchToFill) { }
	}

	public class Texture : Object { }
	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { }
	}
	public class Sprite : Object { }

	public class Material : Object
	{
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		public Color GetColor(string property) => colors.TryGetValue(property, out Color c) ? c : Color.white;
		public void SetColor(string property, Color color) => colors[property] = color;
	}

	public class Renderer : Component
	{
		public Material material = new Material();
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
	}

	public class ParticleSystem : Component
	{
		public Color startColor = Color.white;
		public bool enableEmission = true;
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public bool isPlaying;
		/// <summary>
		/// isPlaying stays true here, while in Unity it turns false once playback finishes.
		/// </summary>
		public void Play() => isPlaying = true;
		/// <summary>Plays nothing: there is no sound device.</summary>
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
	}

	public static class AudioListener
	{
		public static float volume = 1;
	}
}
