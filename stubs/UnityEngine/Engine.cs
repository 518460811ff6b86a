// Stand-in for Unity 4's player loop and GUI, not Unity: each frame's GUI is kept as lines in Engine.screen.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public static readonly Dictionary<string, Action> scenes = new();
		public static readonly List<string> screen = new();
		public static readonly Dictionary<int, string> typed = new();
		public static string click;
		public static KeyCode? key;
		public static int? mouse;
		internal static readonly List<GameObject> objects = new();
		internal static readonly List<Object> doomed = new();
		internal static string level;
		static readonly List<(MonoBehaviour owner, IEnumerator routine, Func<bool> ready)> routines = new();
		static int frame, fields;

		public static GameObject Prefab(string name)
		{
			var prefab = new GameObject(name) { live = false };
			objects.Remove(prefab);
			return prefab;
		}

		public static void Message(GameObject target, string message, params object[] args) => Broadcast(target.components.ToList(), message, args);

		public static void Collide(GameObject target, GameObject other) => Message(target, "OnCollisionEnter", new Collision { gameObject = other, collider = (Collider)other.GetComponent(typeof(Collider)) });

		public static void Frame(float step)
		{
			frame++;
			Time.deltaTime = step;
			Time.time += step;
			Time.realtimeSinceStartup += step;
			while (Network.inbox.TryDequeue(out var received)) received();
			var all = All();
			var starting = all.Where(c => !c.started).ToList();
			starting.ForEach(c => c.started = true);
			Broadcast(starting, "Start");
			Broadcast(all, "Update");
			routines.RemoveAll(r => r.owner.gone);
			foreach (var r in routines.Where(r => r.ready()).ToList())
			{
				routines.Remove(r);
				Run(r.owner, r.routine);
			}
			Broadcast(all, "LateUpdate");
			screen.Clear();
			fields = 0;
			Broadcast(all, "OnGUI");
			foreach (var component in All())
			{
				if (component is GUIText text) screen.Add("GUIText: " + text.text);
				if (component is GUITexture texture) screen.Add("GUITexture: " + texture.color + " width " + texture.pixelInset.width);
			}
			foreach (var obj in doomed)
			{
				if (obj is GameObject gameObject) Remove(gameObject);
				else if (obj is Component component && component.gameObject.components.Remove(component)) component.gone = true;
			}
			doomed.Clear();
			if (level != null)
			{
				objects.Where(o => !o.kept).ToList().ForEach(Remove);
				(Application.loadedLevelName, level) = (level, null);
				scenes[Application.loadedLevelName]();
			}
			(click, key, mouse) = (null, null, null);
			typed.Clear();
		}

		static void Remove(GameObject gameObject)
		{
			objects.Remove(gameObject);
			gameObject.live = false;
			gameObject.components.ForEach(c => c.gone = true);
		}

		static List<Component> All() => objects.SelectMany(o => o.components).ToList();
		internal static void Broadcast(string message, params object[] args) => Broadcast(All(), message, args);

		// Finds a message method whatever its access; an IEnumerator runs as a coroutine; an exception is logged.
		internal static void Broadcast(IEnumerable<Component> components, string message, params object[] args)
		{
			foreach (var component in components)
			{
				var method = component.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				try
				{
					if (method?.Invoke(component, method.GetParameters().Length == 0 ? null : args) is IEnumerator routine) Run((MonoBehaviour)component, routine);
				}
				catch (TargetInvocationException e)
				{
					Debug.Log(e.InnerException);
				}
			}
		}

		internal static void Run(MonoBehaviour owner, IEnumerator routine)
		{
			try
			{
				if (!routine.MoveNext()) return;
			}
			catch (Exception e)
			{
				Debug.Log(e);
				return;
			}
			int yielded = frame;
			Func<bool> ready = routine.Current switch
			{
				WaitForSeconds wait => () => Time.time >= wait.until,
				WWW www => () => www.isDone,
				_ => () => frame > yielded,
			};
			routines.Add((owner, routine, ready));
		}

		internal static bool Draw(string line, string text)
		{
			screen.Add(line);
			return click != null && text.Trim().StartsWith(click);
		}

		internal static string Field(string kind, string text, int maxLength, char mask)
		{
			if (typed.TryGetValue(fields++, out var input)) text = input.Length > maxLength ? input.Substring(0, maxLength) : input;
			screen.Add(kind + ": " + (mask == 0 ? text : new string(mask, text.Length)));
			return text;
		}
	}

	public static class GUI
	{
		public delegate void WindowFunction(int id);

		public static void Label(Rect position, string text) => Engine.Draw("Label: " + text, text);
		public static bool Button(Rect position, string text) => Engine.Draw("Button: " + text, text);
		public static bool Toggle(Rect position, bool value, string text) => Engine.Draw("Toggle " + value + ": " + text, text) != value;
		public static string TextField(Rect position, string text, int maxLength = int.MaxValue) => Engine.Field("TextField", text, maxLength, '\0');
		public static string PasswordField(Rect position, string password, char maskChar) => Engine.Field("PasswordField", password, int.MaxValue, maskChar);
		/// <summary>
		/// This stub returns scrollPosition unchanged; Unity's BeginScrollView returns the position
		/// after any scrolling by the user.
		/// </summary>
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) => scrollPosition;
		public static void EndScrollView() { }

		/// <summary>
		/// This stub returns clientRect unchanged; Unity's GUI.Window returns the window's rect
		/// after any dragging by the user.
		/// </summary>
		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
		{
			Engine.screen.Add("Window: " + text);
			func(id);
			return clientRect;
		}
	}
}
