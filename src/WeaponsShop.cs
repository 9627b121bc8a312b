/*
 * Runs a weapons shop screen where the player buys weapons, upgrades them and equips up to three
 * per player (slots A, B, C, with a second set for split screen) by tapping, dragging or key
 * navigation. Awake builds the key-navigation graph and the weapon table, EnterShop loads the
 * money and calls ShowShopMenu to redraw everything from saved values, and an outside caller must
 * drive UpdateTouch each frame. Purchases, money and equipped slots are kept through EPP under one
 * key set for survival mode and another for the other mode. ExitShop saves the slots and sends
 * HideWeaponsShop to the MainController object; in a networked survival game it first waits for
 * the other player to finish shopping.
 */
using System.Collections;
using UnityEngine;

public class WeaponsShop : MonoBehaviour
{
	/// <summary>
	/// Awake sets this to false whenever the game is not running in the editor.
	/// </summary>
	public bool debugLotsOfMoney = true;
	/// <summary>
	/// Chooses which EPP key set is read and written: "PPWS_Weapon"/"PPS_" keys when true,
	/// "PPW_Weapon"/"PP_" keys when false.
	/// </summary>
	public bool survivalMode = true;

	public AudioClip soundWeaponBuy;
	public AudioClip soundWeaponPlace;
	public AudioClip soundDragCancel;
	public AudioClip soundClickError;
	public AudioClip soundClick;	
	public AudioClip soundClickPop;
	public AudioClip soundMenuSwitchButton;

	public GameObject waitingToFinishTab;	
	public GameObject WeaponBubbleGroup;
	public GameObject WeaponBubbleBuy;
	/// <summary>
	/// Each empty circle's first child becomes the matching filled circle in Awake. ShowWeaponStats
	/// walks indexes 0 to 6 of all six circle arrays, so each needs at least seven entries, which
	/// also covers the highest stat value of 7.
	/// </summary>
	public GameObject[] SpeedCircleEmpty;
	private GameObject[] SpeedCircleFull;
	public GameObject[] PowerCircleEmpty;
	private GameObject[] PowerCircleFull;
	public GameObject[] RangeCircleEmpty;
	private GameObject[] RangeCircleFull;
	public GameObject WeaponDragging;
	/// <summary>
	/// Indexed 1 to 10 like availableWeapons; element 0 is skipped by every loop, so the array
	/// needs at least eleven entries.
	/// </summary>
	public Collider[] WeaponIconSlots;
	public Collider weaponsBackButton;
	/// <summary>
	/// The texture on each slot shows the weapon it holds; WeaponIconTextures is indexed by weapon
	/// ID, and entry 0 is what an empty slot shows.
	/// </summary>
	public Collider WeaponSlotA; // equiped weapons to use in the game
	public Collider WeaponSlotB;
	public Collider WeaponSlotC;
	public Collider WeaponSlotA_P2;
	public Collider WeaponSlotB_P2;
	public Collider WeaponSlotC_P2;
	public Texture[] WeaponIconTextures;
	public TextMesh AvailableMoneyText;
	public TextMesh WeaponCostText;
	public TextMesh UpgradeText;
	public TextMesh WeaponNameText;		
	public Camera CameraRayCaster;

	// for keys navigation
	ColliderNode[] WISsNode;          // for upper navigation nodes
	/// <summary>
	/// Key-navigation nodes built in InitKeysNavigationNodes; only player one's slots get nodes, so
	/// the player-two slots can only be reached by touch.
	/// </summary>
	ColliderNode weaponsBackButtonNode;
	ColliderNode WeaponSlotANode;
	ColliderNode WeaponSlotBNode;
	ColliderNode WeaponSlotCNode;
	ColliderNode BuyButtonNode;

	/// <summary>
	/// The node that has key focus; a joystick or Return press treats its collider as the tapped
	/// one.
	/// </summary>
	ColliderNode currentColliderNode;

	/// <summary>
	/// Locked icons are dim and mostly transparent, purchased icons opaque gray, equipped icons
	/// opaque green; the selected variants mark the icon last tapped.
	/// </summary>
	private Color ColorWeaponSlotLocked = new Color(0.29411766f, 0.29411766f, 0.29411766f, 0.18039216f);
	private Color ColorWeaponSlotPurchased = new Color(0.5019608f, 0.5019608f, 0.5019608f, (float)(255 / 255.0));
	private Color ColorWeaponSlotDragging = new Color(0.5019608f, 0.5019608f, 0.5019608f, 0.14901961f);
	private Color ColorWeaponSlotEquiped = new Color(0.36862746f, 0.5882353f, 0.31764707f, (float)(255 / 255.0));
	private Color ColorWeaponSlotSelectedLocked = new Color(0.29411766f, 0.29411766f, 0.29411766f, 0.36078432f);	
	private Color ColorWeaponSlotSelectedPurchased = new Color((float)(255 / 255.0), 0.87058824f, 0.31764707f, 0.5019608f);

	/// <summary>
	/// Read from the "PP_Split_Screen" key in Awake. While true, weaponEquiped flags are never set
	/// here, so icons never turn green and an equipped weapon can still be dragged into the other
	/// player's slots.
	/// </summary>
	private bool twoPlayersMode;
	private int initialTotalMoney;
	
	/// <summary>
	/// Set by DragIconFadeMove for the whole animation; UpdateTouch ignores taps and drags while it
	/// is true.
	/// </summary>
	private bool weaponAnimationInProgress;
	/// <summary>
	/// Loaded in EnterShop, lowered by each purchase, and pushed out through UpdateTotalMoney.
	/// </summary>
	private int shopAvailableMoney;
	private int totalWeaponSlots = 10;
	/// <summary>
	/// Set together with startedDragging when a drag begins; Moved and Ended only act while it is
	/// true and the finger matches fingerTouchId.
	/// </summary>
	private bool draggingWeapon;

	private bool weaponBubbleBuy;
	/// <summary>
	/// Reset to true on every drop and cleared only when the icon is released over its own shelf
	/// slot, in which case no return animation is played.
	/// </summary>
	private bool draggedOutOfSpace = true;
	/// <summary>
	/// Lets UpdateTouch notice that every touch vanished mid-drag and send the icon back to its
	/// shelf slot.
	/// </summary>
	private bool startedDragging;
	private bool clickedSomething;
	/// <summary>
	/// Found on first use in ExitShop; its otherPlayerFinishedShopping flag is what the wait
	/// coroutine polls.
	/// </summary>
	private LevelStatus levelStatus;

	/// <summary>
	/// Weapon IDs held by each equip slot, 0 meaning empty; ShowShopMenu reloads them from EPP.
	/// </summary>
	private int weaponA;
	private int weaponB;
	private int weaponC;
	private int weaponA_P2;
	private int weaponB_P2;
	private int weaponC_P2;
	/// <summary>
	/// Only the finger that started a drag can move or drop the icon.
	/// </summary>
	private int fingerTouchId;
	/// <summary>
	/// Shelf index 1 to 10 of the icon being dragged or auto-equipped; AutoEquipWeapon sets -1 when
	/// the weapon is not on the shelf.
	/// </summary>
	private int weaponSlotBeingDragged;
	/// <summary>
	/// Weapon shown in the info bubble; the buy button buys or upgrades this ID.
	/// </summary>
	private int currentWeaponDetails;
	/// <summary>
	/// Maps shelf slots 1 to 10 to the weapon ID each one currently shows; ShowShopMenu refills it.
	/// </summary>
	private int[] availableWeapons = new int[25];

	/// <summary>
	/// While true UpdateTouch ignores input, keeping the shop frozen until the other player
	/// finishes.
	/// </summary>
	private bool waitingForOtherPlayerToFinishShopping;

	/// <summary>
	/// Weapon table indexed by weapon ID; IDs 1 to 24 are filled by SetWeaponStats, and index 0
	/// stands for an empty slot.
	/// </summary>
	private WeaponStats[] weaponStats = new WeaponStats[26];

	private Texture WeaponSlotTempTexture;
	/// <summary>
	/// Kept between frames so the release position still comes from the last known touch when every
	/// touch has gone.
	/// </summary>
	private TouchGUI touch;
	private Collider currentBubbleRect;

	/// <summary>
	/// Awake stores the icon's world z, but EnterShop replaces it with its depth in camera space,
	/// which is the distance ScreenToWorldPoint expects when the dragged icon follows the finger.
	/// </summary>
	private float initialZPosForWeaponDragging;	

