using System;
using UnityEngine;

[Serializable]
public class InfoCleaner : MonoBehaviour
{
	public virtual void Start()
	{
		UnityEngine.Object.Destroy(GameObject.Find("Info"));
	}
}
