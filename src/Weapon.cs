/*
 * Settings for one weapon, read by Weapons when showing and firing it.
 */
using UnityEngine;

[System.Serializable]
public class Weapon{
	public string name;
	public float mana;
	public GameObject ammo;
	public float speed;
	public int damage;
	public GameObject onDeath;
}
