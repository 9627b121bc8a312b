/*
 * Keeps a GUITexture over a debug control area by copying, every frame, the matching screen
 * rectangle that MainController exposes for the chosen guiDebugType.
 */
using UnityEngine;

[RequireComponent(typeof(GUITexture))]
class DebugButtonArea : MonoBehaviour
{
	public enum GUIDebugType
	{
		ReviveButton,
		AttackStick,
		PauseMenu
	}
	
	public GUIDebugType guiDebugType;
	
	private MainController mainController;
	
	void Awake()
	{
		// MainController is found by tag once here; Update then rereads its bounds every frame, so
		// later changes to them are followed.
		mainController = (MainController)GameObject.FindWithTag("MainController").GetComponent(typeof(MainController));
	}
	
	void Update()
	{
		switch(guiDebugType)
		{
			case GUIDebugType.ReviveButton:
				guiTexture.pixelInset = mainController.DebugReviveButtonBounds;
				break;
			case GUIDebugType.AttackStick:
				guiTexture.pixelInset = mainController.DebugAttackStickBounds;
				break;
			case GUIDebugType.PauseMenu:
				guiTexture.pixelInset = mainController.DebugPauseButtonBounds;
				break;
			default:
				break;
		}
	}
}
