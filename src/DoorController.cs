/*
 * Click handler that moves the object named Door. Status 0 lowers it 15 units at one unit per
 * second, status 2 raises it 15 units, and status 1 marks a move in progress so clicks are
 * ignored. The clicked object's material shows the state: yellow while moving, red once lowered
 * and green once raised. Field y tracks the door height and is seeded in Start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class DoorController : MonoBehaviour
{
	public Material green;
	public Material yellow;
	public Material red;
	public int status;
	private float y;
	private float targety;

	public virtual IEnumerator OnMouseDown()
	{
		if (status != 1)
		{
			if (status == 0)
			{
				status = 1;
				gameObject.renderer.material = yellow;
				targety = GameObject.Find("Door").transform.position.y - 15;
				while (y > targety)
				{
					GameObject.Find("Door").transform.Translate(0, Time.deltaTime * -1, 0);
					y += Time.deltaTime * -1;
					print(y);
					yield return null;
				}
				// Snaps the door to the exact target, since the per-frame steps can overshoot it.
				Vector3 position = GameObject.Find("Door").transform.position;
				position.y = targety;
				GameObject.Find("Door").transform.position = position;
				gameObject.renderer.material = red;
				y = GameObject.Find("Door").transform.position.y;
				targety = 0;
				status = 2;
			}
			else if (status == 2)
			{
				status = 1;
				gameObject.renderer.material = yellow;
				targety = GameObject.Find("Door").transform.position.y + 15;
				while (y < targety)
				{
					GameObject.Find("Door").transform.Translate(0, Time.deltaTime, 0);
					y += Time.deltaTime;
					print(y);
					yield return null;
				}
				Vector3 position2 = GameObject.Find("Door").transform.position;
				position2.y = targety;
				GameObject.Find("Door").transform.position = position2;
				gameObject.renderer.material = green;
				y = GameObject.Find("Door").transform.position.y;
				targety = 0;
				status = 0;
			}
		}
	}

	public virtual void Start()
	{
		y = GameObject.Find("Door").transform.position.y;
	}
}