	/// <summary>
	/// Fills the weapon table. Each weaponUpgradeIndex points to the next level of the same weapon,
	/// 0 ending the chain, so 4 leads to 5 and 5 to 6, while 3 and 14 have no upgrades. A weapon
	/// counts as purchased only when its saved key holds 1; with the survival prefix, ID 4 reads
	/// "PPWS_Weapon4".
	/// </summary>
	public void SetWeaponStats()
	{
		string weapon;		

		if (survivalMode)		
			weapon = "PPWS_Weapon";		
		else
			weapon = "PPW_Weapon";

		weaponStats[1].weaponName = "MachineGun L1";
		weaponStats[1].weaponCost = 100;		
		weaponStats[1].weaponPurchased = (EPP.GetInt(weapon + "1", 0) == 1);
		weaponStats[1].weaponUpgradeIndex = 2;
		weaponStats[1].weaponSpeed = 2;
		weaponStats[1].weaponPower = 2;
		weaponStats[1].weaponRange = 6;      

		weaponStats[2].weaponName = "MachineGun L2";
		weaponStats[2].weaponCost = 4900;		
		weaponStats[2].weaponPurchased = (EPP.GetInt(weapon + "2", 0) == 1);
		weaponStats[2].weaponUpgradeIndex = 0; // none
		weaponStats[2].weaponSpeed = 3;
		weaponStats[2].weaponPower = 3;
		weaponStats[2].weaponRange = 6;

		weaponStats[3].weaponName = "ChainGun";
		weaponStats[3].weaponCost = 12000;		
		weaponStats[3].weaponPurchased = (EPP.GetInt(weapon + "3", 0) == 1);
		weaponStats[3].weaponUpgradeIndex = 0; // none
		weaponStats[3].weaponSpeed = 7;
		weaponStats[3].weaponPower = 7;
		weaponStats[3].weaponRange = 7;        

		weaponStats[4].weaponName = "Rocket Launcher L1";
		weaponStats[4].weaponCost = 2200;		
		weaponStats[4].weaponPurchased = (EPP.GetInt(weapon + "4", 0) == 1);
		weaponStats[4].weaponUpgradeIndex = 5;
		weaponStats[4].weaponSpeed = 1;
		weaponStats[4].weaponPower = 2;
		weaponStats[4].weaponRange = 5;

		weaponStats[5].weaponName = "Rocket Launcher L2";
		weaponStats[5].weaponCost = 3300;		
		weaponStats[5].weaponPurchased = (EPP.GetInt(weapon + "5", 0) == 1);
		weaponStats[5].weaponUpgradeIndex = 6;
		weaponStats[5].weaponSpeed = 2;
		weaponStats[5].weaponPower = 3;
		weaponStats[5].weaponRange = 5;

		weaponStats[6].weaponName = "Rocket Launcher L3";
		weaponStats[6].weaponCost = 5100;		
		weaponStats[6].weaponPurchased = (EPP.GetInt(weapon + "6", 0) == 1);
		weaponStats[6].weaponUpgradeIndex = 0; // none
		weaponStats[6].weaponSpeed = 3;
		weaponStats[6].weaponPower = 4;
		weaponStats[6].weaponRange = 5;

		weaponStats[7].weaponName = "Flame Thrower L1";
		weaponStats[7].weaponCost = 3200;		
		weaponStats[7].weaponPurchased = (EPP.GetInt(weapon + "7", 0) == 1);
		weaponStats[7].weaponUpgradeIndex = 8;
		weaponStats[7].weaponSpeed = 5;
		weaponStats[7].weaponPower = 2;
		weaponStats[7].weaponRange = 1;

		weaponStats[8].weaponName = "Flame Thrower L2";
		weaponStats[8].weaponCost = 5200;		
		weaponStats[8].weaponPurchased = (EPP.GetInt(weapon + "8", 0) == 1);
		weaponStats[8].weaponUpgradeIndex = 9;
		weaponStats[8].weaponSpeed = 5;
		weaponStats[8].weaponPower = 3;
		weaponStats[8].weaponRange = 2;

		weaponStats[9].weaponName = "Flame Thrower L3";
		weaponStats[9].weaponCost = 6800;		
		weaponStats[9].weaponPurchased = (EPP.GetInt(weapon + "9", 0) == 1);
		weaponStats[9].weaponUpgradeIndex = 0;
		weaponStats[9].weaponSpeed = 7;
		weaponStats[9].weaponPower = 3;
		weaponStats[9].weaponRange = 2;

		weaponStats[10].weaponName = "Baseball Bat L1";
		weaponStats[10].weaponCost = 100;		
		weaponStats[10].weaponPurchased = (EPP.GetInt(weapon + "10", 0) == 1);
		weaponStats[10].weaponUpgradeIndex = 11;
		weaponStats[10].weaponSpeed = 5;
		weaponStats[10].weaponPower = 3;
		weaponStats[10].weaponRange = 5;

		weaponStats[11].weaponName = "Baseball Bat L2";
		weaponStats[11].weaponCost = 100;		
		weaponStats[11].weaponPurchased = (EPP.GetInt(weapon + "11", 0) == 1);
		weaponStats[11].weaponUpgradeIndex = 0; // none
		weaponStats[11].weaponSpeed = 5;
		weaponStats[11].weaponPower = 3;
		weaponStats[11].weaponRange = 5;

		weaponStats[12].weaponName = "Bomb L1";
		weaponStats[12].weaponCost = 1900;
		weaponStats[12].weaponPurchased = (EPP.GetInt(weapon + "12", 0) == 1);
		weaponStats[12].weaponUpgradeIndex = 13;
		weaponStats[12].weaponSpeed = 1;
		weaponStats[12].weaponPower = 2;
		weaponStats[12].weaponRange = 3;

		weaponStats[13].weaponName = "Bomb L2";
		weaponStats[13].weaponCost = 3500;
		weaponStats[13].weaponPurchased = (EPP.GetInt(weapon + "13", 0) == 1);
		weaponStats[13].weaponUpgradeIndex = 0; // none
		weaponStats[13].weaponSpeed = 2;
		weaponStats[13].weaponPower = 3;
		weaponStats[13].weaponRange = 3;

		weaponStats[14].weaponName = "Molotov Cocktail";
		weaponStats[14].weaponCost = 6400;
		weaponStats[14].weaponPurchased = (EPP.GetInt(weapon + "14", 0) == 1);
		weaponStats[14].weaponUpgradeIndex = 0; // none
		weaponStats[14].weaponSpeed = 1;
		weaponStats[14].weaponPower = 4;
		weaponStats[14].weaponRange = 3;

		weaponStats[15].weaponName = "Chainsaw L1";
		weaponStats[15].weaponCost = 100;
		weaponStats[15].weaponPurchased = (EPP.GetInt(weapon + "15", 0) == 1);
		weaponStats[15].weaponUpgradeIndex = 16;
		weaponStats[15].weaponSpeed = 5;
		weaponStats[15].weaponPower = 3;
		weaponStats[15].weaponRange = 5;

		weaponStats[16].weaponName = "Chainsaw L2";
		weaponStats[16].weaponCost = 100;
		weaponStats[16].weaponPurchased = (EPP.GetInt(weapon + "16", 0) == 1);
		weaponStats[16].weaponUpgradeIndex = 0; // none
		weaponStats[16].weaponSpeed = 5;
		weaponStats[16].weaponPower = 3;
		weaponStats[16].weaponRange = 5;

		weaponStats[17].weaponName = "ShotGun L1";
		weaponStats[17].weaponCost = 2800;		
		weaponStats[17].weaponPurchased = (EPP.GetInt(weapon + "17", 0) == 1);
		weaponStats[17].weaponUpgradeIndex = 18;
		weaponStats[17].weaponSpeed = 4;
		weaponStats[17].weaponPower = 3;
		weaponStats[17].weaponRange = 3;

		weaponStats[18].weaponName = "ShotGun L2";
		weaponStats[18].weaponCost = 7400;		
		weaponStats[18].weaponPurchased = (EPP.GetInt(weapon + "18", 0) == 1);
		weaponStats[18].weaponUpgradeIndex = 0; // none
		weaponStats[18].weaponSpeed = 6;
		weaponStats[18].weaponPower = 4;
		weaponStats[18].weaponRange = 3;

		weaponStats[19].weaponName = "Grenade Launcher L1";
		weaponStats[19].weaponCost = 3500;		
		weaponStats[19].weaponPurchased = (EPP.GetInt(weapon + "19", 0) == 1);
		weaponStats[19].weaponUpgradeIndex = 20;
		weaponStats[19].weaponSpeed = 1;
		weaponStats[19].weaponPower = 3;
		weaponStats[19].weaponRange = 3;

		weaponStats[20].weaponName = "Grenade Launcher L2";
		weaponStats[20].weaponCost = 6700;		
		weaponStats[20].weaponPurchased = (EPP.GetInt(weapon + "20", 0) == 1);
		weaponStats[20].weaponUpgradeIndex = 0; // none
		weaponStats[20].weaponSpeed = 2;
		weaponStats[20].weaponPower = 5;
		weaponStats[20].weaponRange = 3;

		weaponStats[21].weaponName = "Double Uzis L1";
		weaponStats[21].weaponCost = 7100;
		weaponStats[21].weaponPurchased = (EPP.GetInt(weapon + "21", 0) == 1);
		weaponStats[21].weaponUpgradeIndex = 22;
		weaponStats[21].weaponSpeed = 4;
		weaponStats[21].weaponPower = 5;
		weaponStats[21].weaponRange = 6;

		weaponStats[22].weaponName = "Double Uzis L2";
		weaponStats[22].weaponCost = 8900;		
		weaponStats[22].weaponPurchased = (EPP.GetInt(weapon + "22", 0) == 1);
		weaponStats[22].weaponUpgradeIndex = 0; // none
		weaponStats[22].weaponSpeed = 5;
		weaponStats[22].weaponPower = 6;
		weaponStats[22].weaponRange = 6;

		weaponStats[23].weaponName = "Sticky Bow L1";
		weaponStats[23].weaponCost = 3800;		
		weaponStats[23].weaponPurchased = (EPP.GetInt(weapon + "23", 0) == 1);
		weaponStats[23].weaponUpgradeIndex = 24;
		weaponStats[23].weaponSpeed = 2;
		weaponStats[23].weaponPower = 3;
		weaponStats[23].weaponRange = 5;

		weaponStats[24].weaponName = "Sticky Bow L2";
		weaponStats[24].weaponCost = 6500;		
		weaponStats[24].weaponPurchased = (EPP.GetInt(weapon + "24", 0) == 1);
		weaponStats[24].weaponUpgradeIndex = 0; // none
		weaponStats[24].weaponSpeed = 2;
		weaponStats[24].weaponPower = 5;
		weaponStats[24].weaponRange = 5;

		// Survival mode clears the equipped flags for IDs 2 to 24; Awake clears 0 to 24 again
		// right after this call.
		if (survivalMode)
		{
			for(int i = 2; i < 25; i++)
			{
				weaponStats[i].weaponEquiped = false;
			}
		}
	}

