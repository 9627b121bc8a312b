/*
 * Registers every scene builder with the Host in order and installs Filler.Fill as the Host's
 * SceneBuilt callback; the splash and empty-loader builders are defined here.
 */
using System;
using UnityEngine;

// The scene list in build order, and the two scenes the start owns.
public static partial class Scenes
{
	public static void Register()
	{
		Host.ClearScenes();
		Host.AddScene("Splash", Scene_Splash);
		for (int i = 1; i <= 8; i++)
		{
			// A fresh copy for each iteration, so each lambda builds its own level instead of all
			// of them sharing the loop variable.
			int n = i;
			Host.AddScene("Level" + n, () => Scene_Level(n));
		}
		Host.AddScene("MainMenu", Scene_MainMenu);
		Host.AddScene("LevelSelectMenu", Scene_LevelSelectMenu);
		Host.AddScene("GamePlay", Scene_GamePlay);
		Host.AddScene("Player_Bob", Scene_Player_Bob);
		Host.AddScene("Player_John", Scene_Player_John);
		Host.AddScene("Player_Scotish", Scene_Player_Scotish);
		Host.AddScene("Player_Santa", Scene_Player_Santa);
		Host.AddScene("Desert_Survival", Scene_Desert_Survival);
		Host.AddScene("StoryEnd", Scene_StoryEnd);
		Host.AddScene("GameOver", Scene_GameOver);
		Host.AddScene("NetworkTest", Scene_NetworkTest);
		Host.AddScene("EmptySceneLoader", Scene_EmptySceneLoader);
		Host.SceneBuilt = Filler.Fill;
	}

	static GameObject MainCamera()
	{
		GameObject cam = Obj("Main Camera", typeof(Camera), typeof(AudioListener));
		// Filler chooses a camera with this tag for its placeholder grid.
		cam.tag = "MainCamera";
		return cam;
	}

	public static void Scene_Splash()
	{
		MainCamera();
		Obj("SplashScreen", typeof(SplashScreen));
	}

	public static void Scene_EmptySceneLoader()
	{
		MainCamera();
		Add<EmptySceneLoader>(Obj("EmptySceneLoader")).levelToLoad = EmptySceneLoader.LevelToLoad.MainMenu;
	}
}
