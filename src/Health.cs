/*
 * Shows one static health value for the local player. DamageOther sends a Damage RPC only to the
 * target player, who subtracts it, and reaching zero destroys the main camera.
 */
using System;
using UnityEngine;

[Serializable]
public class Health : MonoBehaviour
{
	[NonSerialized] public static int health = 100;

	public virtual void Update()
	{
		if (health < 0)
		{
			health = 0;
		}
		if (health == 0)
		{
			Destroy(GameObject.FindWithTag("MainCamera"));
		}
		guiText.text = "Health: " + health.ToString();
	}

	public virtual void DamageOther(int amtd, NetworkPlayer target)
	{
		networkView.RPC("Damage", target, amtd);
	}

	[RPC]
	public virtual void Damage(int amt)
	{
		health -= amt;
	}
}
