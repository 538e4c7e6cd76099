// The host's commands: what a player's taps, the phone (network, pause, camera) and the screen would do.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Commands
{
	// Simulated seconds run after each command (but wait) so that its effects show.
	public const float Settle = 0.1f;

	// Runs one command line; false for quit. Empty lines and lines starting with # are skipped.
	public static bool Execute(string line)
	{
		line = line.Trim();
		if (line.Length == 0 || line.StartsWith("#")) return true;
		Host.Print("> " + line);
		List<string> words = Split(line);
		string rest = words.Count > 1 ? line.Substring(line.IndexOf(' ') + 1).Trim() : string.Empty;
		try
		{
			if (!Run(words, rest)) return false;
		}
		catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException)
		{
			Fail("bad command: " + line);
		}
		return true;
	}

	static bool Run(List<string> words, string rest)
	{
		switch (words[0])
		{
			case "call":
				GameObject target = Find(words[1]);
				if (target == null) Fail("no object " + words[1]);
				else Call(target, words[2], words.Skip(3).ToArray());
				break;
			case "type":
				GameObject field = Find(words[1]);
				UIInput input = field != null ? field.GetComponent<UIInput>() : null;
				if (input == null) Fail("no input " + words[1]);
				else
				{
					input.text = string.Join(" ", words.Skip(2));
					input.Submit();
				}
				break;
			case "wait":
				Host.Run(Number(words[1]));
				return true;
			case "touch":
				Input.SetTouches(words.Skip(1).Select(ParseTouch).ToArray());
				Host.Frame();
				break;
			case "key":
				if (words[1] == "escape") Input.PressKey(KeyCode.Escape);
				Host.Frame();
				break;
			case "net":
				Application.internetReachability = words[1] == "on" ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
				break;
			case "pause":
				Host.Broadcast("OnApplicationPause", words[1] == "on");
				break;
			case "scan":
				QRScanner.Scan(rest);
				break;
			case "show":
				if (words.Count > 1) Show(words[1]);
				else Show();
				return true;
			case "quit":
				return false;
			default:
				Fail("unknown command " + words[0]);
				return true;
		}
		Host.Run(Settle);
		return true;
	}

	// Words split on spaces; "double quotes" keep a name with spaces together.
	static List<string> Split(string line)
	{
		List<string> words = new List<string>();
		string[] parts = line.Split('"');
		for (int i = 0; i < parts.Length; i++)
		{
			if (i % 2 == 1) words.Add(parts[i]);
			else words.AddRange(parts[i].Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries));
		}
		return words;
	}

	static void Fail(string message)
	{
		Host.ErrorCount++;
		Host.Print("error: " + message);
	}

	// A scene object by path or name (Host.Find), else by the end of its path ("MainMenu/Solo");
	// "name#2" is the second of several objects that match.
	public static GameObject Find(string name)
	{
		int nth = 1, hash = name.LastIndexOf('#');
		if (hash > 0 && int.TryParse(name.Substring(hash + 1), out nth)) name = name.Substring(0, hash);
		else nth = 1;
		List<GameObject> all = Host.SceneObjects().ToList();
		List<GameObject> found = all.Where(go => Host.PathOf(go) == name).ToList();
		if (found.Count == 0) found = all.Where(go => Host.PathOf(go).EndsWith("/" + name, StringComparison.Ordinal)).ToList();
		return nth <= found.Count ? found[nth - 1] : null;
	}

	// The named method of any component of go (private ones too), arguments converted to its
	// parameter types, missing ones default. A press reaches only an active object whose collider is on.
	public static void Call(GameObject go, string method, string[] args)
	{
		if ((method == "OnPress" || method == "OnClick") && !Pressable(go))
		{
			Host.Print("not pressable: " + Host.PathOf(go));
			return;
		}
		foreach (Component c in go.GetComponentsInChildren<Component>(true).Where(c => c.gameObject == go))
			for (Type t = c.GetType(); t != null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(m => m.Name == method && m.GetParameters().Length >= args.Length).OrderBy(m => m.GetParameters().Length))
				{
					object[] values;
					try { values = m.GetParameters().Select((p, i) => i < args.Length ? Parse(args[i], p.ParameterType) : Missing(p)).ToArray(); }
					catch (Exception) { continue; }
					try
					{
						if (m.Invoke(c, values) is IEnumerator routine && c is MonoBehaviour behaviour) behaviour.StartCoroutine(routine);
					}
					catch (TargetInvocationException e)
					{
						Fail(e.InnerException.GetType().Name + ": " + e.InnerException.Message);
					}
					return;
				}
		Fail("no method " + method + " on " + Host.PathOf(go));
	}

	static bool Pressable(GameObject go)
	{
		Collider collider = go.GetComponent<Collider>();
		return go.activeInHierarchy && (collider == null || collider.enabled);
	}

	static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	static object Parse(string s, Type type)
	{
		if (type == typeof(string)) return s;
		if (type == typeof(int)) return int.Parse(s, CultureInfo.InvariantCulture);
		if (type == typeof(float)) return Number(s);
		if (type == typeof(bool)) return bool.Parse(s);
		if (type.IsEnum) return Enum.Parse(type, s, true);
		float[] v = s.Split(',').Select(Number).ToArray();
		if (type == typeof(Vector3)) return new Vector3(v[0], v[1], v.Length > 2 ? v[2] : 0f);
		if (type == typeof(Vector2)) return new Vector2(v[0], v[1]);
		throw new FormatException(type.Name);
	}

	static object Missing(ParameterInfo p)
	{
		if (p.HasDefaultValue) return p.DefaultValue;
		return p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null;
	}

	// x,y,dx,dy,phase,taps; the phase by name (Began, Moved, ...) or number.
	static Touch ParseTouch(string s, int finger)
	{
		string[] v = s.Split(',');
		Touch touch = new Touch();
		touch.fingerId = finger;
		touch.position = new Vector2(Number(v[0]), Number(v[1]));
		touch.deltaPosition = new Vector2(Number(v[2]), Number(v[3]));
		touch.phase = (TouchPhase)Enum.Parse(typeof(TouchPhase), v[4], true);
		touch.tapCount = int.Parse(v[5], CultureInfo.InvariantCulture);
		return touch;
	}

	// The visible screen: the scene, the menu's active page, the active pop-ups and the texts of the
	// active labels that are not on a page slid away.
	public static void Show()
	{
		Host.Print("scene " + Application.loadedLevel);
		if (Transition.manager != null) Host.Print("page " + Transition.manager.active_node);
		foreach (GameObject popup in Scenes.Popups)
			if (popup != null && popup.activeInHierarchy) Host.Print("popup " + Host.PathOf(popup));
		if (QRScanner.IsOpen) Host.Print("popup scanner");
		foreach (GameObject go in Host.SceneObjects())
		{
			UILabel label = go.GetComponent<UILabel>();
			Transform root = go.transform.root;
			if (label == null || !go.activeInHierarchy || string.IsNullOrEmpty(label.text)) continue;
			if (root.GetComponent<TransitionNode>() != null && root.localPosition != Vector3.zero) continue;
			Host.Print("text " + Host.PathOf(go) + ": " + label.text);
		}
	}

	// One object as the screen shows it: visible or hidden, its local position and scale, a
	// widget's colour and whether a camera is on.
	public static void Show(string name)
	{
		GameObject go = Find(name);
		if (go == null)
		{
			Fail("no object " + name);
			return;
		}
		Transform t = go.transform;
		string line = "object " + Host.PathOf(go) + ": " + (go.activeInHierarchy ? "visible" : "hidden")
			+ ", position " + Text(t.localPosition) + ", scale " + Text(t.localScale);
		UIWidget widget = go.GetComponent<UIWidget>();
		if (widget != null) line += ", colour " + widget.color;
		Camera camera = go.GetComponent<Camera>();
		if (camera != null) line += ", camera " + (camera.enabled && go.activeInHierarchy ? "on" : "off");
		Host.Print(line);
	}

	static string Text(Vector3 v)
	{
		return string.Format(CultureInfo.InvariantCulture, "({0:0.###}, {1:0.###}, {2:0.###})", v.x, v.y, v.z);
	}
}
