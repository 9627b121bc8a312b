/*
 * Shows and updates two local high-score tables, easy and hard, each holding maxEntryCount scores
 * stored per mode under numbered preference keys. Awake reads the mode and difficulty from
 * preferences and loads both tables. When addNewScore is set, it places the run's score in the
 * current difficulty's table and saves only that table if the score placed. It then renders the
 * text and starts a coroutine that reveals the boards one by one.
 */
using UnityEngine;
using System.Collections;

public class LocalHighScore : MonoBehaviour {
	
	public TextMesh easyLeaderBoard;
	public TextMesh hardLeaderBoard;

	public GameObject newHighScoreText;
	public GameObject easyText;
	public GameObject hardText;
	
	public TextMesh mercenaryArcadeMode;
	
	/// <summary>
	/// Set from the scene; when false, Awake only shows the stored tables.
	/// </summary>
	public bool addNewScore = false;
	public LevelThankYou levelGameOverController;
	
	ArrayList EasyScore;
	ArrayList HardScore;
	
	/// <summary>
	/// Row of the score just placed in the current difficulty's table, or -1 if none placed;
	/// SetupHighScoreTableText uses it to mark that row.
	/// </summary>
	int newHighScoreIndex = -1;
	
	public int maxEntryCount = 5;
	bool hardDifficulty;
	/// <summary>
	/// i is one shared loop counter used by every method here.
	/// </summary>
	int i, newHighScore;
	bool arcadeGameMode = true;
	
	// Use this for initialization
	void Awake () {
		Utils.SetScreenOrientation(false);
		
		// A stored value of 0, or no stored value, means arcade mode; any other value means
		// mercenary mode.
		arcadeGameMode = EPP.GetInt("PP_Arcade", 0)==0;
		
		EasyScore = new ArrayList();
		HardScore = new ArrayList();
		
		//Retrieve data
		hardDifficulty = (EPP.GetInt("PP_Difficulty", 0)==1);
		LoadEntries();		
		
		
		if(arcadeGameMode)
		{
			mercenaryArcadeMode.text = "Arcade Mode\nHigh Scores";
			// Arcade ranks by total score, while mercenary ranks by money earned.
			newHighScore = EPP.GetInt("PP_TotalScore", 0);
		}
		else
		{
			mercenaryArcadeMode.text = "Mercenary Mode\nHigh Scores";
			newHighScore = EPP.GetInt("PP_TotalMoneyEarned", 0);
		}
		
		if(addNewScore)
		{	
			newHighScoreIndex = InsertEntry(newHighScore);
			if(newHighScoreIndex != -1)
			{
				SaveEntries();
			}
		}
		
		// InsertEntry renders before newHighScoreIndex is assigned, so the text is built again
		// here to mark the new row.
		SetupHighScoreTableText();
		StartCoroutine(ShowHighScoreTexts());
	}
   
   /// <summary>
   /// Staggered reveal, about 2 seconds in all, and then it signals the controller if one is
   /// assigned.
   /// </summary>
   IEnumerator ShowHighScoreTexts()
	{
		yield return new WaitForSeconds(1f);
		mercenaryArcadeMode.gameObject.active=true;		
		
		yield return new WaitForSeconds(0.1f);
		easyText.active = true;
		yield return new WaitForSeconds(0.1f);
		easyLeaderBoard.gameObject.active = true;
		
		yield return new WaitForSeconds(0.5f);
		hardText.active = true;
		yield return new WaitForSeconds(0.1f);
		hardLeaderBoard.gameObject.active = true;
		
		if(newHighScoreIndex !=-1)
		{
			yield return new WaitForSeconds(0.1f);
			newHighScoreText.active = true;
		}
		
		if(levelGameOverController)
		{
			levelGameOverController.finishedShowingLeaderboard = true;
		}
	}
	
	/// <summary>
	/// Posts the score online only when Utils.isAppGenuine passes. It inserts the score before the
	/// first strictly smaller entry, so ties rank below older scores. For example, 300 into
	/// [500,300,300,0,0] lands at index 3. A score no higher than every entry, such as 0 in a
	/// zero-filled table, is not placed and -1 is returned.
	/// </summary>
	int InsertEntry(int score)
	{	
		int insertIndex = -1;
		
		if(!hardDifficulty)
		{
			if(Utils.isAppGenuine())
			{
				if(arcadeGameMode)
					Utils.PostLeaderboardResult(Utils.Leaderboard.ArcadeEasy, score);
				else
					Utils.PostLeaderboardResult(Utils.Leaderboard.MercenaryEasy, score);
			}
			
			for(i=0; i<EasyScore.Count;i++)
			{
				if(score > (int)EasyScore[i])
				{	EasyScore.Insert(i, score);
					insertIndex = i;
					break;
				}	
			}
			
			// After an insert the list holds maxEntryCount+1 entries, and this drops the lowest.
			if(EasyScore.Count > maxEntryCount)
								EasyScore.RemoveRange(maxEntryCount, EasyScore.Count - maxEntryCount);	
		}
		
		else
		{
			if(Utils.isAppGenuine())
			{
				if(arcadeGameMode)
					Utils.PostLeaderboardResult(Utils.Leaderboard.ArcadeHard, score);
				else
					Utils.PostLeaderboardResult(Utils.Leaderboard.MercenaryHard, score);
			}
			
			for(i=0; i<HardScore.Count;i++)
			{
				if(score > (int)HardScore[i])
				{	HardScore.Insert(i, score);
					insertIndex = i;
					break;
				}	
			}
			if(HardScore.Count > maxEntryCount)
				HardScore.RemoveRange(maxEntryCount, HardScore.Count - maxEntryCount);
		}
		
		SetupHighScoreTableText();
		
		return insertIndex;
	}
	
