using UnityEngine;

[System.Serializable]
public class Weapons : MonoBehaviour {
	public Weapon[]weapons;
	
	public int currentIndex;


	void Update () {
		if(Input.GetKeyDown(KeyCode.E)){
			if(currentIndex==weapons.Length-1){
				currentIndex=0;
			}else{
				currentIndex+=1;
			}
		}
		if(Input.GetMouseButtonDown(1)){
			if(Mana.mana>=weapons[currentIndex].mana){
				Mana.mana-=weapons[currentIndex].mana;

				GameObject x = Network.Instantiate(weapons[currentIndex].ammo,new Vector3(transform.gameObject.transform.position.x, transform.gameObject.transform.position.y, transform.gameObject.transform.position.z+2),transform.gameObject.transform.rotation,4)as GameObject;
				
				BulletScript y=x.AddComponent(typeof(BulletScript))as BulletScript;
				y.speed = weapons[currentIndex].speed;
				y.damage = weapons[currentIndex].damage;
				if(weapons[currentIndex].onDeath!=null)
				y.onDeath = weapons[currentIndex].onDeath;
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
	public void Main () {}
}