	/// <summary>
	/// Writes the stored starting amount to the survival score key and pushes it to the score
	/// display.
	/// </summary>
	void ShopSetInitialValues()
	{
		EPP.SetInt("PPS_Score", initialTotalMoney);
		AManager.instance.UpdateScoreText(initialTotalMoney);
	}

	/// <summary>
	/// 1 2 3
	/// 4 5 6
	/// 7 8 9
	///   10
	/// </summary>
	void InitKeysNavigationNodes()
	{
		// Clears ColliderNode's shared list before this menu's nodes are built.
		ColliderNode.ClearColliderNodesList();

		// Sized like WeaponIconSlots; element 0 stays null because the loop below starts at 1.
		WISsNode = new ColliderNode[WeaponIconSlots.Length];

		weaponsBackButtonNode = new ColliderNode(weaponsBackButton);
		WeaponSlotANode = new ColliderNode(WeaponSlotA);
		WeaponSlotBNode = new ColliderNode(WeaponSlotB);
		WeaponSlotCNode = new ColliderNode(WeaponSlotC);
		// Uses the buy button's collider, so WeaponBubbleBuy must be assigned before Awake runs.
		BuyButtonNode = new ColliderNode(WeaponBubbleBuy.collider);

		for (int i = 1; i < WISsNode.Length; i++)
			WISsNode[i] = new ColliderNode(WeaponIconSlots[i]);

		// Following the grid above, each node's neighbours are given as above, below, left and
		// right. Moving left from the first column reaches the buy button.
		WISsNode[1].SetNeighbours(null, WISsNode[4], BuyButtonNode, WISsNode[2]);
		WISsNode[2].SetNeighbours(null, WISsNode[5], WISsNode[1], WISsNode[3]);
		WISsNode[3].SetNeighbours(null, WISsNode[6], WISsNode[2], null);

		WISsNode[4].SetNeighbours(WISsNode[1], WISsNode[7], BuyButtonNode, WISsNode[5]);
		WISsNode[5].SetNeighbours(WISsNode[2], WISsNode[8], WISsNode[4], WISsNode[6]);
		WISsNode[6].SetNeighbours(WISsNode[3], WISsNode[9], WISsNode[5], null);

		WISsNode[7].SetNeighbours(WISsNode[4], WISsNode[10], BuyButtonNode, WISsNode[8]);
		WISsNode[8].SetNeighbours(WISsNode[5], WISsNode[10], WISsNode[7], WISsNode[9]);
		WISsNode[9].SetNeighbours(WISsNode[6], WISsNode[10], WISsNode[8], null);
		// Slot 10 sits alone under the grid, so moving up from it reaches 8, and moving left
		// reaches equip slot C.
		WISsNode[10].SetNeighbours(WISsNode[8], null, WeaponSlotCNode, null);

		WeaponSlotANode.SetNeighbours(BuyButtonNode, null, null, WeaponSlotBNode);
		WeaponSlotBNode.SetNeighbours(BuyButtonNode, null, WeaponSlotANode, WeaponSlotCNode);
		// Moving right from slot C returns to shelf slot 10, closing the loop between the equip
		// row and the grid.
		WeaponSlotCNode.SetNeighbours(BuyButtonNode, null, WeaponSlotBNode, WISsNode[10]);

		// The buy button and the back button are each other's neighbour above, and the buy button
		// reaches slot 7 on its right and slot A below.
		BuyButtonNode.SetNeighbours(weaponsBackButtonNode, WeaponSlotANode, weaponsBackButtonNode, WISsNode[7]);
		weaponsBackButtonNode.SetNeighbours(null, BuyButtonNode, null, WISsNode[1]);		

		// The buy and back buttons grow slightly when they gain focus; the grid icons get no such
		// effect.
		BuyButtonNode.SetDelegateWhenSelectionOccurs(BuyButtonNode.GrowScaleByLittle);
		weaponsBackButtonNode.SetDelegateWhenSelectionOccurs(weaponsBackButtonNode.GrowScaleByLittle);

		// Focus starts on the first shelf icon every time the graph is built.
		ColliderNode.SetCurrentNodeColliderTo(ref currentColliderNode, WISsNode[1]);
	}

	void Awake()
	{
		// Runs first so the navigation graph exists before any input is processed.
		InitKeysNavigationNodes();

		SpeedCircleFull = new GameObject[SpeedCircleEmpty.Length];
		PowerCircleFull = new GameObject[PowerCircleEmpty.Length];
		RangeCircleFull = new GameObject[RangeCircleEmpty.Length];

		for (int i = 0; i < SpeedCircleEmpty.Length; i++)
		{
			// The filled circle must be the first child of each empty circle, with the same order
			// in all three arrays; the loop uses the speed array's length for all three.
			SpeedCircleFull[i] = SpeedCircleEmpty[i].transform.GetChild(0).gameObject;
			PowerCircleFull[i] = PowerCircleEmpty[i].transform.GetChild(0).gameObject;
			RangeCircleFull[i] = RangeCircleEmpty[i].transform.GetChild(0).gameObject;
		}


		if (!Application.isEditor)
			debugLotsOfMoney = false;

		// Read before SetWeaponStats, and used later to decide whether equipped icons turn green
		// and whether player-two slots are stored.
		twoPlayersMode = (EPP.GetInt("PP_Split_Screen", 0) == 1);
		SetWeaponStats();

		// re-initialise colors
		for (int h = 0; h < 25; h++)
			weaponStats[h].weaponEquiped = false;

		// Provisional value only; EnterShop recomputes it in camera space.
		initialZPosForWeaponDragging = WeaponDragging.transform.position.z;
	}

	void OnPlayerDisconnected(NetworkPlayer player)
	{
		// Unity network callback: when a player disconnects the shop closes with forcedExit true,
		// skipping the wait for the other player.
		SimpleExitShop(true);
	}

	void OnDisconnectedFromServer(NetworkDisconnection info)
	{
		// Same forced exit when this client loses its server connection.
		SimpleExitShop(true);
	}

	/// <summary>
	/// Sums the cost of every purchased weapon with ID 2 to 24; ID 1 is left out. With IDs 2 and 4
	/// purchased the result is 4900 + 2200 = 7100.
	/// </summary>
	public int TotalMoneySpentOnBoughtWeapons()
	{
		int totalMoneySpent = 0;

		for (int i = 2; i <= 24; i++)
		{
			if (weaponStats[i].weaponPurchased)
				totalMoneySpent += weaponStats[i].weaponCost;
		}

		return totalMoneySpent;
	}

	public int TotalWeaponsBought()
	{
		// Starts at 1 so ID 1 is always counted, then adds each purchased ID from 2 to 24; with
		// IDs 2 and 4 purchased the result is 3.
		int totalWeaponsNumber = 1;

		for (int i = 2; i <= 24; i++)
		{
			if (weaponStats[i].weaponPurchased)
				totalWeaponsNumber++;
		}

		return totalWeaponsNumber;
	}

	/// <summary>
	/// In survival mode the money lives in AManager's score, so only its display is updated here;
	/// otherwise it is saved to the "PP_TotalScore" key.
	/// </summary>
	private void UpdateTotalMoney()
	{
		if (survivalMode)
			AManager.instance.UpdateScoreText(shopAvailableMoney);
		else
			EPP.SetInt("PP_TotalScore", shopAvailableMoney);
	}

	/// <summary>
	/// Saves purchase state as 1 under the prefix plus weapon ID, the same key SetWeaponStats and
	/// ShowShopMenu read back.
	/// </summary>
	private void SetWeaponPurchased(int weaponPurchasedNumber)
	{
		if (survivalMode)
			EPP.SetInt("PPWS_Weapon" + weaponPurchasedNumber, 1);
		else
			EPP.SetInt("PPW_Weapon" + weaponPurchasedNumber, 1);
	}

	/// <summary>
	/// True when any of the chosen player's three slots holds weaponID; the drop code uses it to
	/// keep one weapon out of two slots of the same player.
	/// </summary>
	private bool WeaponEquiped(int weaponID, bool playerOne)
	{
		if (playerOne)
		{
			if ((weaponA == weaponID) || (weaponB == weaponID) || (weaponC == weaponID))
				return true;
			else
				return false;
		}
		else
		{
			if ((weaponA_P2 == weaponID) || (weaponB_P2 == weaponID) || (weaponC_P2 == weaponID))
				return true;
			else
				return false;
		}
	}

