/*
 * On start, destroys the persistent object named Info.
 */
using System;
using UnityEngine;

[Serializable]
public class InfoCleaner : MonoBehaviour
{
	public virtual void Start()
	{
		Destroy(GameObject.Find("Info"));
	}
}
