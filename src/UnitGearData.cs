/*
 * Holds a unit's weapon and armor identifiers as serialized, freely settable integers.
 */
using UnityEngine;

public class UnitGearData : MonoBehaviour {
	[SerializeField] protected int weaponUID;
	[SerializeField] protected int armorUID;
	
	public int WeaponUID { get { return weaponUID; } set { weaponUID = value; } }
	public int ArmorUID { get { return armorUID; } set { armorUID = value; } }
}
