using UnityEngine;

/// <summary>
/// One player's HUD: lives, health bar, the three weapon slots with their heat bars, the power-up
/// icons, and the atlas that holds the heads.
/// </summary>
public class PlayerUI : MonoBehaviour
{
	public enum PowerUpType
	{
		Bonus500,
		Bonus1000,
		Bonus2000,
		Damage,
		Speed,
		Armor
	}
	
	public Transform WeaponSlotA, WeaponSlotB, WeaponSlotC;
	// A heat bar's x scale is the slot's heat, from 0 to 1.
	public Transform OverheatSlotA, OverheatSlotB, OverheatSlotC;
	public Transform HealthBar;
	public TextMesh LivesText;
	public GameObject LivesGroup;
	public GameObject CoOpGroup;
	// Indexed by PowerUpType.
	public GameObject[] PowerUpIcons;
	public Texture2D GuiAtlas;
	public float selectedSlotScale = 1.3f;
	
	private PlayerController currentPlayerController;
	private int currentPlayerNumber = 1;
	private int[] slotWeaponTypes = new int[4];
	private Vector3[] slotScales;
	
	public PlayerController CurrentPlayerController {
		set { currentPlayerController = value; }
	}
	
	public int CurrentPlayerNumber {
		set { currentPlayerNumber = value; }
	}
	
	Transform[] WeaponSlots {
		get { return new Transform[] {null, WeaponSlotA, WeaponSlotB, WeaponSlotC}; }
	}
	
	void Awake()
	{
		slotScales = new Vector3[] {Vector3.one, WeaponSlotA.localScale, WeaponSlotB.localScale, WeaponSlotC.localScale};
	}
	
	/// <summary>
	/// Survival has no lives to count; the co-op parts show only in a two-player game.
	/// </summary>
	public void ShowUIElements(bool survivalMode, bool coOp)
	{
		if (LivesGroup)
			LivesGroup.SetActiveRecursively(!survivalMode);
		if (CoOpGroup)
			CoOpGroup.SetActiveRecursively(coOp);
	}
	
	public void UpdatePlayerLives(int lives)
	{
		LivesText.text = "x" + Mathf.Max(lives, 0);
	}
	
	public void UpdateHealthBar(float healthPercent)
	{
		Vector3 scale = HealthBar.localScale;
		scale.x = Mathf.Clamp01(healthPercent);
		HealthBar.localScale = scale;
	}
	
	public void UpdateOverheatSlot(int slot, float overheatPercent)
	{
		Transform[] bars = {null, OverheatSlotA, OverheatSlotB, OverheatSlotC};
		if (slot > 0 && slot < bars.Length && bars[slot])
		{
			Vector3 scale = bars[slot].localScale;
			scale.x = Mathf.Clamp01(overheatPercent);
			bars[slot].localScale = scale;
		}
	}
	
	public void UpdateWeaponTexture(int slot, int weaponType)
	{
		slotWeaponTypes[slot] = weaponType;
		// A slot that gets its first weapon in play (a pickup) shows from then on.
		WeaponSlots[slot].gameObject.SetActiveRecursively(weaponType > 0);
	}
	
	public void InitWeaponSlots()
	{
		ShowWeaponSlots();
		UpdateWeaponTextureAtlas();
	}
	
	/// <summary>
	/// A slot shows only when it holds a weapon.
	/// </summary>
	public void ShowWeaponSlots()
	{
		Transform[] slots = WeaponSlots;
		for (int i = 1; i < slots.Length; i++)
		{
			slots[i].gameObject.SetActiveRecursively(slotWeaponTypes[i] > 0);
		}
	}
	
	/// <summary>
	/// The slot of the weapon in hand is drawn larger than the others.
	/// </summary>
	public void UpdateWeaponTextureAtlas()
	{
		int currentWeapon = currentPlayerController ? currentPlayerController.CurrentWeapon : 0;
		Transform[] slots = WeaponSlots;
		for (int i = 1; i < slots.Length; i++)
		{
			slots[i].localScale = (i == currentWeapon) ? slotScales[i] * selectedSlotScale : slotScales[i];
		}
	}
	
	public void ShowPowerUp(PowerUpType powerUpType)
	{
		PowerUpIcons[(int)powerUpType].SetActiveRecursively(true);
	}
	
	public void HidePowerUp(PowerUpType powerUpType)
	{
		PowerUpIcons[(int)powerUpType].SetActiveRecursively(false);
	}
	
	public void BlinkPowerUp(PowerUpType powerUpType, bool visible)
	{
		PowerUpIcons[(int)powerUpType].active = visible;
	}
}