	public void UpdateTouch()
	{
		// Arrow-key focus moves before the early return below, so focus can still change while an
		// animation plays or while waiting for the other player.
		if (Utils.PlaystationPhone)
			InputGUI.CheckForArrowMovement(ref currentColliderNode, audio, soundMenuSwitchButton);

		if (waitingForOtherPlayerToFinishShopping || weaponAnimationInProgress) return;

		int touchCount = InputGUI.touchCount;
		// if we were dragging but no touch is left, stop it		
		if ((touchCount == 0) && startedDragging)
		{
			// At this point touch holds the last frame's touch, so the icon flies back from where
			// the finger was last seen.
			startedDragging = false;

			Vector3 releasePosition = CameraRayCaster.ScreenToWorldPoint(
				new Vector3(touch.position.x, touch.position.y, initialZPosForWeaponDragging));

			StartCoroutine(DragIconFadeMove(releasePosition, WeaponIconSlots[weaponSlotBeingDragged].transform.position, 1, false));
			draggingWeapon = false;
		}

		bool joyStickButtonPressed = false;

		// This if has no braces, so it governs only the nested if: joystick button 0, or Return
		// released while in the editor, counts as a tap on the focused node's collider.
		if (Utils.PlaystationPhone)
		
			if (Input.GetKeyDown("joystick button 0") ||
				(Input.GetKeyUp(KeyCode.Return) && Application.isEditor))
			{

				InputGUI.hitCollider = currentColliderNode.collider;
				joyStickButtonPressed = true;
			}
		

		// Only the first touch is read, and a button press with no touches still enters this
		// block.
		if (touchCount > 0 || (joyStickButtonPressed && Utils.PlaystationPhone))
		{
			touch = InputGUI.GetTouch(0);
			Collider hitCollider;
			
			if (joyStickButtonPressed && Utils.PlaystationPhone)
			{
				// The press is turned into a Began touch on the focused collider, so it goes
				// through the same tap handling as a finger.
				hitCollider = InputGUI.hitCollider;
				touch.phase = TouchPhase.Began;
			}
			else
			{
				hitCollider = InputGUI.GetHitCollider(touch.position, CameraRayCaster);

				// On those devices a real tap also moves key focus to what was tapped, keeping the
				// two input paths in step.
				if ((touch.phase == TouchPhase.Began) && Utils.PlaystationPhone)
					ColliderNode.SetCurrentNodeColliderTo(ref currentColliderNode, hitCollider);
			}
				

			if (touch.phase == TouchPhase.Began)
			{
				// back to main menu button
				if (weaponsBackButton == hitCollider)
				{
					// Leaves the shop; ExitShop may first wait for the other player in a networked
					// game.
					ExitShop();
				}
				// buy or upgrade weapon button
				else if ((WeaponBubbleBuy.collider == hitCollider) && weaponBubbleBuy)
				{
					// An unpurchased weapon is bought outright. Cost equal to the money is
					// allowed, so 5000 money buys the 4900 weapon and leaves 100.
					if (!weaponStats[currentWeaponDetails].weaponPurchased)
					{
						if (weaponStats[currentWeaponDetails].weaponCost <= shopAvailableMoney)
						{
							Utils.PlaySoundClip(audio, soundWeaponBuy);

							shopAvailableMoney -= weaponStats[currentWeaponDetails].weaponCost;
							UpdateTotalMoney();
							weaponStats[currentWeaponDetails].weaponPurchased = true;
							// The purchase is saved before ShowShopMenu, because ShowShopMenu
							// rereads every purchased flag from EPP and would otherwise lose it.
							SetWeaponPurchased(currentWeaponDetails);

							ShowShopMenu();
							// Redraws the bubble for the same weapon, which now shows Upgrade or
							// hides the buy button.
							ShowWeaponStats(currentWeaponDetails);

							// Only in single-player does a new weapon fly into an empty slot B or
							// C on its own.
							if (twoPlayersMode == false)
								StartCoroutine(AutoEquipWeapon());
						}
						else
							Utils.PlaySoundClip(audio, soundClickError);
					}
					else if (weaponStats[currentWeaponDetails].weaponUpgradeIndex != 0)
					{
						if (weaponStats[weaponStats[currentWeaponDetails].weaponUpgradeIndex].weaponCost <= shopAvailableMoney)
						{
							Utils.PlaySoundClip(audio, soundWeaponBuy);

							shopAvailableMoney -= weaponStats[weaponStats[currentWeaponDetails].weaponUpgradeIndex].weaponCost;
							UpdateTotalMoney();
							weaponStats[weaponStats[currentWeaponDetails].weaponUpgradeIndex].weaponPurchased = true;
							SetWeaponPurchased(weaponStats[currentWeaponDetails].weaponUpgradeIndex);
							
							// if not equiped, that's all for now
							// if equiped, we need to replace it
							if (weaponA == currentWeaponDetails)
								EquipWeapon(1, weaponStats[currentWeaponDetails].weaponUpgradeIndex);
							else if (weaponB == currentWeaponDetails)
								EquipWeapon(2, weaponStats[currentWeaponDetails].weaponUpgradeIndex);
							else if (weaponC == currentWeaponDetails)
								EquipWeapon(3, weaponStats[currentWeaponDetails].weaponUpgradeIndex);

							// Because of else-if, at most one slot per player takes the new level;
							// that is enough since a weapon cannot sit in two slots of one player.
							if (twoPlayersMode)
							{
								if (weaponA_P2 == currentWeaponDetails)
									EquipWeapon(4, weaponStats[currentWeaponDetails].weaponUpgradeIndex);
								else if (weaponB_P2 == currentWeaponDetails)
									EquipWeapon(5, weaponStats[currentWeaponDetails].weaponUpgradeIndex);
								else if (weaponC_P2 == currentWeaponDetails)
									EquipWeapon(6, weaponStats[currentWeaponDetails].weaponUpgradeIndex);
							}

							ShowShopMenu();
							// This also moves currentWeaponDetails to the new level, so
							// AutoEquipWeapon below works on the upgraded ID.
							ShowWeaponStats(weaponStats[currentWeaponDetails].weaponUpgradeIndex);

							if (twoPlayersMode == false)
								StartCoroutine(AutoEquipWeapon());
						}
						else
							Utils.PlaySoundClip(audio, soundClickError);
					}
				}
				// Reminder: Show selected weapon information
				else if (WeaponSlotA == hitCollider)
				{
					// 0 means the slot is empty: the bubble is hidden and the buy button is
					// disabled rather than showing stats.
					if (weaponA != 0)
					{
						Utils.PlaySoundClip(audio, soundClick);
						ShowWeaponStats(weaponA);
					}
					else
					{
						Utils.PlaySoundClip(audio, soundClickPop);
						WeaponBubbleGroup.SetActiveRecursively(false);
						weaponBubbleBuy = false;
					}
				}
				else if (WeaponSlotB == hitCollider)
				{
					if (weaponB != 0)
					{
						Utils.PlaySoundClip(audio, soundClick);
						ShowWeaponStats(weaponB);
					}
					else
					{
						Utils.PlaySoundClip(audio, soundClickPop);
						WeaponBubbleGroup.SetActiveRecursively(false);
						weaponBubbleBuy = false;
					}
				}
				else if (WeaponSlotC == hitCollider)
				{
					if (weaponC != 0)
					{
						Utils.PlaySoundClip(audio, soundClick);
						ShowWeaponStats(weaponC);
					}
					else
					{
						Utils.PlaySoundClip(audio, soundClickPop);
						WeaponBubbleGroup.SetActiveRecursively(false);
						weaponBubbleBuy = false;
					}
				}
				else if (WeaponSlotA_P2 == hitCollider)
				{
					if (weaponA_P2 != 0)
					{
						Utils.PlaySoundClip(audio, soundClick);
						ShowWeaponStats(weaponA_P2);
					}
					else
					{
						Utils.PlaySoundClip(audio, soundClickPop);
						WeaponBubbleGroup.SetActiveRecursively(false);
						weaponBubbleBuy = false;
					}
				}
				else if (WeaponSlotB_P2 == hitCollider)
				{
					if (weaponB_P2 != 0)
					{
						Utils.PlaySoundClip(audio, soundClick);
						ShowWeaponStats(weaponB_P2);
					}
					else
					{
						Utils.PlaySoundClip(audio, soundClickPop);
						WeaponBubbleGroup.SetActiveRecursively(false);
						weaponBubbleBuy = false;
					}
				}
				else if (WeaponSlotC_P2 == hitCollider)
				{
					if (weaponC_P2 != 0)
					{
						Utils.PlaySoundClip(audio, soundClick);
						ShowWeaponStats(weaponC_P2);
					}
					else
					{
						Utils.PlaySoundClip(audio, soundClickPop);
						WeaponBubbleGroup.SetActiveRecursively(false);
						weaponBubbleBuy = false;
					}
				}
				else
				{
					// Not a button or slot, so each shelf icon is tested; the loop stops at the
					// first match.
					clickedSomething = false;

					for (int i = 1; i <= totalWeaponSlots; i++)
					{
						if (WeaponIconSlots[i] == hitCollider)
						{
							Utils.PlaySoundClip(audio, soundClick);
							// se muestra la información siempre, tanto si lo tenemos comprado o no
							ShowWeaponStats(availableWeapons[i]);

							// Only purchased weapons that are not equipped can be dragged; in
							// two-player mode the equipped flag stays false, so every purchased
							// weapon can be.
							if (weaponStats[availableWeapons[i]].weaponPurchased)
							{
								UpdateRightWeaponSlotsColors();
								WeaponIconSlots[i].renderer.material.color = ColorWeaponSlotSelectedPurchased;

								if (!weaponStats[availableWeapons[i]].weaponEquiped)
								{
									fingerTouchId = touch.fingerId;
									startedDragging = true;
									// The drag icon takes the shelf icon's texture, so dropping it
									// copies that texture into the slot.
									WeaponDragging.renderer.material.mainTexture = WeaponIconSlots[i].renderer.material.mainTexture;
									weaponSlotBeingDragged = i; // it's equal to i
									draggingWeapon = true;
								}
							}
							else
							{
								UpdateRightWeaponSlotsColors();
								WeaponIconSlots[i].renderer.material.color = ColorWeaponSlotSelectedLocked;
							}
							clickedSomething = true;
							break;
						}
					}

					// A tap on empty space resets every icon color and disables the buy button,
					// though the bubble stays visible.
					if (!clickedSomething)
					{
						Utils.PlaySoundClip(audio, soundClickPop);
						UpdateRightWeaponSlotsColors();
						weaponBubbleBuy = false;
					}
				}
			}
			else if (touch.phase == TouchPhase.Moved)
			{
				// Moving shows the drag icon, fades the shelf icon, and places the drag icon under
				// the finger at the stored camera depth.
				if ((fingerTouchId == touch.fingerId) && draggingWeapon)
				{
					WeaponDragging.renderer.enabled = true;
					WeaponIconSlots[weaponSlotBeingDragged].renderer.material.color = ColorWeaponSlotDragging;
					WeaponDragging.transform.position = CameraRayCaster.ScreenToWorldPoint(
						new Vector3(touch.position.x, touch.position.y, initialZPosForWeaponDragging));
				}
			}
			else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
			{
				// A drop is handled only for the finger that started the drag, checking player
				// one's slots, then player two's, then the shelf.
				if ((fingerTouchId == touch.fingerId) && draggingWeapon)
				{
					draggedOutOfSpace = true;

					startedDragging = false;
					draggingWeapon = false;

					if (WeaponSlotA == hitCollider)
					{
						// If player one already has this weapon in any slot, the drop is refused
						// and the icon flies back.
						if (!WeaponEquiped(availableWeapons[weaponSlotBeingDragged], true))
						{
							Utils.PlaySoundClip(audio, soundWeaponPlace);
							WeaponSlotA.renderer.material.mainTexture = WeaponDragging.renderer.material.mainTexture;

							// The weapon pushed out of slot A loses its equipped flag; its icon is
							// found by searching the shelf for its ID.
							if (weaponA != 0)
							{
								for (int i = 1; i < (totalWeaponSlots + 1); i++)
								{
									if (availableWeapons[i] == weaponA)
									{
										WeaponIconSlots[i].renderer.material.color = ColorWeaponSlotPurchased;
										break;
									}
								}
								weaponStats[weaponA].weaponEquiped = false;
							}

							// EquipWeapon saves the choice at once, and the bubble then shows the
							// weapon now in slot A.
							EquipWeapon(1, availableWeapons[weaponSlotBeingDragged]);
							ShowWeaponStats(weaponA);
							// The equipped flag and green color are only used in single-player
							// mode.
							if (twoPlayersMode == false)
							{
								weaponStats[availableWeapons[weaponSlotBeingDragged]].weaponEquiped = true;
								WeaponIconSlots[weaponSlotBeingDragged].renderer.material.color = ColorWeaponSlotEquiped;
							}
							WeaponDragging.renderer.enabled = false;
						}
						else
						{
							Vector3 releasePosition = CameraRayCaster.ScreenToWorldPoint(
							new Vector3(touch.position.x, touch.position.y, initialZPosForWeaponDragging));

							StartCoroutine(DragIconFadeMove(releasePosition, WeaponIconSlots[weaponSlotBeingDragged].transform.position, 1, false));
						}
					}
					else if (WeaponSlotB == hitCollider)
					{
						// Same rules as slot A, for slot B.
						if (!WeaponEquiped(availableWeapons[weaponSlotBeingDragged], true))
						{
							WeaponSlotB.renderer.material.mainTexture = WeaponDragging.renderer.material.mainTexture;
							Utils.PlaySoundClip(audio, soundWeaponPlace);

							if (weaponB != 0)
							{
								for (int i = 1; i < (totalWeaponSlots + 1); i++)
								{
									if (availableWeapons[i] == weaponB)
									{
										WeaponIconSlots[i].renderer.material.color = Color.gray;
										break;
									}
								}
								weaponStats[weaponB].weaponEquiped = false;
							}

							EquipWeapon(2, availableWeapons[weaponSlotBeingDragged]);
							ShowWeaponStats(weaponB);
							if (twoPlayersMode == false)
							{
								weaponStats[availableWeapons[weaponSlotBeingDragged]].weaponEquiped = true;
								WeaponIconSlots[weaponSlotBeingDragged].renderer.material.color = ColorWeaponSlotEquiped;
							}
							WeaponDragging.renderer.enabled = false;
						}
						else
						{
							Vector3 releasePosition = CameraRayCaster.ScreenToWorldPoint(
							new Vector3(touch.position.x, touch.position.y, initialZPosForWeaponDragging));

							StartCoroutine(DragIconFadeMove(releasePosition, WeaponIconSlots[weaponSlotBeingDragged].transform.position, 1, false));
						}
					}
					else if (WeaponSlotC == hitCollider)
					{
						// Same rules as slot A, for slot C.
						if (!WeaponEquiped(availableWeapons[weaponSlotBeingDragged], true))
						{
							WeaponSlotC.renderer.material.mainTexture = WeaponDragging.renderer.material.mainTexture;
							Utils.PlaySoundClip(audio, soundWeaponPlace);

							if (weaponC != 0)
							{
								for (int i = 1; i < (totalWeaponSlots + 1); i++)
								{
									if (availableWeapons[i] == weaponC)
									{
										WeaponIconSlots[i].renderer.material.color = Color.gray;
										break;
									}
								}
								weaponStats[weaponC].weaponEquiped = false;
							}

							EquipWeapon(3, availableWeapons[weaponSlotBeingDragged]);
							ShowWeaponStats(weaponC);
							if (twoPlayersMode == false)
							{
								weaponStats[availableWeapons[weaponSlotBeingDragged]].weaponEquiped = true;
								WeaponIconSlots[weaponSlotBeingDragged].renderer.material.color = ColorWeaponSlotEquiped;
							}
							WeaponDragging.renderer.enabled = false;
						}
						else
						{
							Vector3 releasePosition = CameraRayCaster.ScreenToWorldPoint(
							new Vector3(touch.position.x, touch.position.y, initialZPosForWeaponDragging));

							StartCoroutine(DragIconFadeMove(releasePosition, WeaponIconSlots[weaponSlotBeingDragged].transform.position, 1, false));
						}
					}
					else if (WeaponSlotA_P2 == hitCollider)
					{
						// Player-two slots check the weapon against player two's own slots, so
						// both players may hold the same weapon.
						if (!WeaponEquiped(availableWeapons[weaponSlotBeingDragged], false))
						{
							Utils.PlaySoundClip(audio, soundWeaponPlace);

							WeaponSlotA_P2.renderer.material.mainTexture = WeaponDragging.renderer.material.mainTexture;

							if (weaponA_P2 != 0)
							{
								for (int i = 1; i < (totalWeaponSlots + 1); i++)
								{
									if (availableWeapons[i] == weaponA_P2)
									{
										WeaponIconSlots[i].renderer.material.color = ColorWeaponSlotPurchased;
										break;
									}
								}
								weaponStats[weaponA_P2].weaponEquiped = false;
							}

							// EquipWeapon ignores slots 4 to 6 outside two-player mode, so the
							// slot's texture changes but no weapon is stored.
							EquipWeapon(4, availableWeapons[weaponSlotBeingDragged]);
							ShowWeaponStats(weaponA_P2);
							if (twoPlayersMode == false)
							{
								weaponStats[availableWeapons[weaponSlotBeingDragged]].weaponEquiped = true;
								WeaponIconSlots[weaponSlotBeingDragged].renderer.material.color = ColorWeaponSlotEquiped;
							}

							WeaponDragging.renderer.enabled = false;
						}
						else
						{
							Vector3 releasePosition = CameraRayCaster.ScreenToWorldPoint(
							new Vector3(touch.position.x, touch.position.y, initialZPosForWeaponDragging));

							StartCoroutine(DragIconFadeMove(releasePosition, WeaponIconSlots[weaponSlotBeingDragged].transform.position, 1, false));
						}
					}
					else if (WeaponSlotB_P2 == hitCollider)
					{
						if (!WeaponEquiped(availableWeapons[weaponSlotBeingDragged], false))
						{
							Utils.PlaySoundClip(audio, soundWeaponPlace);

							WeaponSlotB_P2.renderer.material.mainTexture = WeaponDragging.renderer.material.mainTexture;

							if (weaponB_P2 != 0)
							{
								for (int i = 1; i < (totalWeaponSlots + 1); i++)
								{
									if (availableWeapons[i] == weaponB_P2)
									{
										WeaponIconSlots[i].renderer.material.color = ColorWeaponSlotPurchased;
										break;
									}
								}
								weaponStats[weaponB_P2].weaponEquiped = false;
							}

							EquipWeapon(5, availableWeapons[weaponSlotBeingDragged]);
							ShowWeaponStats(weaponB_P2);
							if (twoPlayersMode == false)
							{
								weaponStats[availableWeapons[weaponSlotBeingDragged]].weaponEquiped = true;
								WeaponIconSlots[weaponSlotBeingDragged].renderer.material.color = ColorWeaponSlotEquiped;
							}
							WeaponDragging.renderer.enabled = false;
						}
						else
						{
							Vector3 releasePosition = CameraRayCaster.ScreenToWorldPoint(
							new Vector3(touch.position.x, touch.position.y, initialZPosForWeaponDragging));

							StartCoroutine(DragIconFadeMove(releasePosition, WeaponIconSlots[weaponSlotBeingDragged].transform.position, 1, false));
						}
					}
					else if (WeaponSlotC_P2 == hitCollider)
					{
						if (!WeaponEquiped(availableWeapons[weaponSlotBeingDragged], false))
						{
							Utils.PlaySoundClip(audio, soundWeaponPlace);

							WeaponSlotC_P2.renderer.material.mainTexture = WeaponDragging.renderer.material.mainTexture;

							if (weaponC_P2 != 0)
							{
								for (int i = 1; i < (totalWeaponSlots + 1); i++)
								{
									if (availableWeapons[i] == weaponC_P2)
									{
										WeaponIconSlots[i].renderer.material.color = ColorWeaponSlotPurchased;
										break;
									}
								}
								weaponStats[weaponC_P2].weaponEquiped = false;
							}

							EquipWeapon(6, availableWeapons[weaponSlotBeingDragged]);
							ShowWeaponStats(weaponC_P2);
							if (twoPlayersMode == false)
							{
								weaponStats[availableWeapons[weaponSlotBeingDragged]].weaponEquiped = true;
								WeaponIconSlots[weaponSlotBeingDragged].renderer.material.color = ColorWeaponSlotEquiped;
							}
							WeaponDragging.renderer.enabled = false;
						}
						else
						{
							Vector3 releasePosition = CameraRayCaster.ScreenToWorldPoint(
							new Vector3(touch.position.x, touch.position.y, initialZPosForWeaponDragging));

							StartCoroutine(DragIconFadeMove(releasePosition, WeaponIconSlots[weaponSlotBeingDragged].transform.position, 1, false));
						}
					}
					else
					{
						// Dropped on no equip slot: a drop on its own shelf icon keeps it selected
						// with no animation; any other drop sends the icon home.
						for (int i = 1; i < (totalWeaponSlots + 1); i++)
						{
							if (WeaponIconSlots[i] == hitCollider)
							{
								if (i == weaponSlotBeingDragged)
								{
									WeaponIconSlots[weaponSlotBeingDragged].renderer.material.color = ColorWeaponSlotSelectedPurchased;

									draggedOutOfSpace = false;
									WeaponDragging.renderer.enabled = false;
								}
								break;
							}
						}

						if (draggedOutOfSpace)
						{
							Vector3 releasePosition = CameraRayCaster.ScreenToWorldPoint(new Vector3(touch.position.x, touch.position.y, initialZPosForWeaponDragging));
							StartCoroutine(DragIconFadeMove(releasePosition, WeaponIconSlots[weaponSlotBeingDragged].transform.position, 1, false));
						}
					}

					// Repaints all ten shelf icons from purchase and equip state after every drop.
					UpdateRightWeaponSlotsColors();
				}
			}
		}
	}

