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
		var player = Make("Player", typeof(Weapons));
		player.transform.position = new Vector3(1, 2, 3);
		Get<Weapons>(player).weapons = new[] { new Weapon { name = "Gun", mana = 10, ammo = ammo, speed = 5, damage = 7, onDeath = ammo }, new Weapon { name = "Cannon" } };
		Engine.key = KeyCode.E;
		Frames(1);
		Assert.Contains("Label: Cannon", Engine.screen);
		Engine.key = KeyCode.E;
		Mana.mana = 15;
		Frames(1);
		Engine.mouse = 1;
		Frames(1);
		var bullet = Get<BulletScript>(GameObject.Find("Bullet(Clone)"));
		Assert.Equal((5f, new Vector3(1, 2, 5), 5f, 7, ammo), (Mana.mana, bullet.transform.position, bullet.speed, bullet.damage, bullet.onDeath));
		Object.Destroy(bullet.gameObject);
		Engine.mouse = 1;
		Frames(1);
		Assert.Equal(5, Mana.mana);
		Assert.Null(GameObject.Find("Bullet(Clone)"));
	}

	[Fact]
	public void BulletsMoveAndHitWhatIsNotTheirOwn()
	{
		Health.health = 100;
		Make("Health", typeof(GUIText), typeof(NetworkView), typeof(Health));
		var blast = Engine.Prefab("Blast");
		blast.AddComponent(typeof(NetworkView));
		var mine = Make("Mine", typeof(NetworkView));
		var theirs = Make("Theirs", typeof(NetworkView));
		mine.tag = theirs.tag = "PG";
		theirs.networkView.owner = new NetworkPlayer(3);
		foreach (var (target, hit) in new[] { (mine, false), (theirs, true), (Make("Wall"), true) })
		{
			var bullet = Make("Bullet", typeof(Rigidbody), typeof(NetworkView), typeof(BulletScript));
			(Get<BulletScript>(bullet).speed, Get<BulletScript>(bullet).onDeath) = (50, blast);
			Frames(3, 0.1f);
			Assert.True(bullet.transform.position.z > 0);
			Engine.Collide(bullet, target);
			Frames(1);
			Assert.Equal(hit, GameObject.Find("Bullet") == null);
			Assert.Equal(target.name == "Wall", GameObject.Find("Blast(Clone)") != null);
			Object.Destroy(bullet);
			Frames(1);
		}
		Assert.Equal(100, Health.health);
	}

	[Fact]
	public void HealthFallsThroughTheDamageRpcAndStopsAtZero()
	{
		Health.health = 100;
		Make("Camera").tag = "MainCamera";
		var health = Get<Health>(Make("Health", typeof(GUIText), typeof(NetworkView), typeof(Health)));
		foreach (var (damage, shown, alive) in new[] { (30, "GUIText: Health: 70", true), (80, "GUIText: Health: 0", false) })
		{
			health.DamageOther(damage, Network.player);
			Frames(1);
			Assert.Contains(shown, Engine.screen);
			Assert.Equal(alive, GameObject.FindWithTag("MainCamera") != null);
		}
	}

	[Fact]
	public void ManaRegeneratesAndItsBarShowsIt()
	{
		var mana = (Mana)Make("Mana", typeof(GUITexture)).AddComponent(typeof(Mana));
		(mana.max, mana.start, mana.regenAmt) = (300, 100, 10);
		Frames(1, 1);
		Assert.Equal(110, Mana.mana);
		foreach (var (set, color, width) in new[] { (110f, Color.red, 110f), (200f, Color.green, 200f), (400f, Color.blue, 300f), (-5f, Color.red, 0f) })
		{
			Mana.mana = set;
			Frames(1, 0);
			Assert.Equal((color, width), (mana.guiTexture.color, mana.guiTexture.pixelInset.width));
		}
	}

	[Fact]
	public void DoorButtonLowersTheDoorThenRaisesIt()
	{
		var door = Make("Door").transform;
		door.position = new Vector3(0, 20, 0);
		var button = Make("DoorButton", typeof(Renderer), typeof(DoorController));
		var controller = Get<DoorController>(button);
		(controller.green, controller.yellow, controller.red) = (new Material(), new Material(), new Material());
		Frames(1);
		foreach (var (y, end) in new[] { (5f, controller.red), (20f, controller.green) })
		{
			Engine.Message(button, "OnMouseDown");
			Frames(2, 1);
			Assert.Equal((controller.yellow, true), (button.renderer.material, door.position.y is > 6 and < 19));
			Frames(20, 1);
			Assert.Equal((y, end), (door.position.y, button.renderer.material));
		}
	}

	[Fact]
	public void SpawnerSpawnsThePlayerAndItsGraphicsThenGoes()
	{
		var spawner = Get<Spawner>(Make("Spawner", typeof(Spawner)));
		(spawner.player, spawner.pgraphics) = (Engine.Prefab("Player"), Engine.Prefab("Graphics"));
		spawner.player.tag = "MainCamera";
		spawner.pgraphics.AddComponent(typeof(NetworkView));
		Frames(2);
		Assert.Null(GameObject.Find("Spawner"));
		var graphics = GameObject.Find("Graphics(Clone)");
		Assert.Equal(Network.player, graphics.networkView.owner);
		GameObject.Find("Player(Clone)").transform.position = new Vector3(1, 2, 3);
		Frames(1);
		Assert.Equal(new Vector3(1, 2 - 0.4f, 3), graphics.transform.position);
	}
}
