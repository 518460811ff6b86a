using UnityEngine;
using Xunit;

public class BattleTests : SceneTest
{
	[Fact]
	public void WeaponsSwitchWithEAndFireWhatTheManaPays()
	{
		var ammo = Engine.Prefab("Bullet");
		ammo.AddComponent(typeof(Rigidbody));
		ammo.AddComponent(typeof(NetworkView));
		var weapons = Add<Weapons>("Player");
		weapons.transform.position = new Vector3(1, 2, 3);
		weapons.weapons = new[] { new Weapon { mana = 10, ammo = ammo, speed = 5, damage = 7, onDeath = ammo }, new Weapon { name = "Cannon" } };
		Engine.key = KeyCode.E;
		Frames(1);
		Assert.Contains("Label: Cannon", Engine.screen);
		(Engine.key, Mana.mana) = (KeyCode.E, 15);
		Frames(1);
		Engine.mouse = 1;
		Frames(1);
		var bullet = (BulletScript)GameObject.Find("Bullet(Clone)").GetComponent(typeof(BulletScript));
		// 15 minus the cost of 10 leaves 5, and the bullet starts at (1, 2, 5), two units of z
		// past the player at (1, 2, 3), carrying the weapon's speed, damage and onDeath.
		Assert.Equal((5f, new Vector3(1, 2, 5), 5f, 7, ammo), (Mana.mana, bullet.transform.position, bullet.speed, bullet.damage, bullet.onDeath));
		Engine.mouse = 1;
		// With 5 mana, under the cost of 10, a second click fires nothing and spends nothing.
		Frames(1);
		Assert.Equal(5, Mana.mana);
	}

	[Fact]
	public void BulletsMoveAndHitWhatIsNotTheirOwn()
	{
		Add<Health>("Health", typeof(GUIText), typeof(NetworkView));
		var blast = Engine.Prefab("Blast");
		blast.AddComponent(typeof(NetworkView));
		var mine = Add<NetworkView>("Mine");
		var theirs = Add<NetworkView>("Theirs");
		(mine.gameObject.tag, theirs.gameObject.tag, theirs.owner) = ("PG", "PG", new NetworkPlayer(3));
		// Targets are a PG object owned by this player, a PG object owned by player 3, and an
		// untagged wall; only the first leaves the bullet alive, and only the wall makes a Blast
		// clone.
		foreach (var (target, hit) in new[] { (mine.gameObject, false), (theirs.gameObject, true), (new GameObject("Wall"), true) })
		{
			var bullet = Add<BulletScript>("Bullet", typeof(Rigidbody), typeof(NetworkView));
			(bullet.speed, bullet.onDeath) = (50, blast);
			Frames(3, 0.1f);
			Assert.True(bullet.transform.position.z > 0);
			Engine.Collide(bullet.gameObject, target);
			Frames(1);
			Assert.Equal((hit, target.name == "Wall"), (GameObject.Find("Bullet") == null, GameObject.Find("Blast(Clone)") != null));
			// Destroys a bullet that survived, so the next pass's Find("Bullet") sees only the new
			// one.
			Object.Destroy(bullet.gameObject);
		}
	}

	[Fact]
	public void HealthFallsThroughTheDamageRpcAndStopsAtZero()
	{
		Health.health = 100;
		new GameObject("Camera").tag = "MainCamera";
		var health = Add<Health>("Health", typeof(GUIText), typeof(NetworkView));
		// 30 damage from 100 leaves 70; 80 more would go below zero, but the text is expected to
		// stop at 0 and the MainCamera-tagged object to be gone.
		foreach (var (damage, left) in new[] { (30, 70), (80, 0) })
		{
			health.DamageOther(damage, Network.player);
			Frames(1);
			Assert.Contains("GUIText: Health: " + left, Engine.screen);
		}
		Assert.Null(GameObject.FindWithTag("MainCamera"));
	}

	[Fact]
	public void ManaRegeneratesAndItsBarShowsIt()
	{
		var mana = Add<Mana>("Mana", typeof(GUITexture));
		(mana.max, mana.start, mana.regenAmt) = (300, 100, 10);
		Frames(1, 1);
		// Start 100 plus regenAmt 10 after one frame.
		Assert.Equal(110, Mana.mana);
		// 199 shows red, 200 green, 400 blue with the width held to the max of 300, and -5 red
		// with width 0.
		foreach (var (set, color, width) in new[] { (199f, Color.red, 199f), (200f, Color.green, 200f), (400f, Color.blue, 300f), (-5f, Color.red, 0f) })
		{
			Mana.mana = set;
			Frames(1, 0);
			Assert.Equal((color, width), (mana.guiTexture.color, mana.guiTexture.pixelInset.width));
		}
	}

	[Fact]
	public void DoorButtonLowersTheDoorThenRaisesIt()
	{
		var door = new GameObject("Door").transform;
		door.position = new Vector3(0, 20, 0);
		var button = Add<DoorController>("DoorButton", typeof(Renderer));
		(button.green, button.yellow, button.red) = (new Material(), new Material(), new Material());
		Frames(1);
		// The first press lowers the door from y 20 to 5 and ends red, the second raises it back
		// to 20 and ends green; the button is yellow while the door moves.
		foreach (var (y, end) in new[] { (5f, button.red), (20f, button.green) })
		{
			Engine.Message(button.gameObject, "OnMouseDown");
			Frames(2, 1);
			Assert.Same(button.yellow, button.gameObject.renderer.material);
			Frames(20, 1);
			Assert.Equal((y, end), (door.position.y, button.gameObject.renderer.material));
		}
	}

	[Fact]
	public void SpawnerSpawnsThePlayerAndItsGraphicsThenGoes()
	{
		var spawner = Add<Spawner>("Spawner");
		(spawner.player, spawner.pgraphics) = (Engine.Prefab("Player"), Engine.Prefab("Graphics"));
		spawner.player.tag = "MainCamera";
		spawner.pgraphics.AddComponent(typeof(NetworkView));
		Frames(2);
		// The spawner is expected to destroy itself within two frames of spawning.
		Assert.Null(GameObject.Find("Spawner"));
		var player = GameObject.Find("Player(Clone)");
		var spawned = player.transform.position;
		player.transform.position = new Vector3(1, 2, 3);
		Frames(1);
		// After a frame the graphics follow the moved player, 0.4 lower.
		Assert.Equal(new Vector3(1, 2 - 0.4f, 3), GameObject.Find("Graphics(Clone)").transform.position);
		// Clearing the first player's name makes the Find below return the second spawner's new
		// player, which must start somewhere else.
		player.name = "";
		Object.Instantiate(spawner.gameObject, default, default);
		Frames(2, 0);
		Assert.NotEqual(spawned, GameObject.Find("Player(Clone)").transform.position);
	}
}
