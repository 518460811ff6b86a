/*
 * Pushes a networked projectile forward each frame and handles its hits. A hit on another player's
 * object tagged PG sends damage through the scene's Health object and destroys the projectile. A
 * hit on one's own is ignored from then on. Any other hit spawns the optional onDeath effect and
 * destroys it.
 */
using System;
using UnityEngine;

[Serializable]
public class BulletScript : MonoBehaviour
{
	public float speed;
	public int damage;
	public GameObject onDeath;

	public virtual void Update()
	{
		rigidbody.AddRelativeForce(new Vector3(0, 0, speed * Time.deltaTime));
	}

	public virtual void OnCollisionEnter(Collision cc)
	{
		print("Collided");
		if (cc.gameObject.tag == "PG")
		{
			print("PG R!");
			if (cc.gameObject.networkView.owner != Network.player)
			{
				print("Damaging!");
				((Health)GameObject.Find("Health").GetComponent(typeof(Health))).DamageOther(damage, cc.gameObject.networkView.owner);
			}
		}
		if (cc.gameObject.tag == "PG")
		{
			if (cc.gameObject.networkView.owner != Network.player)
			{
				Network.Destroy(gameObject);
			}
			else
			{
				print("Ignoring Collision...");
				// Stops later collisions between this projectile and the locally owned object, so
				// it can pass through.
				Physics.IgnoreCollision(collider, cc.collider);
			}
		}
		else
		{
			print("N DESTROYING!");
			if (onDeath != null) Network.Instantiate(onDeath, transform.position, Quaternion.identity, 9);
			Network.Destroy(gameObject);
		}
	}
}
