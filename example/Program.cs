// The start: plays the Unity player's part, building the scenes' objects in code and feeding them input.
using System;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

public static class Program
{
	/// <summary>
	/// Adds the listed component types in order, then returns the first component on the object
	/// that is an instance of the last type, so callers can cast the result to it; an empty list
	/// throws at components[^1].
	/// </summary>
	static Component Add(GameObject gameObject, params Type[] components)
	{
		foreach (var type in components) gameObject.AddComponent(type);
		return gameObject.GetComponent(components[^1]);
	}

	public static void Main(string[] args)
	{
		// The login service's base URL; a first argument replaces it and needs a trailing slash,
		// since the page names are appended directly.
		var service = args.Length > 0 ? args[0] : "http://127.0.0.1:8080/";
		// Each scene builder runs at the end of the Engine.Frame in which the level changes, after
		// the previous level's objects that were not kept are removed.
		Engine.scenes["Login"] = () =>
		{
			var login = (LoginController)Add(new GameObject("Login"), typeof(LoginController));
			(login.addLoginUrl, login.getLoginsUrl, login.mask) = (service + "addscore.php?", service + "display.php?", "*");
			Add(new GameObject("InfoCleaner"), typeof(InfoCleaner));
		};
		Engine.scenes["Main Menu"] = () =>
		{
			Add(new GameObject("Info"), typeof(Info));
			Add(new GameObject("Network"), typeof(NetworkView), typeof(ConnectMasterServer));
		};
		Engine.scenes["Battle2"] = () =>
		{
			// Prefabs are kept out of the engine's object list, so they get no messages and Find
			// can't see them; only their instantiated copies take part.
			var bullet = Add(Engine.Prefab("Bullet"), typeof(Rigidbody), typeof(Collider), typeof(NetworkView)).gameObject;
			var weapons = (Weapons)Add(Engine.Prefab("Player"), typeof(Weapons));
			weapons.weapons = new[]
			{
				new Weapon { name = "Fireball", mana = 100, ammo = bullet, speed = 40, damage = 25, onDeath = Add(Engine.Prefab("Explosion"), typeof(NetworkView)).gameObject },
				new Weapon { name = "Dart", mana = 20, ammo = bullet, speed = 80, damage = 5 },
			};
			var spawner = (Spawner)Add(new GameObject("Spawner"), typeof(Spawner));
			(spawner.player, spawner.pgraphics) = (weapons.gameObject, Add(Engine.Prefab("PlayerGraphics"), typeof(NetworkView), typeof(Collider)).gameObject);
			(spawner.player.tag, spawner.pgraphics.tag) = ("MainCamera", "PG");
			Add(new GameObject("Health"), typeof(GUIText), typeof(NetworkView), typeof(Health));
			var mana = (Mana)Add(new GameObject("Mana"), typeof(GUITexture), typeof(Mana));
			(mana.max, mana.start, mana.regenAmt) = (500, 250, 25);
			Add(new GameObject("Door"), typeof(Renderer)).transform.position = new Vector3(0, 15, 0);
			var button = (DoorController)Add(new GameObject("DoorButton"), typeof(Renderer), typeof(DoorController));
			(button.green, button.yellow, button.red) = (new Material(), new Material(), new Material());
		};

		// LoadLevel only records the name; the Frame call below builds the Login scene at its end,
		// so its Start messages come on the next frame.
		Application.LoadLevel("Login");
		Engine.Frame(0);
		// Commands are held back until this time, and a "wait" command moves it forward while
		// frames keep running.
		var held = DateTime.Now;
		// Console lines are read on a task, so a frame still runs every 50 ms of wall time while
		// no line is ready.
		for (var next = Task.Run(Console.ReadLine); ; Thread.Sleep(50))
		{
			string command = null;
			if (DateTime.Now >= held && next.IsCompleted)
			{
				// End of input (ReadLine returns null) leaves the loop and disconnects.
				if ((command = next.Result) == null) break;
				next = Task.Run(Console.ReadLine);
				Console.WriteLine("> " + command);
				// At most three parts, the last kept whole, so "type 0 some text" puts "some text"
				// into text field 0.
				var words = command.Split(' ', 3);
				// Everything after the command word, spaces included, so "click Log in" matches a
				// button label that has a space.
				var rest = command.Substring(words[0].Length).Trim();
				var target = GameObject.Find(words.Length > 1 ? words[1] : "");
				switch (words[0])
				{
					// Input set here lasts one frame, since Engine.Frame clears click, key, mouse
					// and typed at its end.
					case "click": Engine.click = rest; break;
					case "type": Engine.typed[int.Parse(words[1])] = words.Length > 2 ? words[2] : ""; break;
					case "key": Engine.key = Enum.Parse<KeyCode>(rest); break;
					case "mouse": Engine.mouse = int.Parse(rest); break;
					case "touch": Engine.Message(target, "OnMouseDown"); break;
					case "hit": Engine.Collide(target, GameObject.Find(words[2])); break;
					case "look": Console.WriteLine(target == null ? "none" : target.name + " " + target.tag + " " + target.transform.position); break;
					case "wait": held = DateTime.Now.AddSeconds(double.Parse(rest)); break;
				}
			}
			// A frame runs on every pass, command or not; the screen is printed only after a
			// command, so idle frames stay silent.
			Engine.Frame(0.05f);
			if (command != null) Console.WriteLine(string.Join(Environment.NewLine, Engine.screen));
		}
		Network.Disconnect();
	}
}
