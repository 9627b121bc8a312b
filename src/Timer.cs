/*
 * Shows an elapsed-time clock as mm:ss in a GUIText and fades it in and out. Start reads a saved
 * time offset, applies the starting color and starts the clock. Update redraws the text while go
 * is set and advances whichever fade flag is on. StopTimer freezes the value and reports it
 * through PostChallengeResultForLastChallenge.
 */
using UnityEngine;

public class Timer : MonoBehaviour {
	private float startTime;
	private float FadeStartTime;
	private float FadeTime;
	
	public float FadeSpeed;
	public Color TimerColor = new Color (1f, 1f, 1f, 0f);
	
	private float playTime;
	private bool go;
	private bool fadeIn;
	private bool fadeOut;
	
	void Awake () {
		Debug.Log ("This timer never sleeps");
	}
	
	void Start () {
		if (!guiText) {
			Debug.Log ("This timer requires a GUIText component");
			enabled = false;
			return;
		}
		
		float extraTime = EPP.GetFloat(EPP.GetInt("PPS_Survival_Mode", 0) == 1 ? "PPS_TimeLevel" : "PP_TimeLevel", 0f);

		// Update adds Time.time, so the clock shows the time since the level loaded plus the saved time.
		startTime = Time.timeSinceLevelLoad - Time.time + extraTime;

		if (FadeSpeed == 0) {
			// A zero speed would keep FadeTime at 0 and divide by zero in Fade.
			FadeSpeed = 1f;
		}
		guiText.material.color = TimerColor;
		
		if (!go) {
			StartTimer ();
		}
	}

	void Update () {
		if (go) {
			playTime = Time.time + startTime;
			// For example, playTime 125.7 shows as 02:05.
			guiText.text = string.Format ("{0:00}:{1:00}", (int)playTime/60, (int)playTime%60);
		}
		
		if (fadeIn) {
			FadeIn ();
		}
		
		if (fadeOut) {
			FadeOut ();
		}
	}

	public void StartTimer () {
		go = true;
		FadeStartTime = Time.time;
		fadeIn = true;
	}
	
	public void StopTimer () {
		go = false;
		fadeOut = true;
		CrystalUnityBasic.singleton.PostChallengeResultForLastChallenge(playTime);
	}

	public void	Fade () {
		if (!fadeIn && !fadeOut) {
			FadeStartTime = Time.time;
	
			if (TimerColor.a == 1) {
				Debug.Log (TimerColor.a);
				fadeOut = true;
			} else {
				guiText.enabled = true;
				fadeIn = true;
			}
		} else {
			// Reversing mid-fade starts the opposite fade at progress 1 - FadeTime, so alpha
			// carries on without a jump: SmoothStep(0,1,0.3) and SmoothStep(1,0,0.7) both give
			// 0.216.
			FadeStartTime = Time.time - (1 - FadeTime) / FadeSpeed;
			fadeIn = !fadeIn;
			fadeOut = !fadeOut;
		}
	}

	private void FadeIn () {
		FadeTime = (Time.time - FadeStartTime) * FadeSpeed;
		TimerColor.a = Mathf.SmoothStep (0f, 1f, FadeTime);
		guiText.material.color = TimerColor;
		
		if (TimerColor.a == 1) {
			fadeIn = false;
		}
	}
	
	private void FadeOut () {
		FadeTime = (Time.time - FadeStartTime) * FadeSpeed;
		TimerColor.a = Mathf.SmoothStep (1f, 0f, FadeTime);
		guiText.material.color = TimerColor;
		
		if (TimerColor.a == 0) {
			fadeOut = false;
		}
	}
}
