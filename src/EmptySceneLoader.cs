/*
 * On Awake, sets the screen orientation through Utils and then immediately loads the scene picked
 * by the serialized levelToLoad field.
 */
using UnityEngine;

public class EmptySceneLoader : MonoBehaviour {

    public enum LevelToLoad
    {
        LevelSelectMenu,
        GamePlay,
        MainMenu
    }

    public LevelToLoad levelToLoad;

    void Awake()
    {
        Utils.SetScreenOrientation(false);
        // Each case passes a scene name spelled the same as its enum member, so adding a member
        // needs its own case and a matching scene name.
        switch (this.levelToLoad)
        {
            case LevelToLoad.GamePlay:
                Utils.LoadApplicationLevel("GamePlay");
                break;

            case LevelToLoad.LevelSelectMenu:
                Utils.LoadApplicationLevel("LevelSelectMenu");
                break;

            case LevelToLoad.MainMenu:
                Utils.LoadApplicationLevel("MainMenu");
                break;
        }   
    }   

    public Transform[] tips;

}
