using UnityEngine;
using System.Collections;

public class SplashScreen : MonoBehaviour 
{
	public AudioClip movieAudio;
	public Renderer loadingScreen;
	
    void CheckDeviceModel()
    {
        string deviceModel = string.Empty;
        AndroidJavaClass buildInfo = new AndroidJavaClass("android.os.Build"); 
        if (buildInfo != null)
        {
            deviceModel = buildInfo.GetStatic<string>("MODEL");
            // Models are matched exactly, case included; any model not listed keeps multi-touch
            // on.
            if (deviceModel.Equals("Nexus One"))
            {
				Utils.isNexusOne = true;
                Utils.multiTouchEnabled = false;      //Skip second touch of nexus one
            }
            else if (deviceModel.Equals("Desire") || deviceModel.Equals("DROID2") || deviceModel.Equals("MotoA953") || deviceModel.Equals("ME722") || deviceModel.Equals("A953") || deviceModel.Equals("DROID2 GLOBAL") || deviceModel.Equals("HTC Desire") || deviceModel.Equals("HTC bravo"))
                Utils.multiTouchEnabled = false;      //Skip second touch of Desire and DROID2. Bug: FL-8524, FL-8527, FL-8360
            else
                Utils.multiTouchEnabled = true;
            buildInfo.Dispose();
        }
        else
            Utils.multiTouchEnabled = true; //we don't know so we create a default value
    }


    void CheckIfItsPSPhone()
    {
        Utils.PlaystationPhone = false;
    }

    IEnumerator Start()
    {
        // AndroidJavaClass needs the Android runtime, so in the editor the model checks are
        // skipped and the Utils flags keep their defaults.
        if (!Application.isEditor)
        {
		    CheckDeviceModel();
            CheckIfItsPSPhone();
        }

        //We set the horizontal orientation for no reason in android; It always use the same orientation
        Utils.SetScreenOrientation(false);
		// Two frames pass before MainMenu loads.
		yield return null;

		yield return null;
		Application.LoadLevel ("MainMenu");
    }
}
