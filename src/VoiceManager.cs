/*
 * Plays character voice lines through the AudioSource on this object, which other code reaches
 * through the static instance property. Start reads stored character settings to decide whether
 * this component plays lines at all; only if it does are the bundle load and the two clear clips
 * started. Each Play method checks the static VfxOn switch, playVfx and one of two busy flags,
 * loads a clip from Resources, plays it and starts a StartVfxPlayTimer coroutine. Random lines
 * wait on vfxPlaying; fixed events and the area-clear and level-clear lines wait on
 * vfxPlayingFixed, which clears sooner, so they can start during a random line's cooldown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class VoiceManager : MonoBehaviour
{
	private static VoiceManager s_Instance = null;
	
	/// <summary>
	/// The object is found once with FindObjectOfType and then cached. If the scene has none, the
	/// getter logs and returns null, and every later access searches again until one exists, so
	/// callers must handle null.
	/// </summary>
	public static VoiceManager instance
	{
		get
		{
			if (s_Instance == null)
			{
				s_Instance = FindObjectOfType(typeof (VoiceManager)) as VoiceManager;
				if (s_Instance == null)
					Debug.Log("Could not locate an VoiceManager object. You have to have exactly one VoiceManager in the scene.");
			}
			
			return s_Instance;
		}
	}
	
	/// <summary>
	/// Busy flag for random lines. It stays set until the last running StartVfxPlayTimer ends.
	/// </summary>
	private bool vfxPlaying = false;		
	/// <summary>
	/// Busy flag for fixed events and the area-clear and level-clear lines. It is set for
	/// playSoundLength only.
	/// </summary>
	private bool vfxPlayingFixed = false;		
	/// <summary>
	/// Set while QueueNPlaySound is waiting, so only one queued clip waits at a time.
	/// </summary>
	private bool vfxQueued = false;		
	/// <summary>
	/// Number of StartVfxPlayTimer coroutines still running. vfxPlaying is cleared only when this
	/// drops back to zero.
	/// </summary>
	private int vfxTimersRunning = 0;
	
	/// <summary>
	/// Each field holds the clip last loaded for its category. The random categories load a fresh
	/// clip on every call, so these fields only keep it referenced between calls. The area-clear
	/// and level-clear fields are filled once, in LoadVfxFromAssetBundle.
	/// </summary>
	private AudioClip soundVfx_fixedEvent = null;	
	private AudioClip soundVfx_areaClear = null;		
	private AudioClip soundVfx_levelClear = null;		
	private AudioClip soundVfx_randomTaunt = null;		
	private AudioClip soundVfx_randomBossTaunt = null;		
	private AudioClip soundVfx_randomHurt = null;			
	private AudioClip soundVfx_randomMG = null;
	private AudioClip soundVfx_randomFT = null;
	private AudioClip soundVfx_randomRL = null;
	private AudioClip soundVfx_randomEnemyDied = null;
	private AudioClip soundVfx_randomPyroDied = null;
	private AudioClip soundVfx_randomBomberDied = null;
	private AudioClip soundVfx_randomLaugh = null;
	private AudioClip soundVfx_randomDeath = null;
	private AudioClip currentAudioClip = null;
	
	/// <summary>
	/// Static, so it is shared by every VoiceManager. It starts false, so every Play method does
	/// nothing until some code sets it true.
	/// </summary>
	public  static bool VfxOn = false;
	public         bool loadLevelClearSounds = true;

	private float 	playSoundInterval = 5.0f;			//A time bucket of how long we should wait between trying to play a random phrase
	private float 	playSoundLength = 4.0f;			//How long a phrase bucket stays for before ending
	private bool	playVfx = true;					//Set to false, just incase we don't want to attempt anything below
	
	/// <summary>
	/// Each entry is a file name under Resources/Vfx8Bit, passed to LoadAudioClip. Random.Range
	/// with int arguments excludes its upper bound, so any index it returns is valid. An empty list
	/// would still get index 0 and throw.
	/// </summary>
	private string[] vfxFilesRandomTaunts = new string[] 
		{
			"vfx_brutal",
			"vfx_cant_get_me",
			"vfx_cant_touch_this",
			"vfx_come_get_some",
			"vfx_got_a_problem",
			"vfx_guess_you_never_surrender",
			"vfx_hell_is_coming_for_you",
			"vfx_im_a_one_man_army",
			"vfx_ive_got_moves",
			"vfx_prepare_to_meet_your_doom",
			"vfx_reveeenge",
			"vfx_theres_a_new_guy_in_town",
			"vfx_you_got_nothing_on_me",
			"vfx_you_think_im_just_a_tourist",
			"vfx_youre_gonna_need_more_people"
		};
	
	private string[] vfxFilesRandomBossTaunts = new string[] 
		{
			"vfx_i_see_youre_no_stranger_to_pain",
			"vfx_ill_show_you",
			"vfx_looks_like_diplomacy_has_failed",
			"vfx_never_interrupt_your_enemy",
			"vfx_stand_back",
			"vfx_this_might_get_messy",
			"vfx_youd_better_know_how_to_use_that",
			"vfx_your_funeral_bud"
		};
	
	private string[] vfxFilesRandomHurt = new string[] 
		{
			"vfx_got_a_cigar",
			"vfx_im_dieing_over_here",
			"vfx_tank_needs_fuel",
			"vfx_thats_no_way_to_treat_a_guest",
			"vfx_theyre_all_over_the_place",
			"vfx_you_aint_seen_the_last_of_me"
		};
	
	/// <summary>
	/// With one entry, Random.Range(0, 1) always returns 0, so this line always plays the same
	/// clip.
	/// </summary>
	private string[] vfxFilesRandomShootingMG = new string[] 
		{
			"vfx_say_hello_to_my_bullets"
		};
	
	private string[] vfxFilesRandomShootingFT = new string[] 
		{
			"vfx_burn_them_all",
			"vfx_incinerated"
		};
	
	private string[] vfxFilesRandomShootingRL = new string[] 
		{
			"vfx_explode_on_this",
			"vfx_perfect_hit",
			"vfx_incoming",
			"vfx_this_rocket_has_your_name_on_it"
		};
	
	private string[] vfxFilesRandomEnemyDied = new string[] 
		{
			"vfx_one_down_more_to_go",
			"vfx_i_love_those_moments",
			"vfx_im_starting_to_like_it",
			"vfx_next_time_wear_your_helmet",
			"vfx_problemo_solved",
			"vfx_thats_right_play_dead",
			"vfx_that_was_cool",
			"vfx_thats_gonna_leave_a_mark"
		};

	private string[] vfxFilesRandomPyroDied = new string[] 
		{
			"vfx_you_going_down_piro_billy",
			"vfx_you_shouldnt_play_with_matches"
		};
	
	private string[] vfxFilesRandomBomberDied = new string[] 
		{
			"vfx_you_throw_like_a_girl",
			"vfx_crazy_bombers"
		};
	
	private string[] vfxFilesRandomLaughs = new string[] 
		{
			"vfx_laugh_1",
			"vfx_laugh_2",
			"vfx_laugh_3",
			"vfx_laugh_4"
		};
	
	private string[] vfxFilesRandomDeaths = new string[] 
		{
			"vfx_oh_no_1",
			"vfx_oh_no_2"
		};
		
	/// <summary>
	/// The branch is chosen by split-screen or network play and by survival mode; survival reads
	/// the PPS_ keys and the other modes read the PP_ keys. In the two-player branches both stored
	/// values must be nonzero to turn lines off. For example, split-screen survival with
	/// PPS_Character 0 and PPS_Character_P2 2 keeps playVfx true.
	/// </summary>
	void Start()
	{
		if((AManager.instance.SplitScreen || Utils.IsNetworkGame) 
			&& AManager.instance.SurvivalMode)
		{
			if(EPP.GetInt("PPS_Character", 0) != 0 && EPP.GetInt("PPS_Character_P2", 0) != 0)
				this.playVfx = false;
		}
		else if((AManager.instance.SplitScreen || Utils.IsNetworkGame) 
			&& !AManager.instance.SurvivalMode)
		{
			if(EPP.GetInt("PP_Character", 0) != 0 && EPP.GetInt("PP_Character_P2", 0) != 0)
				this.playVfx = false;
		}
		else if(AManager.instance.SurvivalMode)
		{
			if(EPP.GetInt("PPS_Character", 0) != 0)
				this.playVfx = false;
		}
		else
		{
			if(EPP.GetInt("PP_Character", 0) != 0)
				this.playVfx = false;
		}
		
		// When playVfx is false nothing is loaded, and every Play method returns at its first
		// check anyway.
		if(this.playVfx)
			this.LoadVfxFromAssetBundle();
	}
	
	/// <summary>
	/// Runs once, from Start. The bundle load is asynchronous and nothing here waits for it; the
	/// Play methods load their clips from Resources.
	/// </summary>
	private void LoadVfxFromAssetBundle()
	{
		// assetBundleVfx is static and outlives this component: an earlier instance may have
		// loaded it already, and then no load runs here.
		if(BundleLoader.BundleAlreadyDownloaded((int)BundleLoader.Bundle.Vfx) && BundleLoader.assetBundleVfx == null)
			this.StartCoroutine("LoadLocalBundle","file://" + Application.persistentDataPath + "/" + BundleLoader.assetBundleNames[(int)BundleLoader.Bundle.Vfx] + ".assetbundle");
		
		// These clips come from Resources, not from the bundle, so every instance fetches them
		// whatever becomes of the bundle. With loadLevelClearSounds false they stay null.
		if(this.loadLevelClearSounds)
		{

			this.soundVfx_levelClear = this.LoadAudioClip("vfx_did_i_just_save_the_day");
			this.soundVfx_areaClear = this.LoadAudioClip("vfx_clear");
		}
	}
	
	/// <summary>
	/// Started by name, so it runs as a coroutine on this component and stops if the component is
	/// destroyed. If the download reports an error, assetBundleVfx stays null, so a later
	/// instance's Start will try the load again.
	/// </summary>
	private IEnumerator LoadLocalBundle(string fPath)
	{
		WWW www = new WWW(fPath);
		yield return www;
		
		if (www.error == null)
		{
			BundleLoader.assetBundleVfx = www.assetBundle;
		}
	}
	
	/// <summary>
	/// Forwards only when characterType is 0; any other value is ignored without a message.
	/// </summary>
	public void PlayFixedAction(VfxFixedEvents vfxFixedEvent , int characterType)
	{
		//Only have this character for now
		if(characterType == 0)
			this.PlayFixedAction(vfxFixedEvent);
	}

	/// <summary>
	/// Resources.Load returns null when no asset exists at the path, and the as-cast gives null for
	/// an asset that is not an AudioClip. So callers can receive null.
	/// </summary>
	private AudioClip LoadAudioClip(string clipName)
	{
		return  Resources.Load("Vfx8Bit/" + clipName, typeof(AudioClip)) as AudioClip; 
	}

	/// <summary>
	/// Checks vfxPlayingFixed, not vfxPlaying, so a fixed event can start after a random line's
	/// first playSoundLength seconds. Each case loads the clip named like its enum member, plays it
	/// and starts a timer with no interval. Enum values without a case do nothing.
	/// </summary>
	public void PlayFixedAction(VfxFixedEvents vfxFixedEvent)
	{
		if(!this.vfxPlayingFixed && VfxOn && this.playVfx)
		{
			switch (vfxFixedEvent)
			{
				case VfxFixedEvents.vfx_buy_one_get_one_free:
					this.soundVfx_fixedEvent = this.LoadAudioClip("vfx_buy_one_get_one_free");
					// this.audio is the AudioSource that RequireComponent guarantees on this
					// GameObject.
					Utils.PlaySoundClip(this.audio, this.soundVfx_fixedEvent);
					// With no interval, both busy flags clear together after playSoundLength, 4
					// seconds with the default values.
					StartCoroutine(StartVfxPlayTimer(false));
					break;
				case VfxFixedEvents.vfx_i_got_a_gun:
					this.soundVfx_fixedEvent = this.LoadAudioClip("vfx_i_got_a_gun");
					Utils.PlaySoundClip(this.audio, this.soundVfx_fixedEvent);
					StartCoroutine(StartVfxPlayTimer(false));
					break;
				case VfxFixedEvents.vfx_im_gonna_call_you_bessie:
					this.soundVfx_fixedEvent = this.LoadAudioClip("vfx_im_gonna_call_you_bessie");
					Utils.PlaySoundClip(this.audio, this.soundVfx_fixedEvent);
					StartCoroutine(StartVfxPlayTimer(false));
					break;
				case VfxFixedEvents.vfx_im_not_over_with_you:
					this.soundVfx_fixedEvent = this.LoadAudioClip("vfx_im_not_over_with_you");
					Utils.PlaySoundClip(this.audio, this.soundVfx_fixedEvent);
					StartCoroutine(StartVfxPlayTimer(false));
					break;
				case VfxFixedEvents.vfx_just_dont_chop_off_your_fingers:
					this.soundVfx_fixedEvent = this.LoadAudioClip("vfx_just_dont_chop_off_your_fingers");
					Utils.PlaySoundClip(this.audio, this.soundVfx_fixedEvent);
					StartCoroutine(StartVfxPlayTimer(false));
					break;
				case VfxFixedEvents.vfx_lets_do_it_quick:
					this.soundVfx_fixedEvent = this.LoadAudioClip("vfx_lets_do_it_quick");
					Utils.PlaySoundClip(this.audio, this.soundVfx_fixedEvent);
					StartCoroutine(StartVfxPlayTimer(false));
					break;
				case VfxFixedEvents.vfx_long_time_no_see:
					this.soundVfx_fixedEvent = this.LoadAudioClip("vfx_long_time_no_see");
					Utils.PlaySoundClip(this.audio, this.soundVfx_fixedEvent);
					StartCoroutine(StartVfxPlayTimer(false));
					break;
				case VfxFixedEvents.vfx_not_so_tough_are_you:
					this.soundVfx_fixedEvent = this.LoadAudioClip("vfx_not_so_tough_are_you");
					Utils.PlaySoundClip(this.audio, this.soundVfx_fixedEvent);
					StartCoroutine(StartVfxPlayTimer(false));
					break;
				case VfxFixedEvents.vfx_not_you_again:
					this.soundVfx_fixedEvent = this.LoadAudioClip("vfx_not_you_again");
					Utils.PlaySoundClip(this.audio, this.soundVfx_fixedEvent);
					StartCoroutine(StartVfxPlayTimer(false));
					break;
				case VfxFixedEvents.vfx_oh_yeah:
					this.soundVfx_fixedEvent = this.LoadAudioClip("vfx_oh_yeah");
					Utils.PlaySoundClip(this.audio, this.soundVfx_fixedEvent);
					StartCoroutine(StartVfxPlayTimer(false));
					break;
				case VfxFixedEvents.vfx_open_saseme:
					this.soundVfx_fixedEvent = this.LoadAudioClip("vfx_open_saseme");
					Utils.PlaySoundClip(this.audio, this.soundVfx_fixedEvent);
					StartCoroutine(StartVfxPlayTimer(false));
					break;
				case VfxFixedEvents.vfx_rollin_on_the_river:
					this.soundVfx_fixedEvent = this.LoadAudioClip("vfx_rollin_on_the_river");
					Utils.PlaySoundClip(this.audio, this.soundVfx_fixedEvent);
					StartCoroutine(StartVfxPlayTimer(false));
					break;
				case VfxFixedEvents.vfx_running_is_always_an_option:
					this.soundVfx_fixedEvent = this.LoadAudioClip("vfx_running_is_always_an_option");
					Utils.PlaySoundClip(this.audio, this.soundVfx_fixedEvent);
					StartCoroutine(StartVfxPlayTimer(false));
					break;
				case VfxFixedEvents.vfx_shoot_all_you_want:
					this.soundVfx_fixedEvent = this.LoadAudioClip("vfx_shoot_all_you_want");
					Utils.PlaySoundClip(this.audio, this.soundVfx_fixedEvent);
					StartCoroutine(StartVfxPlayTimer(false));
					break;
				case VfxFixedEvents.vfx_so_we_meet_again:
					this.soundVfx_fixedEvent = this.LoadAudioClip("vfx_so_we_meet_again");
					Utils.PlaySoundClip(this.audio, this.soundVfx_fixedEvent);
					StartCoroutine(StartVfxPlayTimer(false));
					break;
				case VfxFixedEvents.vfx_so_you_brought_reinforcements:
					this.soundVfx_fixedEvent = this.LoadAudioClip("vfx_so_you_brought_reinforcements");
					Utils.PlaySoundClip(this.audio, this.soundVfx_fixedEvent);
					StartCoroutine(StartVfxPlayTimer(false));
					break;
				case VfxFixedEvents.vfx_sweet:
					this.soundVfx_fixedEvent = this.LoadAudioClip("vfx_sweet");
					Utils.PlaySoundClip(this.audio, this.soundVfx_fixedEvent);
					StartCoroutine(StartVfxPlayTimer(false));
					break;
				case VfxFixedEvents.vfx_this_is_a_massacre:
					this.soundVfx_fixedEvent = this.LoadAudioClip("vfx_this_is_a_massacre");
					Utils.PlaySoundClip(this.audio, this.soundVfx_fixedEvent);
					StartCoroutine(StartVfxPlayTimer(false));
					break;
				case VfxFixedEvents.vfx_time_to_run:
					this.soundVfx_fixedEvent = this.LoadAudioClip("vfx_time_to_run");
					Utils.PlaySoundClip(this.audio, this.soundVfx_fixedEvent);
					StartCoroutine(StartVfxPlayTimer(false));
					break;
				case VfxFixedEvents.vfx_wait_what_just_happened:
					this.soundVfx_fixedEvent = this.LoadAudioClip("vfx_wait_what_just_happened");
					Utils.PlaySoundClip(this.audio, this.soundVfx_fixedEvent);
					StartCoroutine(StartVfxPlayTimer(false));
					break;
			}
		}
	}
	
	/// <summary>
	/// Every random-line method has the same shape. The field is nulled first, so a failed load
	/// leaves it null. The Unity object truth test then skips both playback and the timer, and a
	/// missing clip does not set the busy flags.
	/// </summary>
	public void PlayRandomBossTaunt()
	{
		if(!this.vfxPlaying && VfxOn && this.playVfx)
		{
			this.soundVfx_randomBossTaunt = null;
			// With eight boss taunts, Random.Range(0, 8) returns 0 to 7.
			int iIndex = UnityEngine.Random.Range(0, this.vfxFilesRandomBossTaunts.Length);
			this.soundVfx_randomBossTaunt = this.LoadAudioClip(this.vfxFilesRandomBossTaunts[iIndex]);
			
			if(this.soundVfx_randomBossTaunt)
			{
				Utils.PlaySoundClip(this.audio, this.soundVfx_randomBossTaunt);
				StartCoroutine(StartVfxPlayTimer(true));
			}
		}
	}
	
	public void PlayRandomTaunt()
	{
		if(!this.vfxPlaying && VfxOn && this.playVfx)
		{
			this.soundVfx_randomTaunt = null;
			int iIndex = UnityEngine.Random.Range(0, this.vfxFilesRandomTaunts.Length);
			this.soundVfx_randomTaunt = this.LoadAudioClip(this.vfxFilesRandomTaunts[iIndex]);
			
			if(this.soundVfx_randomTaunt)
			{
				Utils.PlaySoundClip(this.audio, this.soundVfx_randomTaunt);
				StartCoroutine(StartVfxPlayTimer(true));
			}
		}
	}
	
	/// <summary>
	/// The characterType check comes first, so for any value other than 0 nothing is loaded or
	/// played, whatever the flags are.
	/// </summary>
	public void PlayRandomHurt(int characterType)
	{
		//Only have this character for now
		if(characterType == 0)
		{
			if(!this.vfxPlaying && VfxOn && this.playVfx)
			{
				this.soundVfx_randomHurt = null;
				int iIndex = UnityEngine.Random.Range(0, this.vfxFilesRandomHurt.Length);
				this.soundVfx_randomHurt = this.LoadAudioClip(this.vfxFilesRandomHurt[iIndex]);
				
				if(this.soundVfx_randomHurt)
				{
					Utils.PlaySoundClip(this.audio, this.soundVfx_randomHurt);
					StartCoroutine(StartVfxPlayTimer(true));
				}
			}
		}
	}
	
	public void PlayRandomMG(int characterType)
	{
		//Only have this character for now
		if(characterType == 0)
		{
			if(!this.vfxPlaying && VfxOn && this.playVfx)
			{
				this.soundVfx_randomMG = null;
				int iIndex = UnityEngine.Random.Range(0, this.vfxFilesRandomShootingMG.Length);
				this.soundVfx_randomMG = this.LoadAudioClip(this.vfxFilesRandomShootingMG[iIndex]);
				
				if(this.soundVfx_randomMG)
				{
					Utils.PlaySoundClip(this.audio, this.soundVfx_randomMG);
					StartCoroutine(StartVfxPlayTimer(true));
				}
			}
		}
	}
	
	public void PlayRandomFT(int characterType)
	{
		//Only have this character for now
		if(characterType == 0)
		{
			if(!this.vfxPlaying && VfxOn && this.playVfx)
			{
				this.soundVfx_randomFT = null;
				int iIndex = UnityEngine.Random.Range(0, this.vfxFilesRandomShootingFT.Length);
				this.soundVfx_randomFT = this.LoadAudioClip(this.vfxFilesRandomShootingFT[iIndex]);
				
				if(this.soundVfx_randomFT)
				{
					Utils.PlaySoundClip(this.audio, this.soundVfx_randomFT);
					StartCoroutine(StartVfxPlayTimer(true));
				}
			}
		}
	}
	
	/// <summary>
	/// Unlike the MG and FT variants, this one takes no characterType and plays for any caller.
	/// </summary>
	public void PlayRandomRL()
	{
		if(!this.vfxPlaying && VfxOn && this.playVfx)
		{
			this.soundVfx_randomRL = null;
			int iIndex = UnityEngine.Random.Range(0, this.vfxFilesRandomShootingRL.Length);
			this.soundVfx_randomRL = this.LoadAudioClip(this.vfxFilesRandomShootingRL[iIndex]);
			
			if(this.soundVfx_randomRL)
			{
				Utils.PlaySoundClip(this.audio, this.soundVfx_randomRL);
				StartCoroutine(StartVfxPlayTimer(true));
			}
		}
	}
	
	public void PlayRandomEnemyDied()
	{
		if(!this.vfxPlaying && VfxOn && this.playVfx)
		{
			this.soundVfx_randomEnemyDied = null;
			int iIndex = UnityEngine.Random.Range(0, this.vfxFilesRandomEnemyDied.Length);
			this.soundVfx_randomEnemyDied = this.LoadAudioClip(this.vfxFilesRandomEnemyDied[iIndex]);
			
			if(this.soundVfx_randomEnemyDied)
			{
				Utils.PlaySoundClip(this.audio, this.soundVfx_randomEnemyDied);
				StartCoroutine(StartVfxPlayTimer(true));
			}
		}
	}
	
	public void PlayRandomPyroDied()
	{
		if(!this.vfxPlaying && VfxOn && this.playVfx)
		{
			this.soundVfx_randomPyroDied = null;
			int iIndex = UnityEngine.Random.Range(0, this.vfxFilesRandomPyroDied.Length);
			this.soundVfx_randomPyroDied = this.LoadAudioClip(this.vfxFilesRandomPyroDied[iIndex]);
			
			if(this.soundVfx_randomPyroDied)
			{
				Utils.PlaySoundClip(this.audio, this.soundVfx_randomPyroDied);
				StartCoroutine(StartVfxPlayTimer(true));
			}
		}
	}
	
	/// <summary>
	/// Plays the clip loaded at Start rather than a new one. It waits only on vfxPlayingFixed but
	/// starts its timer with the interval, so after it random lines stay blocked for 9 seconds with
	/// the default values. If loadLevelClearSounds was false, or ClearClips has run, the clip is
	/// null and nothing happens.
	/// </summary>
	public void PlayAreaClear()
	{
		if(!this.vfxPlayingFixed && VfxOn && this.playVfx)
		{
			if(this.soundVfx_areaClear)
			{
				Utils.PlaySoundClip(this.audio, this.soundVfx_areaClear);
				StartCoroutine(StartVfxPlayTimer(true));
			}
		}
	}
	
	/// <summary>
	/// Same gate, clip source and timer as PlayAreaClear, using the level-clear clip.
	/// </summary>
	public void PlayLevelClear()
	{
		if(!this.vfxPlayingFixed && VfxOn && this.playVfx)
		{
			if(this.soundVfx_levelClear)
			{
				Utils.PlaySoundClip(this.audio, this.soundVfx_levelClear);
				StartCoroutine(StartVfxPlayTimer(true));
			}
		}
	}
	
	public void PlayRandomBomberDied()
	{
		if(!this.vfxPlaying && VfxOn && this.playVfx)
		{
			this.soundVfx_randomBomberDied = null;
			int iIndex = UnityEngine.Random.Range(0, this.vfxFilesRandomBomberDied.Length);
			this.soundVfx_randomBomberDied = this.LoadAudioClip(this.vfxFilesRandomBomberDied[iIndex]);
			
			if(this.soundVfx_randomBomberDied)
			{
				Utils.PlaySoundClip(this.audio, this.soundVfx_randomBomberDied);
				StartCoroutine(StartVfxPlayTimer(true));
			}
		}
	}
	
	public void PlayRandomLaugh()
	{
		if(!this.vfxPlaying && VfxOn && this.playVfx)
		{
			this.soundVfx_randomLaugh = null;
			int iIndex = UnityEngine.Random.Range(0, this.vfxFilesRandomLaughs.Length);
			this.soundVfx_randomLaugh = this.LoadAudioClip(this.vfxFilesRandomLaughs[iIndex]);
			
			if(this.soundVfx_randomLaugh)
			{
				Utils.PlaySoundClip(this.audio, this.soundVfx_randomLaugh);
				StartCoroutine(StartVfxPlayTimer(true));
			}
		}
	}
	
	/// <summary>
	/// Only characterType 0 plays. The clip comes from the two-entry death list and its timer runs
	/// without the interval.
	/// </summary>
	public void PlayRandomDeath(int characterType)
	{
		//Only have this character for now
		if(characterType == 0)
		{
			if(!this.vfxPlaying && VfxOn && this.playVfx)
			{
				this.soundVfx_randomDeath = null;
				int iIndex = UnityEngine.Random.Range(0, this.vfxFilesRandomDeaths.Length);
				this.soundVfx_randomDeath = this.LoadAudioClip(this.vfxFilesRandomDeaths[iIndex]);
				
				if(this.soundVfx_randomDeath)
				{
					Utils.PlaySoundClip(this.audio, this.soundVfx_randomDeath);
					StartCoroutine(StartVfxPlayTimer(false));
				}
			}
		}
	}
	
	/// <summary>
	/// Drops only the clip references. Busy flags and running timers are left as they are. The
	/// random methods reload on each call, but the area-clear and level-clear clips are loaded only
	/// from Start, so those two lines stay silent for the rest of this component's life.
	/// </summary>
	public void ClearClips()
	{
		this.soundVfx_areaClear = null;
		this.soundVfx_randomTaunt = null;
		this.soundVfx_randomBossTaunt = null;
		this.soundVfx_randomHurt = null;
		this.soundVfx_randomMG = null;
		this.soundVfx_randomFT = null;
		this.soundVfx_randomRL = null;
		this.soundVfx_randomEnemyDied = null;
		this.soundVfx_randomPyroDied = null;
		this.soundVfx_randomBomberDied = null;
		this.soundVfx_randomLaugh = null;
		this.soundVfx_randomDeath = null;
		this.soundVfx_levelClear = null;
		this.soundVfx_fixedEvent = null;	
	}
	
	/// <summary>
	/// Instead of refusing while a random line is busy, this checks vfxPlaying once a second and
	/// plays the clip as soon as it is clear. VfxOn and playVfx are checked only when the coroutine
	/// starts. Calls made while one clip is already waiting do nothing.
	/// </summary>
	private IEnumerator  QueueNPlaySound(AudioClip audioClip)
	{
		if(!this.vfxQueued && VfxOn && this.playVfx)
		{
			this.vfxQueued = true;
			
			while(this.vfxPlaying)
				yield return new WaitForSeconds(1f);
			
			Utils.PlaySoundClip(this.audio, audioClip);
			this.vfxQueued = false;
			
			StartCoroutine(StartVfxPlayTimer(false));
		}
	}
	
	/// <summary>
	/// Shared gate for all lines. vfxPlayingFixed clears after playSoundLength and vfxPlaying after
	/// playSoundLength plus playSoundInterval when useIntervalBetweenSounds is true. With 4 and 5
	/// that blocks random lines for 9 seconds after a taunt, but only 4 seconds after a fixed or
	/// death line. Every running timer writes the same two flags; vfxPlaying clears only when the
	/// last running timer ends.
	/// </summary>
	private IEnumerator StartVfxPlayTimer(bool useIntervalBetweenSounds)
	{
		// The counter goes up before the flags are set, so the matching decrement at the end pairs
		// with this timer.
		this.vfxTimersRunning++;
		this.vfxPlaying = true;
		
		this.vfxPlayingFixed = true;
		
		// WaitForSeconds uses scaled time, so with Time.timeScale at 0 the flags stay set until
		// time runs again.
		yield return new WaitForSeconds(this.playSoundLength);
		
		this.vfxPlayingFixed = false;
		
		// Example with the default values: a taunt at 0 s runs until 9 s; a fixed line at 6 s runs
		// until 10 s. At 9 s the counter drops from 2 to 1 and vfxPlaying stays set; it clears at
		// 10 s.
		if(useIntervalBetweenSounds)
		{
			yield return new WaitForSeconds(this.playSoundInterval);
		}
		
		// A line started during this interval keeps random lines blocked until its own timer ends.
		if(--this.vfxTimersRunning == 0)
			this.vfxPlaying = false;
	}
}
