/*
 * Runs an end-of-game screen. Start reads the arcade and difficulty flags from EPP and, when
 * Utils.PlaystationPhone is set, links the yes and no colliders as navigation nodes. Each Update
 * polls InputGUI. The first input after finishedShowingLeaderboard is set hides the leaderboard
 * and starts a coroutine that reveals the continue buttons. After that, yes resets the run's stats
 * and loads LevelSelectMenu, and no loads MainMenu.
 */
using UnityEngine;
using System.Collections;

public class LevelThankYou : MonoBehaviour {
	
	public Collider yesButton;
	public Collider noButton;
	public GameObject gameOverText;
	public GameObject continueText;
	public GameObject LeaderBoardGroup;
	public bool finishedShowingLeaderboard;

	private GameObject loadingScreen;	
	private bool arcadeMode;
	private bool easyMode;
	private bool continueMenu;
	private int livesEasy = 9;
	private int livesHard = 5;
	private Camera CameraRayCaster;
	public GUITexture mouseCursor;	
	private ColliderNode nodeYesButton;
	private ColliderNode nodeNoButton;	
	private ColliderNode currentColliderNode;
	
	void Start () 
	{
		CameraRayCaster = Camera.main;
		
		arcadeMode = EPP.GetInt("PP_Arcade",0) == 0;	
		easyMode = EPP.GetInt("PP_Difficulty",0)==0;	
		

		if(Utils.PlaystationPhone)
		{
			ColliderNode.ClearColliderNodesList();		
			nodeYesButton = new ColliderNode(yesButton);
			nodeNoButton = new ColliderNode(noButton);
			currentColliderNode = nodeYesButton;
			
			// Yes uses its fourth neighbour slot for no, and no uses its third slot for yes, which
			// gives a two-way link; the other slots stay null.
			nodeYesButton.SetNeighbours(null,null,null,nodeNoButton);
			nodeNoButton.SetNeighbours(null,null,nodeYesButton,null);
		}
	}	
	
	IEnumerator ShowContinueMenu()
	{
		continueText.gameObject.active = true;
		gameOverText.gameObject.active = false;
		
		yield return new WaitForSeconds(0.1f);
		yesButton.gameObject.SetActiveRecursively(true);
		yield return new WaitForSeconds(0.1f);
		noButton.gameObject.SetActiveRecursively(true);		
		
		// This is set only after both buttons appear, about 0.2 s after the coroutine starts, so
		// clicks during the reveal are ignored.
		continueMenu = true;		
	}
	
	void Update () 
	{
		Utils.SetScreenOrientation(true);
		
		if(Utils.PlaystationPhone)
		{
			InputGUI.CheckForInputActivity(CameraRayCaster, ref currentColliderNode, nodeNoButton, null, null);			
		}
		else
		{
			// Check For Mouse Click Activity
			InputGUI.CheckForInputActivity(CameraRayCaster, nodeNoButton);
		}

		if(InputGUI.inputActivity)
		{
			Collider hitCollider = InputGUI.hitCollider;			
			
			if(finishedShowingLeaderboard)
			{
				// The input that dismisses the leaderboard cannot also pick a button, because
				// continueMenu is still false on this frame.
				LeaderBoardGroup.gameObject.SetActiveRecursively(false);
				finishedShowingLeaderboard = false;
				StartCoroutine(ShowContinueMenu());
			}
				
			if(continueMenu)
			{
				if(yesButton == hitCollider)
				{
					EPP.SetInt("PP_TotalScore",0);
					// Money earned is kept in arcade mode and reset otherwise.
					if(!arcadeMode)
						EPP.SetInt("PP_TotalMoneyEarned",0);
					
					EPP.SetInt("PP_Score",0);
					EPP.SetInt("PP_CurrentRespawn",0);
					EPP.SetFloat("PP_TimeLevel",0.0f);
					EPP.SetInt("PP_DamageDone",0);
					EPP.SetInt("PP_ExtraSpawnedEnemies",0);					
					EPP.SetInt("PP_ScoreMultiplierNew",1);
					
					// Lives restart at livesEasy (9) on easy and at livesHard (5) on any other
					// difficulty.
					if(easyMode)
						EPP.SetInt("PP_Lives",livesEasy);
					else
						EPP.SetInt("PP_Lives",livesHard);				
					
					Utils.LoadApplicationLevel("LevelSelectMenu");
				}
				else if(noButton == hitCollider)
				{
					Utils.LoadApplicationLevel("MainMenu");
				}
			}
		}
		
		InputGUI.HandleMouseHoveringEvents(CameraRayCaster, this);
	}
}