	/// <summary>
	/// Each shelf icon is locked or purchased by the weapon it shows; in single-player an equipped
	/// weapon overrides that with green.
	/// </summary>
	private void UpdateRightWeaponSlotsColors()
	{
		for (int i = 1; i < (totalWeaponSlots + 1); i++)
		{
			if (!weaponStats[availableWeapons[i]].weaponPurchased)
				WeaponIconSlots[i].renderer.material.color = ColorWeaponSlotLocked;
			else
				WeaponIconSlots[i].renderer.material.color = ColorWeaponSlotPurchased;

			if ((twoPlayersMode == false) && weaponStats[availableWeapons[i]].weaponEquiped)
				WeaponIconSlots[i].renderer.material.color = ColorWeaponSlotEquiped;
		}
	}

	private void ShowWeaponStats(int weaponIndex)
	{
		// Recorded first, because the buy button acts on whichever weapon was last shown here.
		currentWeaponDetails = weaponIndex;
		WeaponBubbleGroup.SetActiveRecursively(true);

		int stat, upgradedStat;

		// All circles are hidden first; only seven positions exist per stat.
		for(int i = 0; i < 7; i++)
		{
			SpeedCircleEmpty[i].renderer.enabled = false;
			SpeedCircleFull[i].renderer.enabled = false;
			PowerCircleEmpty[i].renderer.enabled = false;
			PowerCircleFull[i].renderer.enabled = false;
			RangeCircleEmpty[i].renderer.enabled = false;
			RangeCircleFull[i].renderer.enabled = false;
		}		

		// Not owned: the buy button shows "Buy" with this weapon's price, and filled circles show
		// its own stats.
		if (!weaponStats[weaponIndex].weaponPurchased)
		{
			WeaponBubbleBuy.SetActiveRecursively(true);
			WeaponCostText.gameObject.active = true;
			weaponBubbleBuy = true;

			WeaponNameText.text = weaponStats[weaponIndex].weaponName;
			UpgradeText.text = "Buy";
			WeaponCostText.text = "$" + weaponStats[weaponIndex].weaponCost.ToString();

			stat = weaponStats[weaponIndex].weaponSpeed;
			for (int i = 0; i < stat; i++)
				SpeedCircleFull[i].renderer.enabled = true;

			stat = weaponStats[weaponIndex].weaponPower;			
			for (int i = 0; i < stat; i++)
				PowerCircleFull[i].renderer.enabled = true;

			stat = weaponStats[weaponIndex].weaponRange;
			for (int i = 0; i < stat; i++)
				RangeCircleFull[i].renderer.enabled = true;
		}
		else if (weaponStats[weaponIndex].weaponUpgradeIndex != 0)
		{
			WeaponBubbleBuy.SetActiveRecursively(true);
			WeaponCostText.gameObject.active = true;
			weaponBubbleBuy = true;

			WeaponNameText.text = weaponStats[weaponIndex].weaponName;
			UpgradeText.text = "Upgrade";
			WeaponCostText.text = "$" + weaponStats[weaponStats[weaponIndex].weaponUpgradeIndex].weaponCost.ToString();

			stat = weaponStats[weaponIndex].weaponSpeed;			
			upgradedStat = weaponStats[weaponStats[weaponIndex].weaponUpgradeIndex].weaponSpeed;			
			for (int i = 0; i < stat; i++)
				SpeedCircleFull[i].renderer.enabled = true;
			// Empty circles cover the range from the current stat up to the upgraded stat; Rocket
			// Launcher L1 speed 1 against L2 speed 2 gives one filled circle and one outline at
			// index 1.
			for (int i = stat; i < upgradedStat; i++)
				SpeedCircleEmpty[i].renderer.enabled = true;

			stat = weaponStats[weaponIndex].weaponPower;			
			upgradedStat = weaponStats[weaponStats[weaponIndex].weaponUpgradeIndex].weaponPower;			
			for (int i = 0; i < stat; i++)
				PowerCircleFull[i].renderer.enabled = true;
			for (int i = stat; i < upgradedStat; i++)
				PowerCircleEmpty[i].renderer.enabled = true;

			stat = weaponStats[weaponIndex].weaponRange;			
			upgradedStat = weaponStats[weaponStats[weaponIndex].weaponUpgradeIndex].weaponRange;			
			for (int i = 0; i < stat; i++)
				RangeCircleFull[i].renderer.enabled = true;
			for (int i = stat; i < upgradedStat; i++)
				RangeCircleEmpty[i].renderer.enabled = true;
		}
		else
		{
			// Final level: the buy button and price are hidden, and only the filled circles are
			// drawn.
			WeaponBubbleBuy.SetActiveRecursively(false);
			WeaponCostText.gameObject.active = false;
			weaponBubbleBuy = false;

			WeaponNameText.text = weaponStats[weaponIndex].weaponName;

			stat = weaponStats[weaponIndex].weaponSpeed;
			for (int i = 0; i < stat; i++)
				SpeedCircleFull[i].renderer.enabled = true;

			stat = weaponStats[weaponIndex].weaponPower;
			for (int i = 0; i < stat; i++)
				PowerCircleFull[i].renderer.enabled = true;

			stat = weaponStats[weaponIndex].weaponRange;
			for (int i = 0; i < stat; i++)
				RangeCircleFull[i].renderer.enabled = true;
		}
	}

