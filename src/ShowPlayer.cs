/*
 * Each frame after Update, moves this object to the camera's x and z and 0.4 units below the
 * camera's height, so the graphics follow the view.
 */
using UnityEngine;
 [System.Serializable]
public class ShowPlayer : MonoBehaviour {

	void LateUpdate () {
        Vector3 position = transform.position;
        position.x = GameObject.FindWithTag("MainCamera").transform.position.x;
        transform.position = position;
		position = transform.position;
		position.y = GameObject.FindWithTag("MainCamera").transform.position.y-0.4f;
		transform.position = position;
		position = transform.position;
		position.z = GameObject.FindWithTag("MainCamera").transform.position.z;
		transform.position = position;
	}
}
