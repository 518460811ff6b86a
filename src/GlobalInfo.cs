/*
 * Holds per-player data and health on a networked object. Damage subtracts a boxed amount through
 * Boo runtime operator dispatch and sends the result to other peers. Their SetHealth finds the
 * object by name and writes its health.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class GlobalInfo : MonoBehaviour
{
	public string username;
	public int playerNumber;
	public int team;
	public NetworkPlayer player;
	public int health;

	public GlobalInfo()
	{
		username = string.Empty;
		playerNumber = 1;
		health = 100;
	}

	public virtual void Damage(object amount)
	{
		health = RuntimeServices.UnboxInt32(RuntimeServices.InvokeBinaryOperator("op_Subtraction", health, amount));
		gameObject.networkView.RPC("SetHealth", RPCMode.Others, health, gameObject.name);
	}

	[RPC]
	public virtual void SetHealth(object amount, string playerName)
	{
		((GlobalInfo)GameObject.Find(playerName).GetComponent(typeof(GlobalInfo))).health = RuntimeServices.UnboxInt32(amount);
	}
}