	public void EnterShop()
	{
		// Activates the whole hierarchy, so the bubble is hidden again right after.
		gameObject.SetActiveRecursively(true);

		// Survival mode spends the current score; the other mode spends the saved total score.
		if (survivalMode)
			shopAvailableMoney = AManager.instance.Score;
		else
			shopAvailableMoney = EPP.GetInt("PP_TotalScore", 0);

		WeaponBubbleGroup.SetActiveRecursively(false);
		ShowShopMenu();

		// ScreenToWorldPoint needs a distance from the camera, so the drag depth is taken in the
		// camera's local space.
		initialZPosForWeaponDragging = CameraRayCaster.transform.InverseTransformPoint(WeaponDragging.transform.position).z;
	}
	
	/// <summary>
	/// Survival mode saves every slot here as well; for the other mode EquipWeapon has already
	/// saved each change.
	/// </summary>
	void SimpleExitShop(bool forcedExit)
	{
		if (survivalMode)
		{
			EPP.SetInt("PPS_WeaponA", weaponA);
			EPP.SetInt("PPS_WeaponB", weaponB);
			EPP.SetInt("PPS_WeaponC", weaponC);

			if (twoPlayersMode)
			{
				EPP.SetInt("PPS_WeaponA_P2", weaponA_P2);
				EPP.SetInt("PPS_WeaponB_P2", weaponB_P2);
				EPP.SetInt("PPS_WeaponC_P2", weaponC_P2);
			}
		}

		// The shop is closed by name lookup and SendMessage, and a missing receiver is not an
		// error; forcedExit tells the controller a disconnect caused it.
		GameObject mainController = GameObject.Find("MainController");
		if (mainController)
			mainController.SendMessage("HideWeaponsShop", forcedExit, SendMessageOptions.DontRequireReceiver);
		else
			Debug.LogError("Main Controller not found when going back from Weapons Shop");

		// The money is pushed out last, after the controller has been told to hide the shop.
		UpdateTotalMoney();
	}

