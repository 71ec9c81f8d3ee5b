// A plain stand-in for the Unity engine (namespace UnityEngine), which is not rebuilt here. It holds
// only the members that src/ calls and does what those scripts need of a running engine; the start
// (host/Player.cs) lays out the scenes, runs the frames and reads what the scene shows.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		public string name;

		/// <summary>
		/// Takes obj out of the scene once Time.time passes t seconds from now.
		/// </summary>
		public static void Destroy(Object obj, float t)
		{
			Time.doomed.Add(new KeyValuePair<float, Object>(Time.time+t, obj));
		}
	}

	public class GameObject : Object
	{
		/// <summary>
		/// The objects of the current scene, which the start lays out and empties.
		/// </summary>
		public static List<GameObject> scene = new List<GameObject>();
		public List<Component> components = new List<Component>();
		public Transform transform = new Transform();

		public GameObject(string name)
		{
			this.name = name;
			scene.Add(this);
		}

		public T AddComponent<T>() where T : Component, new()
		{
			return (T)Add(new T());
		}

		public Component AddComponent(string type_name)
		{
			return Add((Component)Activator.CreateInstance(Type.GetType("UnityEngine."+type_name)));
		}

		private Component Add(Component component)
		{
			component.gameObject = this;
			components.Add(component);
			return component;
		}

		public Component GetComponent(Type type)
		{
			return components.Find(c => type.IsInstanceOfType(c));
		}

		public static GameObject Find(string name)
		{
			return scene.Find(g => g.name == name);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }
		public Renderer renderer { get { return (Renderer)GetComponent(typeof(Renderer)); } }

		public Component GetComponent(Type type)
		{
			return gameObject.GetComponent(type);
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class Coroutine
	{
	}

	public class MonoBehaviour : Behaviour
	{
		/// <summary>
		/// Runs the routine to its end at once: the stand-in services answer at once, so a nested
		/// StartCoroutine is done by the time it is yielded.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			while( routine.MoveNext() ){
			}
			return new Coroutine();
		}
	}

	public class Transform
	{
		public Vector3 position;
		public Quaternion rotation;
	}

	public struct Vector2
	{
		public float x, y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }

		public static Vector3 operator *(Vector3 v, float f)
		{
			return new Vector3(v.x*f, v.y*f, v.z*f);
		}

		public override string ToString()
		{
			return "("+x+", "+y+", "+z+")";
		}
	}

	public struct Quaternion
	{
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}
	}

	public struct Rect
	{
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}
	}

	public struct Bounds
	{
		public Vector3 center, size;

		public Bounds(Vector3 center, Vector3 size)
		{
			this.center = center;
			this.size = size;
		}
	}

	public struct Resolution
	{
		public int width, height;
	}

	public static class Mathf
	{
		public static float Clamp(float value, float min, float max) { return Math.Clamp(value, min, max); }
		public static float Clamp01(float value) { return Math.Clamp(value, 0, 1); }
		public static float Min(float a, float b) { return Math.Min(a, b); }
		public static float Max(float a, float b) { return Math.Max(a, b); }
		public static int Max(int a, int b) { return Math.Max(a, b); }
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}
	}

	public class AudioClip : Object
	{
		public float length;
	}

	/// <summary>
	/// Plays nothing: each Play, Pause and Stop prints one line, as a speaker would sound, and time
	/// moves on with the frames while playing.
	/// </summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public float pitch = 1;
		public bool loop;
		public int priority = 128;
		public float time;
		public bool isPlaying { get; private set; }

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
		{
			Sound("PlayClipAtPoint", clip, volume, 1, position);
		}

		public void Play()
		{
			isPlaying = true;
			Sound("Play", clip, volume, pitch, transform.position);
		}

		public void Pause()
		{
			isPlaying = false;
			Sound("Pause", clip, volume, pitch, transform.position);
		}

		public void Stop()
		{
			isPlaying = false;
			time = 0;
			Sound("Stop", clip, volume, pitch, transform.position);
		}

		private static void Sound(string action, AudioClip clip, float volume, float pitch, Vector3 position)
		{
			Console.WriteLine("sound: "+action+" "+clip.name+" volume "+volume+" pitch "+pitch+" at "+position);
		}

		public void Advance(float dt)
		{
			if( isPlaying ){
				time += dt*pitch;
				if( time >= clip.length ){
					time = loop ? time-clip.length : 0;
					isPlaying = loop;
				}
			}
		}
	}

	public class AudioLowPassFilter : Behaviour
	{
		public float cutoffFrequency = 5000;
		public float lowpassResonaceQ = 1;
	}

	public class Camera : Behaviour
	{
		public float orthographicSize;
	}

	public class BoxCollider : Component
	{
	}

	/// <summary>
	/// Keeps the arrays it is given; Clear empties them.
	/// </summary>
	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public Color[] colors = new Color[0];
		public int[] triangles = new int[0];
		public Bounds bounds;

		public void Clear()
		{
			vertices = new Vector3[0];
			uv = new Vector2[0];
			colors = new Color[0];
			triangles = new int[0];
		}
	}

	public class MeshFilter : Component
	{
		public Mesh mesh = new Mesh();
	}

	public class Renderer : Component
	{
		public Material material;
	}

	public class MeshRenderer : Renderer
	{
	}

	public class Material : Object
	{
		public int renderQueue;
	}

	public class Texture2D : Object
	{
	}

	public class GUISkin : Object
	{
	}

	public static class Screen
	{
		public static int width = 1280;
		public static int height = 720;
		public static bool fullScreen;
		/// <summary>
		/// The display's modes, smallest first; the start may replace this default list.
		/// </summary>
		public static Resolution[] resolutions = {
			new Resolution{ width = 800, height = 600 },
			new Resolution{ width = 1024, height = 768 },
			new Resolution{ width = 1280, height = 720 },
			new Resolution{ width = 1280, height = 800 },
			new Resolution{ width = 1920, height = 1080 } };

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}
	}

	public static class QualitySettings
	{
		public static int vSyncCount;
	}

	public enum RuntimePlatform
	{
		OSXEditor, OSXPlayer, WindowsPlayer, OSXWebPlayer, OSXDashboardPlayer, LinuxPlayer
	}

	public static class Application
	{
		/// <summary>
		/// The scene that LoadLevel asked for, -1 for none, which the start loads after the frame.
		/// </summary>
		public static int level_asked = -1;

		public static RuntimePlatform platform
		{
			get
			{
				return OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer :
					OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : RuntimePlatform.LinuxPlayer;
			}
		}

		public static void LoadLevel(int index)
		{
			level_asked = index;
		}
	}

	public static class Time
	{
		public static float deltaTime;
		public static float time;
		public static List<KeyValuePair<float, Object>> doomed = new List<KeyValuePair<float, Object>>();

		/// <summary>
		/// Moves game time on by one frame: sounds play on, and objects whose Destroy time has come
		/// leave the scene.
		/// </summary>
		public static void Advance(float dt)
		{
			deltaTime = dt;
			time += dt;
			foreach(GameObject g in GameObject.scene){
				foreach(Component c in g.components){
					if( c is AudioSource ){
						((AudioSource)c).Advance(dt);
					}
				}
			}
			foreach(KeyValuePair<float, Object> d in doomed.FindAll(d => d.Key <= time)){
				GameObject.scene.Remove(d.Value as GameObject);
				doomed.Remove(d);
			}
		}
	}

	public enum KeyCode
	{
		Tab, F, Minus, Equals, UpArrow, DownArrow, RightArrow, LeftArrow
	}

	public static class Input
	{
		/// <summary>
		/// The keys pressed this frame, which the start sets.
		/// </summary>
		public static List<KeyCode> keys_down = new List<KeyCode>();

		public static bool GetKeyDown(KeyCode key)
		{
			return keys_down.Contains(key);
		}
	}

	/// <summary>
	/// Draws nothing: each widget of the last OnGUI pass stays as a line of text for the start to
	/// print, and the widget whose label the start clicks answers as clicked, once.
	/// </summary>
	public static class GUI
	{
		public static GUISkin skin;
		public static List<string> widgets = new List<string>();
		public static string click;

		public static void Box(Rect position, string text)
		{
			widgets.Add("box "+text.Trim());
		}

		public static void DrawTexture(Rect position, Texture2D image)
		{
		}

		public static bool Toggle(Rect position, bool value, string text)
		{
			widgets.Add("toggle "+(value ? "on " : "off ")+text.Trim());
			return Clicked(text) ? !value : value;
		}

		public static bool Button(Rect position, string text)
		{
			widgets.Add("button "+text.Trim());
			return Clicked(text);
		}

		private static bool Clicked(string text)
		{
			if( click != text.Trim() ){
				return false;
			}
			click = null;
			return true;
		}
	}
}
