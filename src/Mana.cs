/*
 * Holds one static mana pool, read and drained by Weapons, that regenerates each frame and is
 * drawn as a coloured bar.
 */
using UnityEngine;

[System.Serializable]
public class Mana : MonoBehaviour {

	[System.NonSerialized]
	public static float mana;
	public float max;
	public float start;
	public bool regen = true;
	public float regenAmt;
	void OnGUI(){
		if(mana>=max){
			mana = max;
			guiTexture.color = Color.blue;
		}else if(mana>=200){
			guiTexture.color = Color.green;
		}else if(mana<200){
			guiTexture.color = Color.red;
		}

		if (mana < 0)
			mana = 0;
	
		Rect inset = guiTexture.pixelInset;
		// 150 mana draws a bar 150 pixels wide.
		inset.width = mana;
		guiTexture.pixelInset = inset;
	}
	void Start(){
		mana = start;
	}
	void Update(){
		if(regen) mana+=regenAmt*Time.deltaTime;
	}
}