	private IEnumerator WaitForOtherPlayerToFinishShopping()
	{
		waitingForOtherPlayerToFinishShopping = true;
		// Polls once per frame until LevelStatus reports the other player has finished.
		while (!levelStatus.otherPlayerFinishedShopping)
		{
			yield return null;
		}
		// The flag is cleared so the next shop visit waits again, then input is released and the
		// shop closes normally.
		levelStatus.otherPlayerFinishedShopping = false;
		waitingForOtherPlayerToFinishShopping = false;
		SimpleExitShop(false);
	}

	public void ExitShop()
	{
		// Only a networked survival game waits for the other player; every other case closes at
		// once.
		if (!survivalMode)
		{
			SimpleExitShop(false);
		}
		else if (Utils.IsNetworkGame)
		{
			if (levelStatus == null)
				levelStatus = (LevelStatus)FindObjectOfType(typeof(LevelStatus));

			// Tells the other side this player is done before this side starts waiting for its
			// answer.
			levelStatus.StartOtherPlayerFinishedShoppingRPC();
			 
			// The waiting tab is optional; when present it replaces the back button and the bubble
			// so no more input is offered.
			if (waitingToFinishTab)
			{
				waitingToFinishTab.SetActiveRecursively(true);
				weaponsBackButton.gameObject.SetActiveRecursively(false);
				WeaponBubbleGroup.SetActiveRecursively(false);
			}			
			StartCoroutine(WaitForOtherPlayerToFinishShopping());
		}
		else {								
			SimpleExitShop(false);
		}
	}

	/// <summary>
	/// Slots 1 to 3 belong to player one and 4 to 6 to player two; slots 4 to 6 change nothing
	/// outside two-player mode. Each change is saved at once under the key for the current mode.
	/// </summary>
	private void EquipWeapon(int slot, int weaponType)
	{
		switch (slot)
		{
			case 1: // Equip Weapon A
				weaponA = weaponType;
				if (survivalMode)
					EPP.SetInt("PPS_WeaponA", weaponA);
				else
					EPP.SetInt("PP_WeaponA", weaponA);
				break;
			case 2: // Equip Weapon B
				weaponB = weaponType;
				if (survivalMode)
					EPP.SetInt("PPS_WeaponB", weaponB);
				else
					EPP.SetInt("PP_WeaponB", weaponB);
				break;
			case 3: // Equip Weapon C
				weaponC = weaponType;
				if (survivalMode)
					EPP.SetInt("PPS_WeaponC", weaponC);
				else
					EPP.SetInt("PP_WeaponC", weaponC);
				break;
			case 4: // Equip Weapon A - Player 2
				if (twoPlayersMode)
				{
					weaponA_P2 = weaponType;
					if (survivalMode)
						EPP.SetInt("PPS_WeaponA_P2", weaponA_P2);
					else
						EPP.SetInt("PP_WeaponA_P2", weaponA_P2);
				}
				break;
			case 5: // Equip Weapon B - Player 2
				if (twoPlayersMode)
				{
					weaponB_P2 = weaponType;
					if (survivalMode)
						EPP.SetInt("PPS_WeaponB_P2", weaponB_P2);
					else
						EPP.SetInt("PP_WeaponB_P2", weaponB_P2);
				}
				break;
			case 6: // Equip Weapon C - Player 2
				if (twoPlayersMode)
				{
					weaponC_P2 = weaponType;
					if (survivalMode)
						EPP.SetInt("PPS_WeaponC_P2", weaponC_P2);
					else
						EPP.SetInt("PP_WeaponC_P2", weaponC_P2);
				}
				break;
		}
	}

	public void ShowShopMenu()
	{
		// hide waitingToFinishTab
		if (waitingToFinishTab)
			waitingToFinishTab.SetActiveRecursively(false);

		// Redrawing also cancels any drag icon left visible.
		WeaponDragging.renderer.enabled = false;

		// Purchases are reread from EPP, so the saved keys, not the in-memory table, decide what
		// is owned.
		if (survivalMode)
		{
			for (int i = 1; i < 25; i++)
				weaponStats[i].weaponPurchased = (EPP.GetInt("PPWS_Weapon" + i, 0) == 1);
		}
		else
		{
			for (int i = 1; i < 25; i++)
				weaponStats[i].weaponPurchased = (EPP.GetInt("PPW_Weapon" + i, 0) == 1);
		}

		if (survivalMode)
		{
			// Defaults when nothing is saved: slot A holds ID 1 and slots B and C are empty.
			weaponA = EPP.GetInt("PPS_WeaponA", 1);
			weaponB = EPP.GetInt("PPS_WeaponB", 0);
			weaponC = EPP.GetInt("PPS_WeaponC", 0);
			if (twoPlayersMode)
			{
				weaponA_P2 = EPP.GetInt("PPS_WeaponA_P2", 1);
				weaponB_P2 = EPP.GetInt("PPS_WeaponB_P2", 0);
				weaponC_P2 = EPP.GetInt("PPS_WeaponC_P2", 0);
			}
		}
		else
		{
			weaponA = EPP.GetInt("PP_WeaponA", 1);
			weaponB = EPP.GetInt("PP_WeaponB", 0);
			weaponC = EPP.GetInt("PP_WeaponC", 0);
			if (twoPlayersMode)
			{
				// In the non-survival mode, missing player-two keys fall back to player one's
				// saved choice; with "PP_WeaponA" at 4 and no "PP_WeaponA_P2", player two's slot A
				// also gets 4.
				weaponA_P2 = EPP.GetInt("PP_WeaponA_P2", EPP.GetInt("PP_WeaponA", 1));
				weaponB_P2 = EPP.GetInt("PP_WeaponB_P2", EPP.GetInt("PP_WeaponB", 0));
				weaponC_P2 = EPP.GetInt("PP_WeaponC_P2", EPP.GetInt("PP_WeaponC", 0));
			}
		}

		// In single-player the three equipped IDs are flagged; when a slot is empty, entry 0 is
		// flagged.
		if (twoPlayersMode == false)
		{
			weaponStats[weaponA].weaponEquiped = true;
			weaponStats[weaponB].weaponEquiped = true;
			weaponStats[weaponC].weaponEquiped = true;
		}

		// Slot textures come from WeaponIconTextures indexed by weapon ID, so that array must
		// cover IDs 0 to 24.
		WeaponSlotA.renderer.material.mainTexture = WeaponIconTextures[weaponA];
		WeaponSlotB.renderer.material.mainTexture = WeaponIconTextures[weaponB];
		WeaponSlotC.renderer.material.mainTexture = WeaponIconTextures[weaponC];
		if (twoPlayersMode)
		{
			WeaponSlotA_P2.renderer.material.mainTexture = WeaponIconTextures[weaponA_P2];
			WeaponSlotB_P2.renderer.material.mainTexture = WeaponIconTextures[weaponB_P2];
			WeaponSlotC_P2.renderer.material.mainTexture = WeaponIconTextures[weaponC_P2];
		}

		// Default weapon for each shelf slot, shown when nothing better has been bought; these
		// defaults set no texture, so an unbought slot keeps its material's current texture.
		availableWeapons[1] = 1;  //machine gun       
		availableWeapons[2] = 12; //bomb
		availableWeapons[3] = 14; //molotov cocktail
		availableWeapons[4] = 17; //shotgun
		availableWeapons[5] = 21; //double uzis
		availableWeapons[6] = 7;  //flame thrower
		availableWeapons[7] = 4;  //rocket launcher
		availableWeapons[8] = 19; //grenade launcher
		availableWeapons[9] = 23; //sticky bow
		availableWeapons[10] = 3; //chain gun

		// compare every weapon level with the index levels of the different
		// weapon types we have, and load the correct image if the weapon
		// has been purchased at some point, loading the highest level available

		if (weaponStats[1].weaponPurchased)
		{
			// Checks run in ascending ID order and later matches overwrite earlier ones, so each
			// shelf slot ends on the highest purchased ID mapped to it. With IDs 4 and 5 bought,
			// slot 7 ends on 5.
			WeaponIconSlots[1].renderer.material.mainTexture = WeaponIconTextures[1];
			availableWeapons[1] = 1;
		}
		if (weaponStats[2].weaponPurchased)
		{
			WeaponIconSlots[1].renderer.material.mainTexture = WeaponIconTextures[2];
			availableWeapons[1] = 2;
		}
		if (weaponStats[3].weaponPurchased)
		{
			WeaponIconSlots[10].renderer.material.mainTexture = WeaponIconTextures[3];
			availableWeapons[10] = 3;
		}
		if (weaponStats[4].weaponPurchased)
		{
			WeaponIconSlots[7].renderer.material.mainTexture = WeaponIconTextures[4];
			availableWeapons[7] = 4;
		}
		if (weaponStats[5].weaponPurchased)
		{
			WeaponIconSlots[7].renderer.material.mainTexture = WeaponIconTextures[5];
			availableWeapons[7] = 5;
		}
		if (weaponStats[6].weaponPurchased)
		{
			WeaponIconSlots[7].renderer.material.mainTexture = WeaponIconTextures[6];
			availableWeapons[7] = 6;
		}
		if (weaponStats[7].weaponPurchased)
		{
			WeaponIconSlots[6].renderer.material.mainTexture = WeaponIconTextures[7];
			availableWeapons[6] = 7;
		}
		if (weaponStats[8].weaponPurchased)
		{
			WeaponIconSlots[6].renderer.material.mainTexture = WeaponIconTextures[8];
			availableWeapons[6] = 8;
		}
		if (weaponStats[9].weaponPurchased)
		{
			WeaponIconSlots[6].renderer.material.mainTexture = WeaponIconTextures[9];
			availableWeapons[6] = 9;
		}
		if (weaponStats[10].weaponPurchased)
		{
			// Shelf slot 1 is shared with IDs 10 and 11, which come later in the order, so buying
			// ID 10 replaces the machine gun on that slot even when ID 2 is owned.
			WeaponIconSlots[1].renderer.material.mainTexture = WeaponIconTextures[10];
			availableWeapons[1] = 10;
		}
		if (weaponStats[11].weaponPurchased)
		{
			WeaponIconSlots[1].renderer.material.mainTexture = WeaponIconTextures[11];
			availableWeapons[1] = 11;
		}
		if (weaponStats[12].weaponPurchased)
		{
			WeaponIconSlots[2].renderer.material.mainTexture = WeaponIconTextures[12];
			availableWeapons[2] = 12;
		}
		if (weaponStats[13].weaponPurchased)
		{
			WeaponIconSlots[2].renderer.material.mainTexture = WeaponIconTextures[13];
			availableWeapons[2] = 13;
		}
		if (weaponStats[14].weaponPurchased)
		{
			WeaponIconSlots[3].renderer.material.mainTexture = WeaponIconTextures[14];
			availableWeapons[3] = 14;
		}
		if (weaponStats[15].weaponPurchased)
		{
			// Shelf slot 4 also takes IDs 15 and 16, but a purchased 17 or 18 overwrites them,
			// since those are checked after.
			WeaponIconSlots[4].renderer.material.mainTexture = WeaponIconTextures[15];
			availableWeapons[4] = 15;
		}
		if (weaponStats[16].weaponPurchased)
		{
			WeaponIconSlots[4].renderer.material.mainTexture = WeaponIconTextures[16];
			availableWeapons[4] = 16;
		}
		if (weaponStats[17].weaponPurchased)
		{
			WeaponIconSlots[4].renderer.material.mainTexture = WeaponIconTextures[17];
			availableWeapons[4] = 17;
		}
		if (weaponStats[18].weaponPurchased)
		{
			WeaponIconSlots[4].renderer.material.mainTexture = WeaponIconTextures[18];
			availableWeapons[4] = 18;
		}
		if (weaponStats[19].weaponPurchased)
		{
			WeaponIconSlots[8].renderer.material.mainTexture = WeaponIconTextures[19];
			availableWeapons[8] = 19;
		}
		if (weaponStats[20].weaponPurchased)
		{
			WeaponIconSlots[8].renderer.material.mainTexture = WeaponIconTextures[20];
			availableWeapons[8] = 20;
		}
		if (weaponStats[21].weaponPurchased)
		{
			WeaponIconSlots[5].renderer.material.mainTexture = WeaponIconTextures[21];
			availableWeapons[5] = 21;
		}
		if (weaponStats[22].weaponPurchased)
		{
			WeaponIconSlots[5].renderer.material.mainTexture = WeaponIconTextures[22];
			availableWeapons[5] = 22;
		}
		if (weaponStats[23].weaponPurchased)
		{
			WeaponIconSlots[9].renderer.material.mainTexture = WeaponIconTextures[23];
			availableWeapons[9] = 23;
		}
		if (weaponStats[24].weaponPurchased)
		{
			WeaponIconSlots[9].renderer.material.mainTexture = WeaponIconTextures[24];
			availableWeapons[9] = 24;
		}

		// Same coloring rule as UpdateRightWeaponSlotsColors, applied after the shelf has been
		// rebuilt.
		for (int i = 1; i < (totalWeaponSlots + 1); i++)
		{
			if (!weaponStats[availableWeapons[i]].weaponPurchased)
				WeaponIconSlots[i].renderer.material.color = ColorWeaponSlotLocked;
			else
				WeaponIconSlots[i].renderer.material.color = ColorWeaponSlotPurchased;

			if ((twoPlayersMode == false) && weaponStats[availableWeapons[i]].weaponEquiped)
				WeaponIconSlots[i].renderer.material.color = ColorWeaponSlotEquiped;
		}

		AvailableMoneyText.text = "$" + shopAvailableMoney.ToString();
	}
		
