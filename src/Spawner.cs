/*
 * Spawns the player once at a random spot, with x and z each from 500 up to 1500 and a height of
 * 310, plus networked graphics that follow the camera, then removes itself.
 */
using UnityEngine;

[System.Serializable]
public class Spawner : MonoBehaviour {

    public GameObject player;
    public GameObject pgraphics;
    private float x, z;
    void Start() {
        
        Application.runInBackground = true;
        Screen.showCursor = false;
        Random.seed = (int)System.DateTime.Now.Ticks;
        x = Random.value * 1000 + 500;
        z = Random.value * 1000 + 500;
		Instantiate(player,new Vector3(x, 310, z), Quaternion.identity);
		GameObject p = Network.Instantiate(pgraphics, new Vector3(x, 310, z), Quaternion.identity,3) as GameObject;
		p.AddComponent(typeof(ShowPlayer));
       Destroy(gameObject);
			
    }

}
