/*
 * Cycles the selected weapon with E, fires it with the right mouse button when the shared mana
 * pool covers its cost, and shows its name in a window.
 */
using UnityEngine;

[System.Serializable]
public class Weapons : MonoBehaviour {
	public Weapon[]weapons;
	
	public int currentIndex;


	void Update () {
		if(Input.GetKeyDown(KeyCode.E)){
			// Wraps to the first weapon after the last, e.g. with three weapons index 2 goes to 0.
			if(currentIndex==weapons.Length-1){
				currentIndex=0;
			}else{
				currentIndex+=1;
			}
		}
		if(Input.GetMouseButtonDown(1)){
			if(Mana.mana>=weapons[currentIndex].mana){
				Mana.mana-=weapons[currentIndex].mana;

				// Spawns two units along world z, not along the facing direction.
				GameObject bullet = Network.Instantiate(weapons[currentIndex].ammo,new Vector3(transform.position.x, transform.position.y, transform.position.z+2),transform.rotation,4)as GameObject;
				
				BulletScript bulletScript=bullet.AddComponent(typeof(BulletScript))as BulletScript;
				bulletScript.speed = weapons[currentIndex].speed;
				bulletScript.damage = weapons[currentIndex].damage;
				if(weapons[currentIndex].onDeath!=null)
				bulletScript.onDeath = weapons[currentIndex].onDeath;
			}
		}
	}
    void OnGUI()
    {

        GUI.Window(1337, new Rect(5, 5, 150, 50), DoWin, "Weapon");
    }
    public void DoWin(int windowID)
    {
        GUI.Label(new Rect(5, 15, 150, 50), weapons[currentIndex].name);
    }
}
