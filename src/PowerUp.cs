using UnityEngine;

/// <summary>
/// A power-up: LevelStatus sends it "Bounce" when it drops; it slides to a stop, and the first
/// player who comes within pickUpRadius gets it. Left lying for lifeTime, it goes back to its pool.
/// One placed in a level lies until it is picked up; it may be a weapon upgrade instead.
/// </summary>
public class PowerUp : MonoBehaviour
{
	public enum WeaponUpgrade { None, MachineGun, RocketLauncher, FlameThrower }
	
	public PlayerUI.PowerUpType powerUpType;
	public WeaponUpgrade weaponUpgrade;
	public float pickUpRadius = 1f;
	public float lifeTime = 10f;
	public float friction = 3f;
	
	private Vector3 velocity;
	private float timeLeft = Mathf.Infinity;
	
	// Counted for the level's power-up stats ("found / total").
	void Start()
	{
		MainController mainController = (MainController) GameObject.FindWithTag("MainController").GetComponent(typeof(MainController));
		mainController.AddTotalPowerUpStats();
	}
	
	public void Bounce(Vector3 force)
	{
		velocity = force;
		timeLeft = lifeTime;
	}
	
	void Update()
	{
		transform.position += velocity * Time.deltaTime;
		velocity = Vector3.Lerp(velocity, Vector3.zero, friction * Time.deltaTime);
		timeLeft -= Time.deltaTime;
		if (timeLeft <= 0) {
			gameObject.SetActiveRecursively(false);
			return;
		}
		
		foreach (Collider hit in Physics.OverlapSphere(transform.position, pickUpRadius)) {
			PlayerController player = (PlayerController) hit.GetComponent(typeof(PlayerController));
			if (player && player.IsControllable) {
				PickUp(player);
				return;
			}
		}
	}
	
	void PickUp(PlayerController player)
	{
		player.AddPowerUpStats();
		if (weaponUpgrade != WeaponUpgrade.None)
			VoiceManager.instance.PlayFixedAction(VfxFixedEvents.vfx_i_got_a_gun, player.CharacterType);
		switch (weaponUpgrade) {
			case WeaponUpgrade.MachineGun: player.UpgradeMachineGun(); break;
			case WeaponUpgrade.RocketLauncher: player.UpgradeRocketLauncher(); break;
			case WeaponUpgrade.FlameThrower: player.UpgradeFlameThrower(); break;
			default:
				switch (powerUpType) {
					case PlayerUI.PowerUpType.Bonus500: player.Bonus500(); break;
					case PlayerUI.PowerUpType.Bonus1000: player.Bonus1000(); break;
					case PlayerUI.PowerUpType.Bonus2000: player.Bonus2000(); break;
					case PlayerUI.PowerUpType.Damage: player.DamagePowerUp(); break;
					case PlayerUI.PowerUpType.Speed: player.SpeedPowerUp(); break;
					case PlayerUI.PowerUpType.Armor: player.DefensePowerUp(); break;
				}
				break;
		}
		gameObject.SetActiveRecursively(false);
	}
}
