// Stand-in for the Unity engine's services (Time, Input, Application, PlayerPrefs, Debug) and its
// plain components and assets (Camera, AudioSource, renderers, colliders, textures), written from the
// scripts' calls. The host sets input and reachability.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; private set; }
		public static float time { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeScale { get; set; } = 1f;

		internal static void Advance(float step)
		{
			frameCount++;
			deltaTime = step * timeScale;
			time += deltaTime;
			realtimeSinceStartup += step;
		}

		internal static void Reset()
		{
			deltaTime = time = realtimeSinceStartup = 0f;
			frameCount = 0;
			timeScale = 1f;
		}
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
		public int tapCount { get; set; }
	}

	public enum KeyCode { None, Escape }

	public static class Input
	{
		static Touch[] touches = new Touch[0], nextTouches = new Touch[0];
		static HashSet<KeyCode> keys = new HashSet<KeyCode>(), nextKeys = new HashSet<KeyCode>();

		public static int touchCount { get { return touches.Length; } }
		public static Touch GetTouch(int index) { return touches[index]; }
		public static bool GetKey(KeyCode key) { return keys.Contains(key); }

		// Host side: input for the next frame only.
		public static void SetTouches(params Touch[] value) { nextTouches = value; }
		public static void PressKey(KeyCode key) { nextKeys.Add(key); }

		internal static void NextFrame()
		{
			touches = nextTouches;
			nextTouches = new Touch[0];
			keys = nextKeys;
			nextKeys = new HashSet<KeyCode>();
		}

		internal static void Reset()
		{
			NextFrame();
			NextFrame();
		}
	}

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		public static int loadedLevel { get; internal set; }
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static void LoadLevel(int index) { Host.RequestLoad(index, null); }

		public static AsyncOperation LoadLevelAsync(int index)
		{
			AsyncOperation operation = new AsyncOperation();
			Host.RequestLoad(index, operation);
			return operation;
		}

		/// <summary>
		/// Only prints the address; Unity opens it in the system's browser.
		/// </summary>
		public static void OpenURL(string url) { Host.Print("open url: " + url); }
		public static void Quit() { Host.Print("quit"); }
	}

	public static class PlayerPrefs
	{
		/// <summary>
		/// Values live only in memory for the process, unlike Unity's PlayerPrefs, which are kept
		/// on disk between runs.
		/// </summary>
		static readonly Dictionary<string, object> values = new Dictionary<string, object>();
		public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static void SetInt(string key, int value) { values[key] = value; }
		public static void DeleteAll() { values.Clear(); }
	}

	public static class Debug
	{
		public static void Log(object message) { Host.Print("log: " + message); }

		/// <summary>
		/// Unlike Unity's, counts each error in Host.ErrorCount, which the tests expect to stay at
		/// zero.
		/// </summary>
		public static void LogError(object message)
		{
			Host.ErrorCount++;
			Host.Print("error: " + message);
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}

	public class Shader : Object { }

	public class Material : Object
	{
		public Shader shader;
		public Texture mainTexture;
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { shader = source.shader; mainTexture = source.mainTexture; }
	}

	public class Camera : Behaviour
	{
		// A plain orthographic view: a screen point is its own world point.
		public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
	}

	public class AudioSource : Behaviour
	{
		public bool isPlaying { get; private set; }
		/// <summary>
		/// Starts no sound, and isPlaying stays true until Pause, while Unity clears it once the
		/// clip ends.
		/// </summary>
		public void Play() { isPlaying = true; }
		public void Pause() { isPlaying = false; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
	}

	public class SpriteRenderer : Renderer { }

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class BoxCollider : Collider { }
}

namespace UnityEngine.SocialPlatforms
{
	// Menu.cs imports this namespace of the engine's social API; nothing in it is called.
	public interface ISocialPlatform { }
}
