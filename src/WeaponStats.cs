using UnityEngine;

/// <summary>
/// One weapon's shop entry. A struct, so a new array of them needs no construction.
/// </summary>
public struct WeaponStats
{
	public string weaponName;
	public int weaponCost;
	public bool weaponPurchased;
	public int weaponUpgradeIndex;
	public int weaponSpeed;
	public int weaponPower;
	public int weaponRange;
	public bool weaponEquiped;
}
