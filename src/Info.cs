/*
 * Static player data shared across scenes; Start keeps this object alive through level loads.
 */
using System;
using UnityEngine;

[Serializable]
public class Info : MonoBehaviour
{
	[NonSerialized] public static string username = string.Empty;
	[NonSerialized] public static int playerNumber = 1;
	[NonSerialized] public static int gameMode;
	[NonSerialized] public static int team;

	public virtual void Start()
	{
		DontDestroyOnLoad(gameObject);
	}

	public virtual void Update()
	{
		print(username + " | " + playerNumber.ToString());
	}
}