	private IEnumerator AutoEquipWeapon()
	{
		// Skipped when the weapon is already flagged as equipped.
		if (!weaponStats[currentWeaponDetails].weaponEquiped)
		{
			weaponSlotBeingDragged = -1;
			// Finds the shelf slot showing currentWeaponDetails; a level not currently on the
			// shelf leaves -1 and nothing is equipped.
			for (int i = 1; i < (totalWeaponSlots + 1); i++)
			{
				if (availableWeapons[i] == currentWeaponDetails)
				{
					weaponSlotBeingDragged = i;
					break;
				}
			}

			if (weaponSlotBeingDragged != -1)
			{
				// empty slot B
				if (weaponB == 0)
				{
					// Slot B is tried first and slot C only when B is full; slot A is never filled
					// automatically, and with B and C both full nothing happens.
					WeaponDragging.renderer.material.mainTexture = WeaponIconSlots[weaponSlotBeingDragged].renderer.material.mainTexture;
					WeaponDragging.transform.position = WeaponIconSlots[weaponSlotBeingDragged].transform.position;
					WeaponDragging.renderer.enabled = true;
					// Waits for the flight from the shelf icon to slot B to finish before
					// equipping, so input stays blocked until the slot is filled.
					yield return StartCoroutine(DragIconFadeMove(WeaponIconSlots[weaponSlotBeingDragged].transform.position, WeaponSlotB.transform.position, 1, true));

					Utils.PlaySoundClip(audio, soundWeaponPlace);
					WeaponSlotB.renderer.material.mainTexture = WeaponDragging.renderer.material.mainTexture;

					EquipWeapon(2, availableWeapons[weaponSlotBeingDragged]);
					ShowWeaponStats(weaponB);
					if (twoPlayersMode == false)
					{
						// The green color itself is set by DragIconFadeMove when it finishes,
						// since autoEquip is true.
						weaponStats[availableWeapons[weaponSlotBeingDragged]].weaponEquiped = true;
					}
				}
				// empty slot C
				else if (weaponC == 0)
				{
					WeaponDragging.renderer.material.mainTexture = WeaponIconSlots[weaponSlotBeingDragged].renderer.material.mainTexture;
					WeaponDragging.transform.position = WeaponIconSlots[weaponSlotBeingDragged].transform.position;
					WeaponDragging.renderer.enabled = true;
					// Same flight and equip steps as for slot B, ending in slot C.
					yield return StartCoroutine(DragIconFadeMove(WeaponIconSlots[weaponSlotBeingDragged].transform.position, WeaponSlotC.transform.position, 1, true));

					Utils.PlaySoundClip(audio, soundWeaponPlace);
					WeaponSlotC.renderer.material.mainTexture = WeaponDragging.renderer.material.mainTexture;

					EquipWeapon(3, availableWeapons[weaponSlotBeingDragged]);
					ShowWeaponStats(weaponC);

					if (twoPlayersMode == false)
					{
						weaponStats[availableWeapons[weaponSlotBeingDragged]].weaponEquiped = true;
					}
				}
			}
		}
		yield return null;
	}

	private IEnumerator DragIconFadeMove(Vector3 startPosition, Vector3 endPosition, float timerFade, bool autoEquip)
	{
		// Blocks UpdateTouch until the end, which also keeps weaponSlotBeingDragged from changing
		// before it is used below.
		weaponAnimationInProgress = true;
		Utils.PlaySoundClip(audio, soundDragCancel);
		// The sound plays for returns and auto-equips alike, and movement starts one frame later.
		yield return null;

		float cTime = timerFade;
		float fadeTimerIncrement = 5.0f;

		while (cTime > 0)
		{
			// cTime falls by 5 times the frame time, so with timerFade 1 the flight lasts about
			// 0.2 seconds. The lerp factor goes from 1 to 0, moving the icon from startPosition to
			// endPosition, and Vector3.Lerp clamps a final negative factor so it lands exactly on
			// endPosition.
			cTime -= (fadeTimerIncrement * Time.deltaTime);
			// shift to the original position
			WeaponDragging.transform.position = Vector3.Lerp(endPosition, startPosition, cTime / timerFade);

			yield return null;
		}

		WeaponDragging.renderer.enabled = false;

		// An auto-equip marks the shelf icon green in single-player; a returned drag restores the
		// purchased color.
		if (autoEquip)
		{
			if (!twoPlayersMode)
			{
				WeaponIconSlots[weaponSlotBeingDragged].renderer.material.color = ColorWeaponSlotEquiped;
			}
		}
		else
		{
			WeaponIconSlots[weaponSlotBeingDragged].renderer.material.color = ColorWeaponSlotPurchased;
		}
		weaponAnimationInProgress = false;
	}
}