	/// <summary>
	/// Fills both lists with exactly maxEntryCount entries, using 0 for missing keys.
	/// SetupHighScoreTableText indexes every row and depends on this.
	/// </summary>
	void LoadEntries()
	{
		EasyScore.Clear();
		HardScore.Clear();
		
		int score;
		
		if(arcadeGameMode)
		{		
			for(i=0; i<maxEntryCount; i++)
			{
				score = EPP.GetInt("PP_HighScore_Easy"+i, 0);
				EasyScore.Add(score);
			}
			
			for(i=0; i<maxEntryCount; i++)
			{	
				score = EPP.GetInt("PP_HighScore_Hard"+i, 0);
				HardScore.Add(score);
			}
		}
		else
		{
			for(i=0; i<maxEntryCount; i++)
			{
				score = EPP.GetInt("PP_HighScoreMerc_Easy"+i, 0);
				EasyScore.Add(score);
			}
			
			for(i=0; i<maxEntryCount; i++)
			{	
				score = EPP.GetInt("PP_HighScoreMerc_Hard"+i, 0);
				HardScore.Add(score);
			}
		}
	}
	
	/// <summary>
	/// Writes only the list for the current difficulty, because only that list can have changed.
	/// </summary>
	void SaveEntries()
	{
		if(arcadeGameMode)
		{
			if(!hardDifficulty)
			{
				for(i=0; i<EasyScore.Count;i++)
				{
					EPP.SetInt("PP_HighScore_Easy"+i, (int)EasyScore[i]);
				}
			}
			else
			{
				for(i=0; i<HardScore.Count;i++)
				{
					EPP.SetInt("PP_HighScore_Hard"+i, (int)HardScore[i]);
				}
			}
		}
		else
		{
			if(!hardDifficulty)
			{
				for(i=0; i<EasyScore.Count;i++)
				{
					EPP.SetInt("PP_HighScoreMerc_Easy"+i, (int)EasyScore[i]);
				}
			}
			else
			{
				for(i=0; i<HardScore.Count;i++)
				{
					EPP.SetInt("PP_HighScoreMerc_Hard"+i, (int)HardScore[i]);
				}
			}
		}
	}
	
	void SetupHighScoreTableText()
	{
		easyLeaderBoard.text = string.Empty;
		hardLeaderBoard.text = string.Empty;
		
		string moneySymbol;
		
		if(arcadeGameMode)
			moneySymbol = string.Empty;
		else
			moneySymbol = "$";
			
		for(i=0; i<maxEntryCount;i++)
		{
			// The new row shows "<" in place of its rank, but only on the current difficulty's
			// board.
			if(i==newHighScoreIndex)
			{
				if(!hardDifficulty)
				{
					easyLeaderBoard.text += "<. "+moneySymbol+((int)EasyScore[i])+"\n";
					hardLeaderBoard.text += (i+1)+". "+moneySymbol+((int)HardScore[i])+"\n";
				}
				else
				{
					easyLeaderBoard.text += (i+1)+". "+moneySymbol+((int)EasyScore[i])+"\n";
					hardLeaderBoard.text += "<. "+moneySymbol+((int)HardScore[i])+"\n";
				}
			}
			else
			{
				easyLeaderBoard.text += (i+1)+". "+moneySymbol+((int)EasyScore[i])+"\n";
				hardLeaderBoard.text += (i+1)+". "+moneySymbol+((int)HardScore[i])+"\n";
			}
		}
	}
	
	/// <summary>
	/// Zeroes only the arcade-mode keys, then reloads the lists and rebuilds the text.
	/// </summary>
	void WipeoutPrefs()
	{
		for(i=0; i<maxEntryCount; i++)
		{
			EPP.SetInt("PP_HighScore_Easy"+i, 0);
			EPP.SetInt("PP_HighScore_Hard"+i, 0);
		}
		LoadEntries();
		SetupHighScoreTableText();
	}
}
