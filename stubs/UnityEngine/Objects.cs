// Stand-in for Unity 4 (UnityEngine), not Unity: the objects and types that the scripts use. Engine.cs runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		public string name;

		public static void Destroy(Object obj) => Engine.doomed.Add(obj);

		/// <summary>
		/// Casts to GameObject, so a Component argument throws here; Unity accepts a Component and
		/// keeps its GameObject.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) => ((GameObject)target).kept = true;

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			var source = (GameObject)original;
			var copy = new GameObject(source.name + "(Clone)") { tag = source.tag };
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			foreach (var component in source.components.Skip(1)) copy.Add((Component)component.MemberwiseClone());
			return copy;
		}
	}

	public sealed class GameObject : Object
	{
		public string tag = "Untagged";
		internal readonly List<Component> components = new();
		internal bool live = true, kept;

		public GameObject(string name)
		{
			this.name = name;
			Engine.objects.Add(this);
			AddComponent(typeof(Transform));
		}

		public Transform transform => (Transform)components[0];
		public Renderer renderer => (Renderer)GetComponent(typeof(Renderer));
		public NetworkView networkView => (NetworkView)GetComponent(typeof(NetworkView));

		public static GameObject Find(string name) => Engine.objects.Find(o => o.name == name);
		public static GameObject FindWithTag(string tag) => Engine.objects.Find(o => o.tag == tag);
		public Component GetComponent(Type type) => components.Find(type.IsInstanceOfType);
		public Component GetComponent(string type) => components.Find(c => c.GetType().Name == type);
		public Component AddComponent(Type componentType) => Add((Component)Activator.CreateInstance(componentType));
		public Component AddComponent(string className) => AddComponent(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(className)).First(t => t != null));

		internal Component Add(Component component)
		{
			component.gameObject = this;
			component.started = false;
			components.Add(component);
			if (live) Engine.Broadcast(new[] { component }, "Awake");
			return component;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		internal bool started, gone;

		T Get<T>() where T : Component => (T)gameObject.GetComponent(typeof(T));
		public Transform transform => gameObject.transform;
		public Rigidbody rigidbody => Get<Rigidbody>();
		public Collider collider => Get<Collider>();
		public NetworkView networkView => gameObject.networkView;
		public GUIText guiText => Get<GUIText>();
		public GUITexture guiTexture => Get<GUITexture>();
	}

	public class MonoBehaviour : Component
	{
		public static void print(object message) => Debug.Log(message);
		public void StartCoroutine(IEnumerator routine) => Engine.Run(this, routine);
	}

	public class Transform : Component
	{
		public Vector3 position;
		public Quaternion rotation;
		public void Translate(float x, float y, float z) => position += new Vector3(x, y, z);
	}

	public class Rigidbody : Component
	{
		internal Vector3 velocity;
		/// <summary>
		/// The force is added straight to velocity, ignoring rotation and mass; Unity's
		/// AddRelativeForce applies it along the body's local axes and scales the effect by its
		/// mass.
		/// </summary>
		public void AddRelativeForce(Vector3 force) => velocity += force;
		void Update() => transform.position += velocity * Time.deltaTime;
	}

	public class Collider : Component { }
	public class Renderer : Component { public Material material; }
	public class Material : Object { }
	public class GUIText : Component { public string text; }
	public class GUITexture : Component { public Color color; public Rect pixelInset; }
	public class Collision { public GameObject gameObject; public Collider collider; }
	public class RPCAttribute : Attribute { }
	public enum KeyCode { E = 101 }

	public class WaitForSeconds(float seconds) { internal readonly float until = Time.time + seconds; }

	public record struct Vector2(float x, float y);
	public record struct Rect(float x, float y, float width, float height);
	public struct Quaternion { public static Quaternion identity; }

	public record struct Vector3(float x, float y, float z)
	{
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
	}

	public record struct Color(float r, float g, float b, float a)
	{
		public static readonly Color red = new(1, 0, 0, 1), green = new(0, 1, 0, 1), blue = new(0, 0, 1, 1);
	}

	/// <summary>
	/// Has an empty body in this stub; Unity makes the two colliders stop colliding with each
	/// other.
	/// </summary>
	public static class Physics { public static void IgnoreCollision(Collider collider1, Collider collider2) { } }

	public static class Random
	{
		static System.Random random = new System.Random();
		public static int seed { set => random = new System.Random(value); }
		public static float value => (float)random.NextDouble();
	}

	public static class Time { public static float deltaTime, time, realtimeSinceStartup; }

	public static class Screen
	{
		public static int width = 1024, height = 768;
		public static bool showCursor = true;
	}

	public static class Application
	{
		public static bool runInBackground;
		public static string loadedLevelName = "";
		public static void LoadLevel(string name) => Engine.level = name;
	}

	public static class Debug { public static void Log(object message) => Console.Error.WriteLine(message); }

	public static class Input
	{
		public static bool GetKeyDown(KeyCode key) => Engine.key == key;
		public static bool GetMouseButtonDown(int button) => Engine.mouse == button;
	}
}
