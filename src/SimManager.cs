/*
 * Runs the player animal's survival game. Start loads level, experience, den, mate, pup, treat and
 * chest progress from PlayerPrefs. FixedUpdate then moves hunger, thirst, energy, health and
 * family happiness as 0–1 amounts, steered by lose/gain flags that timed Invoke calls switch on
 * and off. Enemies come from per-type object pools filled by a coroutine: callers borrow groups
 * through GetDinosaurs and hand them back through ReturnDinosaur(s). Levelling rescales health,
 * the experience threshold, attack and size from curLevel. The same component runs the day/night
 * and rain cycle, den entry and exit, and every HUD panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Many private methods here are reached only through method-name strings in Invoke,
/// InvokeRepeating, CancelInvoke, StartCoroutine and StopCoroutine, so renaming one breaks the
/// string that names it without any compile error.
/// </summary>
public class SimManager : MonoBehaviour {

	/// <summary>
	/// Assigned at the top of Start; until then it holds null.
	/// </summary>
	public static SimManager instance;

	//GUI
	[SerializeField] private GameObject allGUIObjects;

	[SerializeField] private UISlider			experienceSlider;
	[SerializeField] private UILabel			experienceLabel;
	
	[SerializeField] private UISlider 			healthSlider;
	[SerializeField] private UISlider 			hungerSlider;
	[SerializeField] private UISlider 			thirstSlider;
	[SerializeField] private UISlider 			energySlider;
	
	/// <summary>
	/// Hit points out of maxHealth. healthAmount carries the same value as a 0–1 fraction for the
	/// slider, and DamagePlayer and the regen branch of FixedUpdate keep the two in step.
	/// </summary>
	private int curHealth;

	/// <summary>
	/// Lose/gain flag pairs read by FixedUpdate. For each stat the lose branch is tested first, so
	/// when both flags are set only the loss applies.
	/// </summary>
	private bool loseHealth = false;
	private bool loseHunger = false;
	private bool loseThirst = false;
	private bool loseEnergy = false;
	
	private bool gainHealth = false;
	private bool gainHunger = false;
	private bool gainThirst = false;
	private bool gainEnergy = false;
	
	/// <summary>
	/// Cooldown displays, each fired by its matching action method with the cooldown time that
	/// method receives.
	/// </summary>
	[SerializeField] private SkillButton attackCooldownSprite;
	[SerializeField] private SkillButton attack2CooldownSprite;
	[SerializeField] private SkillButton roarCooldownSprite;
	[SerializeField] private SkillButton runCooldownSprite;
	[SerializeField] private SkillButton drinkCooldownSprite;
	[SerializeField] private SkillButton familyHowlCooldownSprite;
	[SerializeField] private SkillButton familyTreatCooldownSprite;
	[SerializeField] private SkillButton familySleepCooldownSprite;

	[SerializeField] private GameObject 	drinkButton;
	
	[SerializeField] private GameObject		targetPanel;
	[SerializeField] private UISprite 		targetPicSprite;
	[SerializeField] private UILabel		targetNameLabel;
	[SerializeField] private UISlider		targetHealthSlider;

	[SerializeField] private TweenAlpha		flashSpriteTween;
	[SerializeField] private TweenAlpha		damageSpriteTween;

	//StatsPanel
	[SerializeField] private GameObject		hudPanel;
	[SerializeField] private GameObject		statsPanel;
	[SerializeField] private UILabel		stats_levelLabel;
	[SerializeField] private UILabel		stats_healthLabel;
	[SerializeField] private UILabel		stats_hungerLabel;
	[SerializeField] private UILabel		stats_thirstLabel;
	[SerializeField] private UILabel		stats_energyLabel;
	[SerializeField] private UILabel		stats_experienceLabel;
	[SerializeField] private UILabel		stats_attackLabel;
	[SerializeField] private UILabel		stats_dinosDefeatedLabel;
	[SerializeField] private UILabel		stats_dinosEatenLabel;
	[SerializeField] private UILabel		stats_eggsEatenLabel;
	[SerializeField] private UILabel		stats_bonesFoundLabel;
	
	//MapPanel
	[SerializeField] private GameObject		mapPanel;
	[SerializeField] private Transform		map_PlayerIconTransform;
	[SerializeField] private UISprite 		denMapIcon;

	//InfoPanel
	[SerializeField] private GameObject		infoPanel;

	[SerializeField] private GameObject		info_survivalPanel;
	[SerializeField] private GameObject		info_dinoInfoPanel;
	[SerializeField] private GameObject		info_controlsPanel;

	[SerializeField] private UISprite		info_DinoPictureSprite;
	[SerializeField] private UILabel		info_DinoNameLabel;
	[SerializeField] private UISlider		info_AggressionSlider;
	[SerializeField] private UISlider		info_healthSlider;
	[SerializeField] private UISlider		info_attackSlider;
	[SerializeField] private UISlider		info_speedSlider;

	[SerializeField] private GameObject		resetPromptPanel;

	[SerializeField] private GameObject		settingsPanel;
	/// <summary>
	/// Needs at least two entries, since SetDualJoysticks and SetSingleJoysticks switch index 0 and
	/// 1.
	/// </summary>
	[SerializeField] private GameObject[]	dualJoysticks;
	[SerializeField] private GameObject		singleJoystick;
	/// <summary>
	/// One sprite per volume step; the array length is the ceiling VolumeUp allows for volumeLevel.
	/// </summary>
	[SerializeField] private UISprite[]		volumeSprites;
	[SerializeField] private AudioClip		volumeUpSoundClip;
	[SerializeField] private AudioClip		volumeDownSoundClip;


	/// <summary>
	/// One page of the info panel's creature browser. The four amounts go straight into slider
	/// values, so 0 to 1 covers the slider.
	/// </summary>
	[System.Serializable]
	public class DinoInfo {
		public string		dinoName;
		public string		dinoPicName;
		public float 		aggressionAmount 	= 1.0f;
		public float 		healthAmount 		= 1.0f;
		public float 		attackAmount 		= 1.0f;
		public float 		speedAmount 		= 1.0f;
	}

	/// <summary>
	/// One object pool. pooledDinos holds the idle instances and amountInPool mirrors its count,
	/// updated beside every Add and RemoveAt. Group size is drawn from minToSpawn to maxToSpawn
	/// inclusive, and amountToPool is how many SpawnEnemyPool creates.
	/// </summary>
	[System.Serializable]
	public class Dinosaurs {
		public GameObject			dinoPrefab;
		public int					amountInPool;
		public int					minToSpawn		= 1;
		public int					maxToSpawn		= 1;
		public int					amountToPool	= 5;
		public List<GameObject>		pooledDinos		= new List<GameObject>();
	}

	[SerializeField] private DinoInfo[] 	dinosaurInformationArray;
	/// <summary>
	/// Current page in dinosaurInformationArray, wrapped at both ends by NextDinosaurInfo and
	/// LastDinosaurInfo.
	/// </summary>
	private int infoDinoIndex;

	[SerializeField] private Transform playerSpawnPoint;
	
	public PlayerController curPlayer;
	
	[SerializeField] private Material playerMat;
	
	[SerializeField] ParticleSystem 	rainParticles;
	private bool isRaining;
	
	[SerializeField] private Transform dinoPoolHolder;
	
	/// <summary>
	/// A type's position in this array is the enemyIndex that ReturnDinosaur reads back from each
	/// returned enemy to find its pool.
	/// </summary>
	[SerializeField] private Dinosaurs[] enemyDinosaurList;
		
	[SerializeField] private GameObject enemySpawnPointHolder;
	[SerializeField] private ProximityEnemySpawner[] enemySpawnPoints;
	
	/// <summary>
	/// Enemies currently handed out; ReactByDistance and ResetDinosaurs walk this list.
	/// </summary>
	private List<GameObject> allEnemiesList = new List<GameObject>();
	
	/// <summary>
	/// Start overwrites this with the saved value, which PlayerPrefs.GetInt reads as 0 when nothing
	/// was ever saved.
	/// </summary>
	private int curExperience = 1;
	[SerializeField] private GameObject[]	fossilPrefabs;
	[SerializeField] private Transform[]	fossilSpawnPoints;
	
	/// <summary>
	/// Recomputed from curLevel in Start and GainLevel: 1000 at level 1, 1200 at level 2, 2000 at
	/// level 6.
	/// </summary>
	private int			experienceToNextLevel	= 1000;

	private int			curLevel = 1;
	/// <summary>
	/// Uses the same level scaling on a base of 100: 100 at level 1, 120 at level 2, 200 at level
	/// 6.
	/// </summary>
	private int			maxHealth = 100;
		
	[SerializeField] private UILabel	 	announcementLabel;
	private TweenAlpha 						announcementLabelAlphaTween;
	private TweenPosition 					announcementLabelPositionTween;
	
	[SerializeField] private UILabel	 	experienceGainLabel;
	private TweenAlpha 						experienceGainLabelAlphaTween;
	private TweenPosition					experienceGainLabelPositionTween;
	
	
	[SerializeField] private GameObject		denActions;
	[SerializeField] private GameObject		outsideActions;
	[SerializeField] private GameObject		denPanel;
	[SerializeField] private Transform		denCenterTransform;
	/// <summary>
	/// denIsDiscovered persists through the DenFound key. isInDen tracks the current visit and
	/// decides whether rain effects run.
	/// </summary>
	private bool							denIsDiscovered;
	private bool							isInDen;
	
	
	//Egg
	[SerializeField] private GameObject		breedParticles;
	[SerializeField] private GameObject		pup1Prefab;
	private GameObject pup1Animal;
	[SerializeField] private GameObject 	pup1LockedPanel;
	[SerializeField] private GameObject 	pup1AvailablePanel;
	[SerializeField] private UISlider		pup1HappinessSlider;
	/// <summary>
	/// Mate and pup happiness run from 0 to 1 and start at 0.8 every session; they are not saved.
	/// </summary>
	private float							pup1HappinessAmount = 0.8f;
	/// <summary>
	/// EnteredDen unlocks the pup1 panel from this level on, and the pup2 panel from
	/// pup2UnlockLevel.
	/// </summary>
	private int 							pup1UnlockLevel = 5;
	private bool 							pup1LoseHappiness;
	private bool 							pup1GainHappiness;
	private bool 							hasPup1;

	
	[SerializeField] private GameObject		pup2Prefab;
	private GameObject pup2Animal;
	[SerializeField] private GameObject 	pup2LockedPanel;
	[SerializeField] private GameObject 	pup2AvailablePanel;
	[SerializeField] private UISlider		pup2HappinessSlider;
	private float							pup2HappinessAmount = 0.8f;
	private int 							pup2UnlockLevel = 10;
	private bool 							pup2LoseHappiness;
	private bool 							pup2GainHappiness;
	private bool 							hasPup2;	
	
	[SerializeField] private GameObject[]	treatPrefabs;
	/// <summary>
	/// Three treat kinds. Counts persist under TreatCount0 to TreatCount2, and the same index
	/// selects treatPrefabs, treatCountLabels and the cooldown sprites.
	/// </summary>
	private int[] 							treatCounts = new int[3];
	[SerializeField] private UILabel[] 		treatCountLabels;
	[SerializeField] private SkillButton[]	treatCooldownSprite;
	
	//MateCode
	[SerializeField] private GameObject		bondButton;
	[SerializeField] private GameObject		mateAnimal;
	[SerializeField] private GameObject 	mateLockedPanel;
	[SerializeField] private UISlider		mateHappinessSlider;
	private float							mateHappinessAmount = 0.8f;
	private bool 							mateLoseHappiness;
	private bool 							mateGainHappiness;
	private bool 							mateIsFollowing;
	private bool 							mateIsBonded;

	
	//localsoundclips
	[SerializeField] private AudioSource 	rainAudio;
	[SerializeField] private AudioClip 		collectedFossilSound, levelUPSound;
	[SerializeField] private AudioClip		uiClickSound, uiClickSound2, uiClickSound3;
	[SerializeField] private AudioClip		breedSound;
	[SerializeField] private AudioClip		treatSpawnSound;
	
	
	//lifeLoops
	private float loseDelay 			= 10;
	/// <summary>
	/// Change per FixedUpdate step on a 0–1 amount. Hunger falls from 0.5 to 0 in 12,500 steps;
	/// energy drains at 50 times this rate, 0.002, and empties a full bar in 500 steps.
	/// </summary>
	private float loseSpeed 			= 0.00004f;
	/// <summary>
	/// Gain per FixedUpdate step. Thirst and energy use double this, 0.003, so refilling either
	/// from empty takes about 334 steps.
	/// </summary>
	private float gainSpeed 			= 0.0015f;
	
	/// <summary>
	/// 0–1 fractions shown on the HUD sliders and as whole percentages on the stats panel.
	/// </summary>
	private float healthAmount 			= 1.0f;
	private float hungerAmount 			= 0.5f;
	private float thirstAmount 			= 0.5f;
	private float energyAmount 			= 1.0f;
	
	//UniRate
	[SerializeField] private UniRate myUnirateHandler;
	
	//Sunlighting
	[SerializeField] private Light gameDirLight;
	[SerializeField] private Light gamePointLight;

	public bool isDaytime;
	[SerializeField] private Color daytime_fogColor;
	[SerializeField] private Color daytime_AmbientLightColor;
	[SerializeField] private Color daytime_BackgroundColor;
	[SerializeField] private ParticleSystem godRays;
	
	[SerializeField] private Color nighttime_fogColor;
	[SerializeField] private Color nighttime_AmbientLightColor;
	[SerializeField] private Color nighttime_BackgroundColor;
	
	//ColorVariationsPanel
	[SerializeField] private GameObject 	altAnimalColorsPanel;
	
	[System.Serializable]
	public class UnlockableItem {
		public string 			name;
		public int 				lockedUntilLevel;
		public GameObject 		lockPanel;
		public UILabel			itemLabel;
	}
	
	[SerializeField] private UnlockableItem[] colorUnlockables;
	[SerializeField] private Texture[] altAnimalColors;
	
	[SerializeField] private Dinosaurs barnAnimal;

	//HUD
	[SerializeField] private HUDText[] 		damageTexts;
	[SerializeField] private UISprite[] 	treasureChestSprites;
	/// <summary>
	/// One flag per chest, indexed like fossilPrefabs, fossilSpawnPoints, treasureChestSprites and
	/// animalFacts.
	/// </summary>
	private bool[] 							chestsFound = new bool[8];
	/// <summary>
	/// Chest i opens fact i, which is titled Fact #(i+1).
	/// </summary>
	private string[] 						animalFacts = {
		"Tigers are extermely endangered! There are only about 4,000 left worldwide!",
		"The Siberian tiger is the largest subspecies and can weigh in at over 600 pounds!",
		"A group of tigers is known as an ambush or a streak!",
		"Tigers are incredible swimmers and have been known to swim over 5 kilometers at a time!",
		"Tigers are very fast and can reach speeds of up to 40 mph! That's highway speed!",
		"Tigers are apex predators and sleep out in the open! Usually near their latest kill!",
		"Despite popular belief there are actually no tigers indigenous to Africa!",
		"Tigers that breed with lions give birth to hybrids called Ligers!"
	};
	[SerializeField] private GameObject 	animalFactPanel;
	[SerializeField] private TweenScale 	animalFactPanelTweenScale;
	[SerializeField] private UILabel		animalFactLabel;
	[SerializeField] private UILabel		animalFactPanelTitle;
	[SerializeField] private AudioClip		showFactSoundClip;
	
	
	//PackStuff
	private float transitionTime 		= 2.0f;
	/// <summary>
	/// Gates for the family actions, set back to true by CanPackHowlAgain, CanPackLoveAgain and
	/// CanPackSleepAgain.
	/// </summary>
	private bool canPackHowl			= true;
	private bool canPackLove			= true;
	private bool canPackSleep			= true;
	
	/// <summary>
	/// Set once every pool is full; until then MakeAllEnemiesReact skips the reaction pass.
	/// </summary>
	private bool spawningComplete;
	
	/// <summary>
	/// True only until the first joystick setup in Start, so that call plays no click.
	/// </summary>
	private bool initSet = true;
	
	/// <summary>
	/// Counted out of volumeSprites.Length steps; AudioListener.volume is this value over 10.
	/// </summary>
	private int volumeLevel = 10;
	
	
	void Start() {
		// Published before any other setup.
		instance = this;
		
		//initialize notification handlers
		announcementLabelAlphaTween = announcementLabel.GetComponent<TweenAlpha>();
		announcementLabelPositionTween = announcementLabel.GetComponent<TweenPosition>();
		
		experienceGainLabelAlphaTween = experienceGainLabel.GetComponent<TweenAlpha>();
		experienceGainLabelPositionTween = experienceGainLabel.GetComponent<TweenPosition>();
		
		//initiallize levels and experience
		if (PlayerPrefs.HasKey("curLevel")) {
			// Only a saved level replaces the field default of 1.
			curLevel = PlayerPrefs.GetInt("curLevel");
		}
		// A missing key reads as 0 here.
		curExperience = PlayerPrefs.GetInt("curExperience");
		
		
		// Health and the experience threshold both grow by a fifth per level above 1. Level 3
		// gives ceil(100 × 1.4) = 140 health and 1400 experience to reach the next level.
		maxHealth = Mathf.CeilToInt(100 * (1 + ((curLevel - 1) / 5.0f)));
		curHealth = maxHealth;
			//start state for all values
			experienceToNextLevel 	= Mathf.CeilToInt(1000 * (1 + ((curLevel - 1) / 5.0f)));
			healthSlider.sliderValue 	= healthAmount;
			hungerSlider.sliderValue 	= hungerAmount;
			// Hunger and thirst start draining loseDelay seconds in; health and energy get no
			// timer at start.
			Invoke ("StartLosingHunger", loseDelay);
			thirstSlider.sliderValue	= thirstAmount;
			Invoke ("StartLosingThirst", loseDelay);
			energySlider.sliderValue 	= energyAmount;
		
		// Attack and size come from the level, through the same calls GainLevel and ResetData
		// make.
		curPlayer.SetAttackDamage(curLevel);
		curPlayer.SetSize(curLevel);
		
		// The pools fill across frames, and the spawn point holder is switched on only when
		// filling ends.
		StartCoroutine("SpawnEnemyPool");

		UpdateExperienceDisplay();
		UpdateStatsPanel();
		
		StartCoroutine("SpawnFossils");

		//Den
		if (PlayerPrefs.HasKey("DenFound")) {
			denIsDiscovered = true;
		}
		
		//Treats
		for (int i = 0; i < treatCounts.Length; i++) {
			// A missing key reads as 0, so a fresh game shows 0x for each treat.
			treatCounts[i] = PlayerPrefs.GetInt ("TreatCount" + i.ToString());
			treatCountLabels[i].text = treatCounts[i] + "x";
		}
		
		//Mate
		mateHappinessSlider.sliderValue = mateHappinessAmount;
		pup1HappinessSlider.sliderValue = pup1HappinessAmount;
		pup2HappinessSlider.sliderValue = pup2HappinessAmount;
		
		// A bonded mate waits in the den; an unbonded one starts at a random spawn point.
		if (PlayerPrefs.HasKey("HasMate")) {
			mateAnimal.transform.position = denCenterTransform.position;
			mateAnimal.GetComponent<MateBehaviorController>().SetDenMode();
			mateIsBonded = true;
			// Happiness decay begins loseDelay seconds after load.
			Invoke ("MateStartLosingHappiness", loseDelay);
		} else {
			mateAnimal.transform.position = enemySpawnPoints[Random.Range (0, enemySpawnPoints.Length)].transform.position;
		}

		if (PlayerPrefs.HasKey("HasPup1")) {
			pup1Animal = (GameObject) Instantiate(pup1Prefab, denCenterTransform.position, Quaternion.identity);
			hasPup1	= true;
			Invoke ("Pup1StartLosingHappiness", loseDelay);
		}
		
		if (PlayerPrefs.HasKey("HasPup2")) {
			pup2Animal = (GameObject) Instantiate(pup2Prefab, denCenterTransform.position, Quaternion.identity);
			hasPup2	= true;
			Invoke ("Pup2StartLosingHappiness", loseDelay);
		}
		
		//Weather
		if (Random.Range(0, 4) == 0) 
		{
			// Reached with one chance in four, since Random.Range(0, 4) returns 0 to 3.
			isRaining = true;
			rainParticles.Play();
			rainAudio.Play();
			Debug.Log("make it rain");
		}
		
		
		//Day or Night
		int randNum = Random.Range(0,8);
		// One chance in eight of starting at night.
		if (randNum == 0) {
			
			InstantNighttime();
			
		} else {
			
			InstantDaytime();
			
		}
		
		// With a known den, the player starts inside it facing 180 degrees, with den actions shown
		// in place of outside ones.
		if (denIsDiscovered) {
			curPlayer.transform.position = denCenterTransform.position;
			curPlayer.transform.eulerAngles = new Vector3(0, 180.0f, 0);
			NGUITools.SetActive(denActions, true);
			NGUITools.SetActive(outsideActions, false);
			
			// isRaining stays true inside. The particles stop and the audio is muted rather than
			// stopped, so ExitDen can play it again and fade it in.
			if (isRaining) {
				rainParticles.Stop();
				rainAudio.volume = 0;
			}
			
			isInDen = true;
			godRays.Stop();
			
			denMapIcon.spriteName = "houseIcon";
		}
		
		// ControlSettings 1 means a single joystick; any other value, including none saved, gives
		// dual sticks.
		if (PlayerPrefs.GetInt("ControlSettings") == 1) {
			SetSingleJoysticks();
		} else {
			SetDualJoysticks();
		}
		
		// Day and night swap every 180 s. ChangeTimeOfDay cancels and restarts this timer.
		InvokeRepeating("ToggleTimeOfDay", 180, 180);
	}
	
	void Update() {
		
		// Escape quits at once, with no confirmation.
		if (Input.GetKeyDown(KeyCode.Escape)) {
			Application.Quit();
		}
		
		// The stats labels refresh every frame, whether or not the panel is open.
		UpdateStatsPanel();

	}
	
	/// <summary>
	/// Stops the opposite fade before starting the new one, so two fades never pull the lighting
	/// toward different targets. Each toggle also rerolls the rain.
	/// </summary>
	void ToggleTimeOfDay() {
		if (isDaytime) {
			StopCoroutine("SetDaytime");
			StartCoroutine("SetNighttime");
		} else {
			StopCoroutine("SetNighttime");
			StartCoroutine("SetDaytime");
		}
		
		ChanceForRain();
	}
	
	void ChanceForRain() {
		// One chance in six of rain at each toggle. Otherwise the particles stop and the audio
		// fades out, even if it is already quiet.
		if (Random.Range(0,6) == 0) {
			isRaining = true;
			// Inside the den only the flag is set; the effects wait for ExitDen.
			if (!isInDen) {
				rainParticles.Play();
				rainAudio.Play();
				StartCoroutine("SoftStartAudio", rainAudio);
			}
		} else {
			isRaining = false;
			rainParticles.Stop();
			StartCoroutine("SoftStopAudio", rainAudio);
		}
	}
	
	/// <summary>
	/// Eases the lighting toward the day colours. Each step moves 2% of the remaining gap, and the
	/// loop adds 0.01 toward transitionTime 2.0, so it takes about 200 steps of at least 0.05 s
	/// each. That leaves roughly 1.8% of the original gap (0.98^200), and nothing snaps to the
	/// target at the end. The point light dims toward 0 and is disabled only after the loop.
	/// </summary>
	IEnumerator SetDaytime() {
		isDaytime = true;
		gameDirLight.enabled = true;
		
		float curTransitionTime = 0;
		
		while (curTransitionTime < transitionTime) {
			RenderSettings.ambientLight = Color.Lerp(RenderSettings.ambientLight, daytime_AmbientLightColor, 0.02f);
			RenderSettings.fogColor = Color.Lerp(RenderSettings.fogColor, daytime_fogColor, 0.02f);
			Camera.main.backgroundColor = Color.Lerp(Camera.main.backgroundColor, daytime_BackgroundColor, 0.02f);
			gameDirLight.color = Color.Lerp(gameDirLight.color, daytime_AmbientLightColor, 0.02f);
			gamePointLight.intensity = Mathf.Lerp(gamePointLight.intensity, 0, 0.02f);
			curTransitionTime += 0.01f;
			yield return new WaitForSeconds(0.05f);
		}
		gamePointLight.enabled = false;
	}
	
	/// <summary>
	/// Mirror of SetDaytime, heading for the night colours and a point-light intensity of 3. The
	/// directional light keeps tinting the scene during the fade and is switched off only when the
	/// loop ends.
	/// </summary>
	IEnumerator SetNighttime() {
		isDaytime = false;
		gamePointLight.enabled = true;
		
		float curTransitionTime = 0;
		
		while (curTransitionTime < transitionTime) {
			RenderSettings.ambientLight = Color.Lerp(RenderSettings.ambientLight, nighttime_AmbientLightColor, 0.02f);
			RenderSettings.fogColor = Color.Lerp(RenderSettings.fogColor, nighttime_fogColor, 0.02f);
			Camera.main.backgroundColor = Color.Lerp(Camera.main.backgroundColor, nighttime_BackgroundColor, 0.02f);
			gameDirLight.color = Color.Lerp(gameDirLight.color, nighttime_AmbientLightColor, 0.02f);
			gamePointLight.intensity = Mathf.Lerp(gamePointLight.intensity, 3f, 0.02f);
			curTransitionTime += 0.01f;
			yield return new WaitForSeconds(0.05f);
		}
		gameDirLight.enabled = false;
	}
	
	/// <summary>
	/// Applies the day end state in one step; Start and ChangeTimeOfDay use it in place of the
	/// gradual fade.
	/// </summary>
	void InstantDaytime() {
		RenderSettings.ambientLight = daytime_AmbientLightColor;
		RenderSettings.fogColor = daytime_fogColor;
		Camera.main.backgroundColor = daytime_BackgroundColor;
		gameDirLight.color = daytime_AmbientLightColor;
		gameDirLight.enabled = true;
		gamePointLight.enabled = false;
		gamePointLight.intensity = 0;
		
		isDaytime = true;
	}
	
	/// <summary>
	/// Sets the night colours at once and lights the point light at full intensity 3; only the
	/// directional light's colour changes here.
	/// </summary>
	void InstantNighttime() {
		RenderSettings.ambientLight = nighttime_AmbientLightColor;
		RenderSettings.fogColor = nighttime_fogColor;
		Camera.main.backgroundColor = nighttime_BackgroundColor;
		gameDirLight.color = nighttime_AmbientLightColor;
		gamePointLight.enabled = true;
		gamePointLight.intensity = 3f;
		
		isDaytime = false;
	}
	
	/// <summary>
	/// Spawns each uncollected chest at the spawn point of the same index, 0.1 s apart. A saved
	/// Fossil&lt;i&gt; key marks chest i collected, and then only its found flag is set.
	/// fossilSpawnPoints needs at least as many entries as fossilPrefabs.
	/// </summary>
	IEnumerator SpawnFossils() {
		
		for (int i = 0; i < fossilPrefabs.Length; i++) {
			
			if (!PlayerPrefs.HasKey("Fossil" + i.ToString())) {
				Instantiate (fossilPrefabs[i], fossilSpawnPoints[i].position, Quaternion.identity);
			} else {
				
				//sprite on in treasure chest panel
				chestsFound[i] = true;
			}
			
			yield return new WaitForSeconds(0.1f);
			
		}
		
	}
	
	/// <summary>
	/// The chest's CollectableFossil index picks the save key, sprite and flag, so it must equal
	/// the index SpawnFossils used. BonesFound counts collections, and the stats panel shows it out
	/// of 8.
	/// </summary>
	public void CollectFossil(GameObject fossilObj) {
		
		MakeAnnouncement("You found a chest!");
		
		int index = fossilObj.GetComponent<CollectableFossil>().index;
		
		PlayerPrefs.SetInt("Fossil" + index.ToString(), 1);
		AudioSource.PlayClipAtPoint(collectedFossilSound, Vector3.zero);
		// Destroyed only after its index has been read.
		Destroy (fossilObj);
		
		treasureChestSprites[index].enabled = true;
		chestsFound[index] = true;
		
		int curBones = PlayerPrefs.GetInt("BonesFound");
		PlayerPrefs.SetInt("BonesFound" , curBones + 1);
		
		
	}
	
	/// <summary>
	/// Instantiates amountToPool of each enemy type, then the barn animals, parked at the origin
	/// under dinoPoolHolder, one every 0.01 s. For example, three types of 5 plus 5 barn animals
	/// make 20 instances over at least 0.2 s. The spawn point holder is enabled and
	/// spawningComplete set only after the last one.
	/// </summary>
	IEnumerator SpawnEnemyPool() {
		
		for (int i = 0; i < enemyDinosaurList.Length; i++) {
			int numToSpawn = enemyDinosaurList[i].amountToPool;
			for (int j = 0; j < numToSpawn; j++) {
				GameObject newEnemy = (GameObject)Instantiate(enemyDinosaurList[i].dinoPrefab, Vector3.zero, Quaternion.identity);
				newEnemy.transform.parent = dinoPoolHolder;
				enemyDinosaurList[i].pooledDinos.Add(newEnemy);
				enemyDinosaurList[i].amountInPool++;
				yield return new WaitForSeconds(0.01f);
			}
		}
		
		//spawn barn animals
		int numToSpawnBarns = barnAnimal.amountToPool;
		for (int j = 0; j < numToSpawnBarns; j++) {
			GameObject newEnemy = (GameObject)Instantiate(barnAnimal.dinoPrefab, Vector3.zero, Quaternion.identity);
			newEnemy.transform.parent = dinoPoolHolder;
			barnAnimal.pooledDinos.Add(newEnemy);
			barnAnimal.amountInPool++;
			yield return new WaitForSeconds(0.01f);
		}
		
		enemySpawnPointHolder.SetActive(true);
		spawningComplete = true;
	}
	
	/// <summary>
	/// Draws random enemy types until one has at least its maxToSpawn in the pool, then hands out
	/// minToSpawn to maxToSpawn of them from the front of that pool. The redraw ends only once a
	/// qualifying type is drawn. For example, a type with min 2, max 4 and 5 pooled qualifies and
	/// yields 2, 3 or 4. Each enemy is scaled to curLevel, detached from the holder and recorded in
	/// allEnemiesList.
	/// </summary>
	public List<GameObject> GetDinosaurs() {
		
		List<GameObject> rList = new List<GameObject>();
		
		int randPack = Random.Range(0, enemyDinosaurList.Length);
		while (enemyDinosaurList[randPack].maxToSpawn > enemyDinosaurList[randPack].amountInPool) {
			randPack = Random.Range(0, enemyDinosaurList.Length);
		}
		
		int numToSpawn = Random.Range(enemyDinosaurList[randPack].minToSpawn, enemyDinosaurList[randPack].maxToSpawn + 1);
		
		for (int i = 0; i < numToSpawn; i++) {
			GameObject newEnemy = enemyDinosaurList[randPack].pooledDinos[0];
			newEnemy.GetComponent<EnemyAggressiveScript>().UpdateStatsForLevel(curLevel);
			
			// Handed-out enemies collide as solid bodies.
			newEnemy.collider.isTrigger = false;
			
			// Only Snack-tagged enemies get physics switched back on.
			if (newEnemy.tag == "Snack") {
				newEnemy.rigidbody.isKinematic = false;
			}
			
			// Removed from the front, matching the index 0 read above.
			enemyDinosaurList[randPack].pooledDinos.RemoveAt(0);
			enemyDinosaurList[randPack].amountInPool--;
			
			newEnemy.transform.parent = null;
			
			rList.Add(newEnemy);
			allEnemiesList.Add(newEnemy);
		}
		
		return rList;
		
	}
	
	/// <summary>
	/// Hands each enemy back through ReturnDinosaur.
	/// </summary>
	public void ReturnDinosaurs(List<GameObject> dinoList) {
		
		foreach (GameObject dino in dinoList) {
			
			ReturnDinosaur(dino);
			
		}
		
	}

	/// <summary>
	/// Puts an enemy back into the pool named by its EnemyBehaviorController.enemyIndex, which must
	/// be its type's position in enemyDinosaurList. It is deactivated, parked at the origin under
	/// dinoPoolHolder and appended to the end, while GetDinosaurs takes from the front, so the pool
	/// cycles through its instances.
	/// </summary>
	public void ReturnDinosaur(GameObject go) {
		
		go.GetComponent<EnemyAggressiveScript>().ResetCollider();
		
		int index = go.GetComponent<EnemyBehaviorController>().enemyIndex;
		
		//stop any LeanTweens going on
		LeanTween.cancel(go);
		
		// Re-enabled here so the collider is already on when the object is next handed out.
		go.collider.enabled = true;
		go.SetActive(false);
		go.transform.parent = dinoPoolHolder;
		go.transform.position = Vector3.zero;
		
		enemyDinosaurList[index].pooledDinos.Add(go);
		enemyDinosaurList[index].amountInPool++;

		allEnemiesList.Remove (go);
	}
	
	/// <summary>
	/// Runs on respawn: every enemy still out is sent back to idle rather than returned to its
	/// pool.
	/// </summary>
	private void ResetDinosaurs () {
		
		for (int i = 0; i < allEnemiesList.Count; i++) {
			EnemyIdleBehavior idleScript = allEnemiesList[i].GetComponent<EnemyIdleBehavior>();
			
			allEnemiesList[i].GetComponent<EnemyAggressiveScript>().ReturnToIdle();
			idleScript.ResetState();
			
		}

	}
	
	/// <summary>
	/// Works like GetDinosaurs on the single barn pool, but it does not check the pool size, scale
	/// to level or add to allEnemiesList.
	/// </summary>
	public List<GameObject> GetBarnAnimals() {
		
		List<GameObject> rList = new List<GameObject>();
		
		int numToSpawn = Random.Range(barnAnimal.minToSpawn, barnAnimal.maxToSpawn + 1);
		
		for (int i = 0; i < numToSpawn; i++) {
			GameObject newEnemy = barnAnimal.pooledDinos[0];
			
			newEnemy.collider.isTrigger = false;
			
			if (newEnemy.tag == "Snack") {
				newEnemy.rigidbody.isKinematic = false;
			}
			
			barnAnimal.pooledDinos.RemoveAt(0);
			barnAnimal.amountInPool--;
			
			newEnemy.transform.parent = null;
			
			rList.Add(newEnemy);
		}
		
		return rList;
		
	}
	
	/// <summary>
	/// Returns barn animals to barnAnimal's pool the same way ReturnDinosaur does for enemies; they
	/// were never in allEnemiesList, so nothing is removed there.
	/// </summary>
	public void ReturnBarnAnimals(List<GameObject> dinoList) {
		
		foreach (GameObject dino in dinoList) {
			
			int index = dino.GetComponent<EnemyBehaviorController>().enemyIndex;
			
			//stop any LeanTweens going on
			LeanTween.cancel(dino);
			
			dino.collider.enabled = true;
			dino.SetActive(false);
			dino.transform.parent = dinoPoolHolder;
			dino.transform.position = Vector3.zero;
			
			barnAnimal.pooledDinos.Add(dino);
			barnAnimal.amountInPool++;			
		}
		
	}
	
	/// <summary>
	/// Roar action. Once the pools are filled, nearby enemies react; then the roar cooldown starts
	/// and energy drains for 0.5 s before regen is queued.
	/// </summary>
	public void MakeAllEnemiesReact(float coolTime) {
		if (spawningComplete) StartCoroutine("ReactByDistance");
		roarCooldownSprite.Fire(coolTime);
		LoseEnergy();
		Invoke("StopLosingEnergy", 0.5f);
	}

	/// <summary>
	/// Enemies in allEnemiesList closer than 20 units to the player get React.
	/// </summary>
	IEnumerator ReactByDistance () {
		foreach (GameObject go in allEnemiesList) {
			if (Vector3.Distance(curPlayer.transform.position, go.transform.position) < 20) {
				go.GetComponent<EnemyBehaviorController>().React();
			}
		}
		return null;
	}
	
	/// <summary>
	/// The action methods share one pattern: fire the cooldown display, start the energy drain, and
	/// queue its stop. The drain lasts 2.0 s for a run, 0.5 s for a roar, and 0.25 s and 0.3 s for
	/// the two attacks.
	/// </summary>
	public void Run(float coolTime) {
		runCooldownSprite.Fire(coolTime);
		LoseEnergy();
		Invoke("StopLosingEnergy", 2.0f);
	}
	
	public void Attack(float coolTime) {
		attackCooldownSprite.Fire(coolTime);
		LoseEnergy();
		Invoke("StopLosingEnergy", 0.25f);
	}
	
	public void Attack2(float coolTime) {
		attack2CooldownSprite.Fire(coolTime);
		LoseEnergy();
		Invoke("StopLosingEnergy", 0.3f);
	}
	
	/// <summary>
	/// Refills thirst for 2 s while spending energy for 0.5 s. StopGainingThirst then queues the
	/// drain to resume after loseDelay.
	/// </summary>
	public void DrinkWater(float coolTime) {
		drinkCooldownSprite.Fire(coolTime);
		GainThirst();
		Invoke("StopGainingThirst", 2.0f);
		LoseEnergy();
		Invoke("StopLosingEnergy", 0.5f);
	}
	
	/// <summary>
	/// A treat gives 150 experience and 1 s of hunger gain, half the refill time of EatEnemy.
	/// </summary>
	public void EatTreat() {
		GainHunger();
		GainExperience(150);
		Invoke("StopGainingHunger", 1.0f);
	}
	
	/// <summary>
	/// Returns the eaten enemy to its pool before rewarding, so it must have come from
	/// GetDinosaurs. Adds 150 experience, 2 s of hunger gain and one to the saved DinosEaten count.
	/// </summary>
	public void EatEnemy(GameObject enemyObject) {
		ReturnDinosaur(enemyObject);

		GainHunger();
		GainExperience(150);
		Invoke("StopGainingHunger", 2.0f);
		
		int oldScore = PlayerPrefs.GetInt("DinosEaten");
		PlayerPrefs.SetInt("DinosEaten", oldScore + 1);
	}
	
	/// <summary>
	/// Awards the given experience and drops the enemy from allEnemiesList without pooling it. It
	/// then counts the defeat and grants one treat of a random kind from 0 to 2.
	/// </summary>
	public void KilledEnemy(int experienceToGain, GameObject enemyObject) {
		GainExperience(experienceToGain);
		allEnemiesList.Remove (enemyObject);
		
		int oldScore = PlayerPrefs.GetInt("DinosDefeated");
		PlayerPrefs.SetInt("DinosDefeated", oldScore + 1);
		
		GainTreat( Random.Range(0, treatCounts.Length) );
	}
	
	/// <summary>
	/// Hits on a dead player are ignored. Each hit stops regeneration, and CancelInvoke drops the
	/// pending restart, so regen begins 10 s after the latest hit.
	/// </summary>
	public void PlayerHit (int dmgAmount) {
		if (curHealth > 0) {
			DamagePlayer(dmgAmount);
			gainHealth = false;
			
			CancelInvoke("GainHealth");
			Invoke("GainHealth", 10.0f);
		}
	}
	
	/// <summary>
	/// Subtracts raw hit points and recomputes the 0–1 fraction. At 140 max, a hit of 30 leaves
	/// 110, shown as 0.786. Reaching 0 or below calls PlayerKilled once, because later calls fail
	/// the curHealth check.
	/// </summary>
	void DamagePlayer (int dmgAmount) {
		if (curHealth > 0) {
			curHealth -= dmgAmount;
		
			FlashHurt();
			
			if (curHealth <= 0) {
				PlayerKilled ();
			}
			
			healthAmount = (float) curHealth / maxHealth;
			healthSlider.sliderValue 	= healthAmount;
		}
	}
	
	/// <summary>
	/// Death sequence: the player's own death handling now, a screen flash at 4 s, and the respawn
	/// reset half a second later.
	/// </summary>
	void PlayerKilled () {
		
		curPlayer.PlayerKilled();
		
		Invoke ("FlashScreen", 4.0f);
		Invoke ("ResetGame", 4.5f);
	}
	

	
	/// <summary>
	/// Respawns at the den if it has been found, otherwise at the spawn point, with full health and
	/// energy and half hunger and thirst. Any pending drain start is cancelled before a new one is
	/// queued, so only one is pending. Level and experience are left untouched.
	/// </summary>
	void ResetGame() {
		
		if (denIsDiscovered) {
			curPlayer.transform.position = denCenterTransform.position;
			curPlayer.transform.eulerAngles = new Vector3(0, 180.0f, 0);
		} else {
			curPlayer.transform.position = playerSpawnPoint.position;
		}
				
		curPlayer.ResetState ();
		
		LoseTarget();

		curHealth = maxHealth;
		healthAmount = 1.0f;
		hungerAmount = 0.5f;
		thirstAmount = 0.5f;
		energyAmount = 1.0f;
		
		healthSlider.sliderValue	= healthAmount;
		hungerSlider.sliderValue 	= hungerAmount;
		loseHunger = false;
		CancelInvoke("StartLosingHunger");
		Invoke ("StartLosingHunger", loseDelay);
		thirstSlider.sliderValue	= thirstAmount;
		loseThirst = false;
		CancelInvoke("StartLosingThirst");
		Invoke ("StartLosingThirst", loseDelay);
		energySlider.sliderValue 	= energyAmount;
		
		UpdateStatsPanel();
		ResetDinosaurs();
	}
	
	/// <summary>
	/// Adds experience, shows the gain and levels up at most once per call. At level 1, reaching
	/// 1100 becomes level 2 with 100 carried over and 1200 needed. The total is saved after the
	/// level check, so the stored value is the carried-over one.
	/// </summary>
	public void GainExperience (int expGain) {
		curExperience += expGain;
		
		ShowExperienceGain (expGain.ToString());
		
		if (curExperience >= experienceToNextLevel) {
			GainLevel();
		}
		
		PlayerPrefs.SetInt("curExperience", curExperience);

		UpdateExperienceDisplay();
	}
	
	/// <summary>
	/// Carries surplus experience over, rescales the threshold and max health for the new level and
	/// refills all four stats. The level and threshold are saved here; the caller saves
	/// curExperience.
	/// </summary>
	void GainLevel () {
		curLevel++;
		curExperience -= experienceToNextLevel;
		
		AudioSource.PlayClipAtPoint(levelUPSound, Vector3.zero);
		
		experienceToNextLevel 	= Mathf.CeilToInt(1000 * (1 + ((curLevel - 1) / 5.0f)));
		maxHealth               = Mathf.CeilToInt(100 * (1 + ((curLevel - 1) / 5.0f)));
		curHealth = maxHealth;
		
		curPlayer.SetAttackDamage(curLevel);
		curPlayer.SetSize(curLevel);
		curPlayer.LeveledUp();
		
		// Refilling leaves the lose/gain flags as they were, so any running drain continues from
		// full.
		MaxOutStats();
		
		UpdateExperienceDisplay();
		PlayerPrefs.SetInt("experienceToNextLevel", experienceToNextLevel);
		PlayerPrefs.SetInt("curLevel", curLevel);
		
		MakeAnnouncement ("LEVEL UP!");
	}
	
	

	
	void PlayerOutOfEnergy() {
		curPlayer.OutOfEnergy();
	}
	
	/// <summary>
	/// Energy counts as available only above 0.01, so a nearly drained bar already reads as empty.
	/// </summary>
	public bool HasEnergy() {
		if (energyAmount > 0.01f) {
			return true;
		}
		return false;
	}
	
	public void LoseTarget() {
		NGUITools.SetActive(targetPanel, false);
	}
	
	/// <summary>
	/// Shows the target panel and picks its picture by lower-casing the name and adding Target, so
	/// Raptor looks up raptorTarget. Each update restarts a 10 s hide timer, so the panel stays up
	/// while updates keep arriving.
	/// </summary>
	public void UpdateTargetEnemy (string targetName, float targetHealth) {
		targetPicSprite.spriteName = targetName.ToLower() + "Target";
		NGUITools.SetActive(targetPanel, true);
		CancelInvoke("HideTargetPanel");
		Invoke("HideTargetPanel", 10.0f);
		targetNameLabel.text = targetName;
		targetHealthSlider.sliderValue = targetHealth;
	}
	
	void HideTargetPanel() {
		NGUITools.SetActive(targetPanel, false);
	}
	
	void UpdateExperienceDisplay() {
	
		// Progress shown as a fraction: 500 of 1200 fills 0.417 of the slider.
		experienceSlider.sliderValue = (float)curExperience / experienceToNextLevel;
		experienceLabel.text = GetCommaString(curExperience) + "/" + GetCommaString(experienceToNextLevel);
		
	}
	
	void UpdateStatsPanel() {
		
		stats_levelLabel.text = curLevel.ToString();
		stats_healthLabel.text = GetCommaString(curHealth) + "/" + GetCommaString(maxHealth);
		// Percentages are truncated, so 0.497 reads 49%.
		stats_hungerLabel.text = ((int)(hungerAmount * 100)).ToString() + "%";
		stats_thirstLabel.text = ((int)(thirstAmount * 100)).ToString() + "%";
		stats_energyLabel.text = ((int)(energyAmount * 100)).ToString() + "%";
		stats_experienceLabel.text = GetCommaString(curExperience) + "/" + GetCommaString(experienceToNextLevel);
		stats_attackLabel.text = curPlayer.attackDamage.ToString();
	}
	
	/// <summary>
	/// Moves every 0–1 amount by one fixed step per physics update, according to its flags. Health
	/// drains only while loseHealth is set. Hunger and thirst at zero deal 1 damage per step
	/// instead of falling further. Energy at zero stops draining and notifies the player. Each gain
	/// switches itself off at 1.0.
	/// </summary>
	void FixedUpdate() {
		//health
		if (loseHealth) {
			// Draining changes only the fraction, not curHealth.
			if (healthAmount > 0) {
				healthAmount -= loseSpeed;
			}
			healthSlider.sliderValue = healthAmount;
		} else if (gainHealth) {
			if (healthAmount < 1.0f) {
				healthAmount += gainSpeed;
				// Rounded up: at max 140 and an amount of 0.5015, curHealth becomes ceil(70.21) =
				// 71.
				curHealth = Mathf.CeilToInt(maxHealth * healthAmount);
			} else {
				healthAmount = 1.0f;
				curHealth = maxHealth;
				gainHealth = false;
			}
			healthSlider.sliderValue = healthAmount;
		}
		
		//hunger
		if (loseHunger) {
			// At zero the bar stops falling, and the player takes 1 damage each step until fed.
			if (hungerAmount > 0) {
				hungerAmount -= loseSpeed;
			} else {
				DamagePlayer(1);
			}
			hungerSlider.sliderValue = hungerAmount;
		} else if (gainHunger) {
			if (hungerAmount < 1.0f) {
				hungerAmount += gainSpeed;
			} else {
				gainHunger = false;
			}
			hungerSlider.sliderValue = hungerAmount;
		}
		
		//thirst
		if (loseThirst) {
			if (thirstAmount > 0) {
				thirstAmount -= loseSpeed;
			} else {
				DamagePlayer(1);
			}
			thirstSlider.sliderValue = thirstAmount;
		} else if (gainThirst) {
			if (thirstAmount < 1.0f) {
				// Drinking refills at twice the base gain.
				thirstAmount += gainSpeed * 2;
			} else {
				gainThirst = false;
			}
			thirstSlider.sliderValue = thirstAmount;
		}
		
		//energy
		if (loseEnergy) {
			if (energyAmount > 0) {
				// Energy drains 50 times faster than hunger or thirst.
				energyAmount -= loseSpeed * 50;
			} else {
				// Clearing the flag means PlayerOutOfEnergy runs once each time the bar empties.
				loseEnergy = false;
				PlayerOutOfEnergy();
			}
			energySlider.sliderValue = energyAmount;
		} else if (gainEnergy) {
			if (energyAmount < 1.0f) {
				energyAmount += gainSpeed * 2;
			} else {
				gainEnergy = false;
			}
			energySlider.sliderValue = energyAmount;
			
		}
		
		//Mate
		if (mateLoseHappiness) {
			// Happiness stops at zero with no further effect; the mate and pups share the same
			// rates.
			if (mateHappinessAmount > 0) {
				mateHappinessAmount -= loseSpeed;
			} else {
				mateLoseHappiness = false;
			}
			mateHappinessSlider.sliderValue = mateHappinessAmount;
		} else if (mateGainHappiness) {
			if (mateHappinessAmount < 1.0f) {
				mateHappinessAmount += gainSpeed;
			} else {
				mateGainHappiness = false;
			}
			mateHappinessSlider.sliderValue = mateHappinessAmount;
		}
		
		//Pup1
		if (pup1LoseHappiness) {
			if (pup1HappinessAmount > 0) {
				pup1HappinessAmount -= loseSpeed;
			} else {
				pup1LoseHappiness = false;
			}
			pup1HappinessSlider.sliderValue = pup1HappinessAmount;
		} else if (pup1GainHappiness) {
			if (pup1HappinessAmount < 1.0f) {
				pup1HappinessAmount += gainSpeed;
			} else {
				pup1GainHappiness = false;
			}
			pup1HappinessSlider.sliderValue = pup1HappinessAmount;
		}
		
		//Pup2
		if (pup2LoseHappiness) {
			if (pup2HappinessAmount > 0) {
				pup2HappinessAmount -= loseSpeed;
			} else {
				pup2LoseHappiness = false;
			}
			pup2HappinessSlider.sliderValue = pup2HappinessAmount;
		} else if (pup2GainHappiness) {
			if (pup2HappinessAmount < 1.0f) {
				pup2HappinessAmount += gainSpeed;
			} else {
				pup2GainHappiness = false;
			}
			pup2HappinessSlider.sliderValue = pup2HappinessAmount;
		}
		
	}
	
	
	
	/// <summary>
	/// Fills all four amounts; every slider is set from energyAmount, which is 1 here like the
	/// others.
	/// </summary>
	void MaxOutStats() {
		healthAmount		= 1;
		energyAmount		= 1;
		hungerAmount		= 1;
		thirstAmount 		= 1;
		
		healthSlider.sliderValue = energyAmount;
		energySlider.sliderValue = energyAmount;
		hungerSlider.sliderValue = energyAmount;
		thirstSlider.sliderValue = energyAmount;
	}
	
	/// <summary>
	/// Starting a gain cancels a queued drain start and stops any current drain; the caller queues
	/// the Stop call that ends the gain.
	/// </summary>
	void GainHunger() {
		CancelInvoke("StartLosingHunger");
		gainHunger = true;
		loseHunger = false;
	}
	
	void GainThirst() {
		CancelInvoke("StartLosingThirst");
		gainThirst = true;
		loseThirst = false;
	}
	
	/// <summary>
	/// Reached through the 10 s Invoke in PlayerHit; regeneration then runs until health is full.
	/// </summary>
	void GainHealth() {
		CancelInvoke("StartLosingHealth");
		gainHealth = true;
		loseHealth = false;
	}

	/// <summary>
	/// Cancels any pending stop and regen so that overlapping actions share one drain. Each action
	/// then queues its own StopLosingEnergy; since the next LoseEnergy cancels it, only the most
	/// recent one survives.
	/// </summary>
	void LoseEnergy() {
		CancelInvoke("StopLosingEnergy");
		CancelInvoke("StartGainingEnergy");
		gainEnergy = false;
		loseEnergy = true;
	}
	
	void StopGainingHealth() {
		gainHealth = false;
		CancelInvoke("StartLosingHealth");
		Invoke ("StartLosingHealth", loseDelay);
	}
	
	/// <summary>
	/// Regen starts a third of loseDelay later, 3.33 s with the default of 10.
	/// </summary>
	void StopLosingEnergy() {
		loseEnergy = false;
		Invoke("StartGainingEnergy", loseDelay / 3);
	}
	
	/// <summary>
	/// The drain resumes loseDelay, 10 s, after the meal. An older queued start is not cancelled
	/// here, but GainHunger cancels any still pending at the next meal.
	/// </summary>
	void StopGainingHunger() {
		gainHunger = false;
		Invoke ("StartLosingHunger", loseDelay);
	}	

	void StopGainingThirst() {
		gainThirst = false;
		Invoke ("StartLosingThirst", loseDelay);
	}
	
	void StartLosingHealth() {
		loseHealth = true;
	}
	
	void StartLosingHunger() {
		loseHunger = true;
	}
	
	void StartLosingThirst() {
		loseThirst = true;
	}
	
	void StartGainingEnergy() {
		gainEnergy = true;
	}
	
	/// <summary>
	/// Mate and pup happiness follow the hunger pattern: gaining cancels the queued decay start,
	/// and stopping queues it again loseDelay later.
	/// </summary>
	void MateGainHappiness() {
		CancelInvoke("MateStartLosingHappiness");
		mateLoseHappiness = false;
		mateGainHappiness = true;
	}
	
	void MateStartLosingHappiness() {
		mateLoseHappiness = true;
	}
	
	void MateStopGainingHappiness() {
		mateGainHappiness = false;
		CancelInvoke ("MateStartLosingHappiness");
		Invoke ("MateStartLosingHappiness", loseDelay);
	}
	
	void Pup1GainHappiness() {
		CancelInvoke("Pup1StartLosingHappiness");
		pup1LoseHappiness = false;
		pup1GainHappiness = true;
	}
	
	void Pup1StartLosingHappiness() {
		pup1LoseHappiness = true;
	}
	
	void Pup1StopGainingHappiness() {
		pup1GainHappiness = false;
		CancelInvoke ("Pup1StartLosingHappiness");
		Invoke ("Pup1StartLosingHappiness", loseDelay);
	}
	
	void Pup2GainHappiness() {
		CancelInvoke("Pup2StartLosingHappiness");
		pup2LoseHappiness = false;
		pup2GainHappiness = true;
	}
	
	void Pup2StartLosingHappiness() {
		pup2LoseHappiness = true;
	}
	
	void Pup2StopGainingHappiness() {
		pup2GainHappiness = false;
		CancelInvoke ("Pup2StartLosingHappiness");
		Invoke ("Pup2StartLosingHappiness", loseDelay);
	}
	
	
	
	/// <summary>
	/// Lowers the volume by 0.01 per step until it is at or below 0.01, about 99 steps from full,
	/// then stops rainAudio, the only source passed in.
	/// </summary>
	IEnumerator SoftStopAudio(AudioSource audioToFade) {
		
		while (audioToFade.volume > 0.01f) {
			
			audioToFade.volume -= 0.01f;
			yield return new WaitForSeconds(0.001f);
			
		}
		
		rainAudio.Stop();
		
	}
	
	/// <summary>
	/// Raises the volume by 0.01 per step until it reaches 1, about 100 steps from the 0 set when a
	/// game starts in the den.
	/// </summary>
	IEnumerator SoftStartAudio(AudioSource audioToFade) {
		
		while (audioToFade.volume < 1.0f) {
			audioToFade.volume += 0.01f;
			yield return new WaitForSeconds(0.001f);
		}
		
	}

	
	/// <summary>
	/// Adds thousands separators by slicing the decimal digits from the right in groups of three.
	/// 1234567 has 7 characters and becomes 1,234,567. Up to 3 characters come back unchanged; 16
	/// or more give an empty string.
	/// </summary>
	string GetCommaString (int intAmount) {
		string returnString;
		
		string intAmountAsString = intAmount.ToString();
		
		if (intAmountAsString.Length < 4) {
		
			returnString = intAmountAsString;
		
		} else if (intAmountAsString.Length < 7) { //100,000
			
			returnString = intAmountAsString.Substring(0, intAmountAsString.Length - 3) + ","
								+ intAmountAsString.Substring(intAmountAsString.Length - 3, 3);
			
		} else if (intAmountAsString.Length < 10) { //100,000,000
			
			returnString = intAmountAsString.Substring(0, intAmountAsString.Length - 6) + ","
							+ intAmountAsString.Substring(intAmountAsString.Length - 6, 3) + ","
							+ intAmountAsString.Substring(intAmountAsString.Length - 3, 3);
			
		} else if (intAmountAsString.Length < 13) { //100,000,000,000
		
			returnString = intAmountAsString.Substring(0, intAmountAsString.Length - 9) + ","
							+ intAmountAsString.Substring(intAmountAsString.Length - 9, 3) + ","
							+ intAmountAsString.Substring(intAmountAsString.Length - 6, 3) + ","
							+ intAmountAsString.Substring(intAmountAsString.Length - 3, 3);
			
		} else if (intAmountAsString.Length < 16) { //100,000,000,000,000
			
			returnString = intAmountAsString.Substring(0, intAmountAsString.Length - 12) + ","
							+ intAmountAsString.Substring(intAmountAsString.Length - 12, 3) + ","
							+ intAmountAsString.Substring(intAmountAsString.Length - 9, 3) + ","
							+ intAmountAsString.Substring(intAmountAsString.Length - 6, 3) + ","
							+ intAmountAsString.Substring(intAmountAsString.Length - 3, 3);
			
		} else {
			returnString = string.Empty;
		}
		
		
		
		return returnString;
	}
	
	/// <summary>
	/// Formats seconds as two-digit minutes, seconds and hundredths: 125.37 gives 2 minutes, 5
	/// seconds and 37 hundredths, so 02:05:37. Minutes above 99 print in full.
	/// </summary>
	string GetTimeString(float tempTime) {
		
		double timeFloat = Mathf.FloorToInt(tempTime);
		
		double preDecimal = (tempTime - timeFloat);
		
		int timeModAmount = (int) timeFloat;
		
		int timeMinutesAmount = timeModAmount / 60;    
		int timeSecondAmount = timeModAmount % 60;
		// Hundredths are truncated, not rounded.
		int fraction = (int) (preDecimal * 100.0);
			
		string timeMinutes = string.Empty;
		if (timeMinutesAmount < 10) {
		  timeMinutes = "0" + timeMinutesAmount.ToString();
		} else {
		  timeMinutes = timeMinutesAmount.ToString();
		}
		
		string timeSeconds = string.Empty;
		if (timeSecondAmount < 10) {
		  timeSeconds = "0" + timeSecondAmount.ToString();
		} else {
		  timeSeconds = timeSecondAmount.ToString();
		}
		
		string fractionAmount = string.Empty;
		if (fraction < 10) {
		  fractionAmount = "0" + fraction.ToString();
		} else {
		  fractionAmount = fraction.ToString();
		}
		
		return timeMinutes + ":" + timeSeconds + ":" + fractionAmount;
	}
	
	
	/// <summary>
	/// White-out used on death and on sleep; it fades back 1.5 s later.
	/// </summary>
	void FlashScreen() {
		flashSpriteTween.Play(true);
		Invoke ("UnflashScreen", 1.5f);
	}
	
	void UnflashScreen() {
		flashSpriteTween.Play(false);
	}
	
	/// <summary>
	/// Play then Reset replays the hurt flash from its start on every hit, and UnflashHurt reverses
	/// it 0.2 s later.
	/// </summary>
	void FlashHurt () {
		damageSpriteTween.Play(true);
		damageSpriteTween.Reset();
		Invoke ("UnflashHurt", 0.2f);
	}

	void UnflashHurt () {
		damageSpriteTween.Play(false);
	}
	
	public void ShowDrinkButton (bool doShow) {
		NGUITools.SetActive(drinkButton, doShow);
	}

	
	/// <summary>
	/// Like the other panel switchers, this closes every panel first so only one is open. Defeat
	/// and eaten counts come from prefs. The eggs figure comes from family progress: 1 by default,
	/// 2 once bonded, 3 with the first pup and 4 with the second.
	/// </summary>
	void ShowStatsPanel() {
		DeactivateAllPanels();
		AudioSource.PlayClipAtPoint(uiClickSound, Vector3.zero);
		NGUITools.SetActive(statsPanel, true);
		stats_dinosDefeatedLabel.text = PlayerPrefs.GetInt("DinosDefeated").ToString();
		stats_dinosEatenLabel.text = PlayerPrefs.GetInt("DinosEaten").ToString();
		int numEggsEaten = 1;
		if (hasPup2) {
			numEggsEaten = 4;
		} else if (hasPup1) {
			numEggsEaten = 3;
		} else if (mateIsBonded) {
			numEggsEaten = 2;
		} 
		stats_eggsEatenLabel.text = numEggsEaten.ToString();
		stats_bonesFoundLabel.text = PlayerPrefs.GetInt("BonesFound").ToString() + "/8";
		
		// Chest sprites mirror chestsFound, which holds 8 flags, so there can be at most 8
		// sprites.
		for(int i = 0; i < treasureChestSprites.Length; i++) {
			treasureChestSprites[i].enabled = chestsFound[i];
		}
		
	}
	
	/// <summary>
	/// Parameterless wrappers, each fixing one chest index from 0 to 7.
	/// </summary>
	void OpenChest0 () { OpenChest (0); }
	void OpenChest1 () { OpenChest (1); }
	void OpenChest2 () { OpenChest (2); }
	void OpenChest3 () { OpenChest (3); }
	void OpenChest4 () { OpenChest (4); }
	void OpenChest5 () { OpenChest (5); }
	void OpenChest6 () { OpenChest (6); }
	void OpenChest7 () { OpenChest (7); }
	/// <summary>
	/// A chest not yet found does nothing.
	/// </summary>
	void OpenChest (int chestIndex) {
		if (chestsFound[chestIndex]) {
			ShowAnimalFact(chestIndex);
		}
	}
	
	/// <summary>
	/// Fact titles count from 1, so chest 0 shows Fact #1.
	/// </summary>
	void ShowAnimalFact(int factIndex) {
		AudioSource.PlayClipAtPoint(showFactSoundClip, Vector3.zero);
		NGUITools.SetActive(animalFactPanel, true);
		animalFactPanelTweenScale.Play(true);
		animalFactPanelTweenScale.Reset();
		
		animalFactPanelTitle.text = "Fact #" + (factIndex+1).ToString();
		animalFactLabel.text = animalFacts[factIndex];
	}
	
	void CloseFactPanel() {
		AudioSource.PlayClipAtPoint(uiClickSound2, Vector3.zero);
		NGUITools.SetActive(animalFactPanel, false);
	}
	
	/// <summary>
	/// Starts the map tracker, which DeactivateAllPanels stops by name.
	/// </summary>
	void ShowMapPanel() {
		DeactivateAllPanels();
		AudioSource.PlayClipAtPoint(uiClickSound, Vector3.zero);
		NGUITools.SetActive(mapPanel, true);
		StartCoroutine("UpdatePlayerMapPosition");
	}
	
	/// <summary>
	/// Halves world x and z into map icon coordinates (175/350) twice a second, so a player at x
	/// 350, z -100 sits at 175, -50. The loop also ends by itself once the map panel is inactive.
	/// </summary>
	IEnumerator UpdatePlayerMapPosition() {
		while (mapPanel.activeSelf) {
			Vector3 playPos = curPlayer.transform.position;

			float mapBounds = 175.0f;
			
			map_PlayerIconTransform.localPosition = new Vector3(mapBounds * (playPos.x / 350), mapBounds * (playPos.z / 350), 0);
		
			yield return new WaitForSeconds(0.5f);
		}
		
	}
	
	void ShowInfoPanel() {
		DeactivateAllPanels();
		NGUITools.SetActive(infoPanel, true);
		AudioSource.PlayClipAtPoint(uiClickSound, Vector3.zero);
	}
	
	void ShowSurvivalPanel() {
		NGUITools.SetActive(info_survivalPanel, true);
		NGUITools.SetActive(info_dinoInfoPanel, false);
		NGUITools.SetActive(info_controlsPanel, false);
		
		AudioSource.PlayClipAtPoint(uiClickSound, Vector3.zero);
	}
	
	void ShowControlsPanel() {
		NGUITools.SetActive(info_survivalPanel, false);
		NGUITools.SetActive(info_dinoInfoPanel, false);
		NGUITools.SetActive(info_controlsPanel, true);
		AudioSource.PlayClipAtPoint(uiClickSound, Vector3.zero);
	}
	
	/// <summary>
	/// Opening the creature tab always starts at the first entry.
	/// </summary>
	void ShowDinoInfoPanel() {
		NGUITools.SetActive(info_survivalPanel, false);
		NGUITools.SetActive(info_dinoInfoPanel, true);
		NGUITools.SetActive(info_controlsPanel, false);
		AudioSource.PlayClipAtPoint(uiClickSound, Vector3.zero);
		
		infoDinoIndex = 0;
		ShowDinoInfo();
	}
	
	/// <summary>
	/// Past the last entry, wraps to 0.
	/// </summary>
	void NextDinosaurInfo() {
		infoDinoIndex++;
		AudioSource.PlayClipAtPoint(uiClickSound, Vector3.zero);
		if (infoDinoIndex >= dinosaurInformationArray.Length) {
			infoDinoIndex = 0;
		}
		ShowDinoInfo();
	}
	
	/// <summary>
	/// Below 0, wraps to the last entry.
	/// </summary>
	void LastDinosaurInfo() {
		infoDinoIndex--;
		AudioSource.PlayClipAtPoint(uiClickSound, Vector3.zero);
		if (infoDinoIndex < 0) {
			infoDinoIndex = dinosaurInformationArray.Length-1;
		}
		ShowDinoInfo();
	}
	
	void ShowDinoInfo () {
		var currentInfo = dinosaurInformationArray[infoDinoIndex];
		
		// Names are shown in upper case.
		info_DinoNameLabel.text = currentInfo.dinoName.ToUpper();
		info_DinoPictureSprite.spriteName = currentInfo.dinoPicName;
		info_AggressionSlider.sliderValue = currentInfo.aggressionAmount;
		info_healthSlider.sliderValue = currentInfo.healthAmount;
		info_attackSlider.sliderValue = currentInfo.attackAmount;
		info_speedSlider.sliderValue = currentInfo.speedAmount;
		
	}
	
	/// <summary>
	/// Hides each lock overlay once curLevel reaches the item's level and shows the item's name; a
	/// locked item shows its level instead, as in LVL 5.
	/// </summary>
	void ShowColorsPanel() {
		DeactivateAllPanels();
		AudioSource.PlayClipAtPoint(uiClickSound, Vector3.zero);
		NGUITools.SetActive(altAnimalColorsPanel, true);
		
		for (int i = 0; i < colorUnlockables.Length; i++) {
			
			UnlockableItem currentItem = colorUnlockables[i];
			
			if (curLevel >= currentItem.lockedUntilLevel) {
				NGUITools.SetActive(currentItem.lockPanel, false);
				currentItem.itemLabel.text = currentItem.name;
			} else {
				currentItem.itemLabel.text = "LVL " + currentItem.lockedUntilLevel.ToString();
			}
		}
	}
	
	/// <summary>
	/// Each SetColor method swaps the player material's main texture to altAnimalColors at one less
	/// than its number, so SetColor10 needs ten entries. The choice is not saved; ResetData uses
	/// SetColor1 to restore the first texture.
	/// </summary>
	void SetColor1 () {
		playerMat.mainTexture = altAnimalColors[0];
		AudioSource.PlayClipAtPoint(uiClickSound2, Vector3.zero);
	}
	
	void SetColor2 () {
		playerMat.mainTexture = altAnimalColors[1];
		AudioSource.PlayClipAtPoint(uiClickSound2, Vector3.zero);
	}
	
	void SetColor3 () {
		playerMat.mainTexture = altAnimalColors[2];
		AudioSource.PlayClipAtPoint(uiClickSound2, Vector3.zero);
	}
	
	void SetColor4 () {
		playerMat.mainTexture = altAnimalColors[3];
		AudioSource.PlayClipAtPoint(uiClickSound2, Vector3.zero);
	}
	
	void SetColor5 () {
		playerMat.mainTexture = altAnimalColors[4];
		AudioSource.PlayClipAtPoint(uiClickSound2, Vector3.zero);
	}
	
	void SetColor6 () {
		playerMat.mainTexture = altAnimalColors[5];
		AudioSource.PlayClipAtPoint(uiClickSound2, Vector3.zero);
	}
	
	void SetColor7 () {
		playerMat.mainTexture = altAnimalColors[6];
		AudioSource.PlayClipAtPoint(uiClickSound2, Vector3.zero);
	}
	
	void SetColor8 () {
		playerMat.mainTexture = altAnimalColors[7];
		AudioSource.PlayClipAtPoint(uiClickSound2, Vector3.zero);
	}
	
	void SetColor9 () {
		playerMat.mainTexture = altAnimalColors[8];
		AudioSource.PlayClipAtPoint(uiClickSound2, Vector3.zero);
	}
	
	void SetColor10 () {
		playerMat.mainTexture = altAnimalColors[9];
		AudioSource.PlayClipAtPoint(uiClickSound2, Vector3.zero);
	}

	/// <summary>
	/// Also stops the map tracker by name, so no tracker outlives the map.
	/// </summary>
	void DeactivateAllPanels () {
		NGUITools.SetActive(mapPanel, false);
		NGUITools.SetActive(statsPanel, false);
		NGUITools.SetActive(infoPanel, false);
		NGUITools.SetActive(denPanel, false);
		NGUITools.SetActive(settingsPanel, false);
		NGUITools.SetActive(altAnimalColorsPanel, false);
		StopCoroutine("UpdatePlayerMapPosition");
	}
	
	/// <summary>
	/// Closing the HUD also closes every sub-panel; opening it hides the reset prompt and lands on
	/// the stats panel.
	/// </summary>
	void ToggleHUDPanel() {
		if (hudPanel.activeSelf) {
			DeactivateAllPanels();
			NGUITools.SetActive(hudPanel, false);
		} else {
			NGUITools.SetActive(hudPanel, true);
			NGUITools.SetActive(resetPromptPanel, false);
			ShowStatsPanel();
		}
		
		AudioSource.PlayClipAtPoint(uiClickSound, Vector3.zero);
	}
	
	/// <summary>
	/// The prompt is enabled after ToggleHUDPanel, because opening the HUD hides it.
	/// </summary>
	void PromptForReset () {
		ToggleHUDPanel();
		AudioSource.PlayClipAtPoint(uiClickSound, Vector3.zero);
		NGUITools.SetActive(resetPromptPanel, true);
	}
	
	/// <summary>
	/// Wipes all saved progress and returns level, experience, family, den, chests, treats and
	/// colour to new-game values. PlayerKilled runs the usual death sequence, so the respawn comes
	/// 4.5 s later. denIsDiscovered is cleared below before then, so the player respawns at
	/// playerSpawnPoint.
	/// </summary>
	void ResetData () {
		NGUITools.SetActive(resetPromptPanel, false);
		PlayerPrefs.DeleteAll(); //this goes first
		
		curLevel = 1;
		maxHealth = 100;
		curExperience = 0;
		experienceToNextLevel = 1000;
		
		UpdateExperienceDisplay();
		
		curPlayer.SetAttackDamage(curLevel);
		curPlayer.SetSize(curLevel);
		
		AudioSource.PlayClipAtPoint(uiClickSound, Vector3.zero);
		
		PlayerKilled();
		
		//clear Etc values
		mateAnimal.GetComponent<MateBehaviorController>().ResetMate();
		mateAnimal.transform.position = enemySpawnPoints[Random.Range (0, enemySpawnPoints.Length)].transform.position;
		mateIsBonded	= false;
		mateIsFollowing	= false;
		denIsDiscovered	= false;
		// A new array clears every chest flag.
		chestsFound		= new bool[8];
		for (int i = 0; i < treatCounts.Length; i++) {
			treatCounts[i] = 0;
			treatCountLabels[i].text = treatCounts[i] + "x";
		}
		
		SetColor1();
		
		NGUITools.SetActive(mateLockedPanel, true);
		
		if (hasPup1) {
			Destroy (pup1Animal);
			hasPup1 = false;
			NGUITools.SetActive(pup1LockedPanel, true);
			NGUITools.SetActive(pup1AvailablePanel, true);
		}
		
		if (hasPup2) {
			Destroy (pup2Animal);
			hasPup2 = false;
			NGUITools.SetActive(pup2LockedPanel, true);
			NGUITools.SetActive(pup2AvailablePanel, true);
		}
	}
	
	void CancelReset () {
		NGUITools.SetActive(resetPromptPanel, false);
		AudioSource.PlayClipAtPoint(uiClickSound, Vector3.zero);
	}
	
	/// <summary>
	/// Replays both tweens from their start, so a new message interrupts one still showing.
	/// </summary>
	void MakeAnnouncement (string announceText) {
		announcementLabel.text = announceText;
		announcementLabelAlphaTween.Play(true);
		announcementLabelAlphaTween.Reset();
		announcementLabelPositionTween.Play(true);
		announcementLabelPositionTween.Reset();
	}
	
	/// <summary>
	/// An amount of 150 shows as +150 EXP.
	/// </summary>
	void ShowExperienceGain (string announceText) {
		experienceGainLabel.text = "+" + announceText + " EXP";
		experienceGainLabelAlphaTween.Play(true);
		experienceGainLabelAlphaTween.Reset();
		experienceGainLabelPositionTween.Play(true);
		experienceGainLabelPositionTween.Reset();
	}
	
	
	//main action functions
	public void FoundMate () {
		// The bond button is offered only before bonding; LeftMate hides it again.
		if (!mateIsBonded) {
			NGUITools.SetActive(bondButton, true);
		}
	}
	
	public void LeftMate () {
		NGUITools.SetActive(bondButton, false);
	}
	
	/// <summary>
	/// Bonding is saved as HasMate, which Start reads to place the mate in the den and begin its
	/// happiness decay.
	/// </summary>
	void MakeBond () {
		NGUITools.SetActive(bondButton, false);
		mateAnimal.GetComponent<MateBehaviorController>().FollowPlayer();
		
		PlayerPrefs.SetInt("HasMate", 1);
		mateIsFollowing = true;
		mateIsBonded = true;
		
		mateAnimal.GetComponent<MateBehaviorController>().GetLoved();
		
		MakeAnnouncement("You have been bonded!");
	}
	
	/// <summary>
	/// Runs once. The pup appears at the mate, gets the den centre through SetBornVariables, and is
	/// saved as HasPup1 so that later sessions create it directly in the den.
	/// </summary>
	void BreedPup1() {
		if (!hasPup1) {
			PlayerPrefs.SetInt("HasPup1", 1);
			
			pup1Animal = (GameObject) Instantiate (pup1Prefab, mateAnimal.transform.position, Quaternion.identity);
			pup1Animal.GetComponent<MateFollowBehavior>().SetBornVariables(denCenterTransform.position);
			Instantiate (breedParticles, mateAnimal.transform.position, Quaternion.identity);
			AudioSource.PlayClipAtPoint(breedSound, Vector3.zero);
			hasPup1 = true;
			Invoke ("Pup1StartLosingHappiness", loseDelay);
			NGUITools.SetActive(pup1AvailablePanel, false);
			MakeAnnouncement("You had a tiger cub!");
		}
	}
	
	/// <summary>
	/// Same as BreedPup1, for the second pup and the HasPup2 key.
	/// </summary>
	void BreedPup2() {
		if (!hasPup2) {
			PlayerPrefs.SetInt("HasPup2", 1);
			
			pup2Animal = (GameObject) Instantiate (pup2Prefab, mateAnimal.transform.position, Quaternion.identity);
			pup2Animal.GetComponent<MateFollowBehavior>().SetBornVariables(denCenterTransform.position);
			Instantiate (breedParticles, mateAnimal.transform.position, Quaternion.identity);
			AudioSource.PlayClipAtPoint(breedSound, Vector3.zero);
			hasPup2 = true;
			Invoke ("Pup2StartLosingHappiness", loseDelay);
			NGUITools.SetActive(pup2AvailablePanel, false);
			MakeAnnouncement("You had a tiger cub!");
		}
	}
	
	void SetMateIdle () {
		mateAnimal.GetComponent<MateBehaviorController>().Idle();
	}
	
	void SetMateFollow () {
		mateAnimal.GetComponent<MateBehaviorController>().FollowPlayer();
	}
	
	void SetMateSit () {
		mateAnimal.GetComponent<MateBehaviorController>().Sit();
	}
	
	/// <summary>
	/// These require the pup to exist; pup1Animal and pup2Animal stay null until the pup is bred or
	/// loaded.
	/// </summary>
	void SetPup1Idle () {
		pup1Animal.GetComponent<MateBehaviorController>().Idle();
	}
	
	void SetPup1Follow () {
		pup1Animal.GetComponent<MateBehaviorController>().FollowPlayer();
	}
	
	void SetPup1Sit () {
		pup1Animal.GetComponent<MateBehaviorController>().Sit();
	}
	
	void SetPup2Idle () {
		pup2Animal.GetComponent<MateBehaviorController>().Idle();
	}
	
	void SetPup2Follow () {
		pup2Animal.GetComponent<MateBehaviorController>().FollowPlayer();
	}
	
	void SetPup2Sit () {
		pup2Animal.GetComponent<MateBehaviorController>().Sit();
	}
	
	/// <summary>
	/// Each one feeds the treat kind one less than its number.
	/// </summary>
	void FeedTreat1 () {	SpawnTreat (0); }
	void FeedTreat2 () {	SpawnTreat (1); }
	void FeedTreat3 () {	SpawnTreat (2); }
	
	/// <summary>
	/// Adds and saves one treat; labels show the count followed by x, as in 3x.
	/// </summary>
	void GainTreat (int treatIndex) {
		treatCounts[treatIndex]++;
		treatCountLabels[treatIndex].text = treatCounts[treatIndex] + "x";
		PlayerPrefs.SetInt ("TreatCount" + treatIndex.ToString(), treatCounts[treatIndex]);
	}
	
	/// <summary>
	/// Does nothing when none are left. Otherwise it spends and saves one, drops the treat 6 units
	/// ahead of the player and sends the family to it. Family members are reached in a chain: the
	/// pups only once bonded, and the second pup only with the first.
	/// </summary>
	void SpawnTreat (int treatIndex) {
		
		if (treatCounts[treatIndex] > 0) {
			treatCounts[treatIndex]--;
			treatCountLabels[treatIndex].text = treatCounts[treatIndex] + "x";
			PlayerPrefs.SetInt ("TreatCount" + treatIndex.ToString(), treatCounts[treatIndex]);
			
			var newFood = (GameObject) Instantiate (treatPrefabs[treatIndex], curPlayer.transform.position + curPlayer.transform.forward * 6, Quaternion.identity);
			
			AudioSource.PlayClipAtPoint(treatSpawnSound, Vector3.zero);
			
			if (mateIsBonded) {
				mateAnimal.GetComponent<MateBehaviorController>().EatTreat(newFood);
				if (hasPup1) {
					pup1Animal.GetComponent<MateBehaviorController>().EatTreat(newFood);
					if (hasPup2) {
						pup2Animal.GetComponent<MateBehaviorController>().EatTreat(newFood);
					}
				}
			}
			// Queued for 2 s after any treat, even with no family, in which case
			// FamilyGainHappiness does nothing.
			FamilyGainHappiness(2.0f);
		} 

	}
	
	/// <summary>
	/// The roar animation plays whenever the gate is open. The cooldown, energy cost, family howls
	/// and happiness gain apply only once a mate is bonded.
	/// </summary>
	void PackHowl() {
		if (canPackHowl) {
			if (mateIsBonded) {
				canPackHowl = false;
				Invoke("CanPackHowlAgain", 0.5f);
				familyHowlCooldownSprite.Fire(0.5f);
				LoseEnergy();
				Invoke("StopLosingEnergy", 0.25f);
				mateAnimal.GetComponent<MateBehaviorController>().Howl();
				if (hasPup1) {
					pup1Animal.GetComponent<MateBehaviorController>().Howl();
					if (hasPup2) {
						pup2Animal.GetComponent<MateBehaviorController>().Howl();
					}
				}
				FamilyGainHappiness(2.0f);
			}
			curPlayer.PlayRoarAnimation();
		}
	}
	
	void CanPackHowlAgain () {
		canPackHowl = true;
	}
	
	/// <summary>
	/// Needs both the cooldown and a bond; it costs a 0.5 s cooldown and a 0.25 s energy drain, and
	/// gives 2 s of family happiness.
	/// </summary>
	void PackLove() {
		if (canPackLove && mateIsBonded) {
			canPackLove = false;
			Invoke("CanPackLoveAgain", 0.5f);
			familyTreatCooldownSprite.Fire(0.5f);
			LoseEnergy();
			Invoke("StopLosingEnergy", 0.25f);		
			
			mateAnimal.GetComponent<MateBehaviorController>().GetLoved();
			if (hasPup1) {
				pup1Animal.GetComponent<MateBehaviorController>().GetLoved();
				if (hasPup2) {
					pup2Animal.GetComponent<MateBehaviorController>().GetLoved();
				}
			}
			FamilyGainHappiness(2.0f);
		}
	}
	
	void CanPackLoveAgain () {
		canPackLove = true;
	}
	
	/// <summary>
	/// Sleep sequence, timed from the call: GUI hidden at once, flash at 1 s, time of day flipped
	/// and GUI restored at 1.75 s, unflash at 2.5 s, wake at 4 s, and the action allowed again at 5
	/// s.
	/// </summary>
	void PackSleep() {
		if (canPackSleep) {
			NGUITools.SetActive(allGUIObjects, false);
			Invoke ("FlashScreen", 1.0f);
			Invoke ("ChangeTimeOfDay", 1.75f);
			Invoke ("PackWakeUp", 4f);
			curPlayer.Sleep();
			canPackSleep = false;
			familySleepCooldownSprite.Fire(1.5f);
			Invoke("CanPackSleepAgain", 5f);
			
			if (mateIsBonded) {
				mateAnimal.GetComponent<MateBehaviorController>().GoToSleep();
				if (hasPup1) {
					pup1Animal.GetComponent<MateBehaviorController>().GoToSleep();
					if (hasPup2) {
						pup2Animal.GetComponent<MateBehaviorController>().GoToSleep();
					}
				}
			}
		}
	}

	void CanPackSleepAgain() {
		canPackSleep = true;
	}
	
	/// <summary>
	/// Wakes the player and the same family chain that PackSleep put to sleep.
	/// </summary>
	void PackWakeUp () {
		curPlayer.WakeUp();
		if (mateIsBonded) {
			mateAnimal.GetComponent<MateBehaviorController>().WakeUp();
			if (hasPup1) {
				pup1Animal.GetComponent<MateBehaviorController>().WakeUp();
				if (hasPup2) {
					pup2Animal.GetComponent<MateBehaviorController>().WakeUp();
				}
			}
		}
	}
	
	/// <summary>
	/// Stops any running fade, switches to the opposite lighting at once and restarts the 180 s
	/// cycle, so the next automatic toggle is a full period away. It also shows the GUI that
	/// PackSleep hid.
	/// </summary>
	void ChangeTimeOfDay () {
		NGUITools.SetActive(allGUIObjects, true);
		
		StopCoroutine("SetNighttime");
		StopCoroutine("SetDaytime");
		CancelInvoke("ToggleTimeOfDay");
		InvokeRepeating("ToggleTimeOfDay", 180, 180);
		
		if (isDaytime) {
			InstantNighttime();
		} else {
			InstantDaytime();
		}
	}
	
	/// <summary>
	/// Starts happiness gain for the mate and each pup present, resetting each stop timer to
	/// gainDuration from now, so repeated actions extend the gain instead of stacking timers.
	/// </summary>
	void FamilyGainHappiness(float gainDuration) {
		if (mateIsBonded) {
			MateGainHappiness();
			CancelInvoke("MateStopGainingHappiness");
			Invoke("MateStopGainingHappiness", gainDuration);
			if (hasPup1) {
				Pup1GainHappiness();
				CancelInvoke("Pup1StopGainingHappiness");
				Invoke("Pup1StopGainingHappiness", gainDuration);
				if (hasPup2) {
					Pup2GainHappiness();
					CancelInvoke("Pup2StopGainingHappiness");
					Invoke("Pup2StopGainingHappiness", gainDuration);
				}
			}
		}
	}
	
	//Den
	void ShowFossilPanel() {
		DeactivateAllPanels();
		NGUITools.SetActive(denPanel, true);
		AudioSource.PlayClipAtPoint(uiClickSound, Vector3.zero);
	}
	
	/// <summary>
	/// Switches to den actions. On the first visit it saves DenFound and marks the map. With a mate
	/// bonded it unlocks the family panels: the mate's always, pup1's at level 5 or once owned, and
	/// pup2's only when pup1's condition also holds. Rain and light shafts stop, but isRaining
	/// stays set so ExitDen can bring them back.
	/// </summary>
	public void EnteredDen (){
		isInDen = true;
		NGUITools.SetActive(outsideActions, false);
		NGUITools.SetActive(denActions, true);
		
		if (!denIsDiscovered) {
			MakeAnnouncement("Lair Discovered!");
			denIsDiscovered = true;
			PlayerPrefs.SetInt("DenFound", 1);
			
			denMapIcon.spriteName = "houseIcon";
		}
		
		// A mate following the player switches to den mode on entry.
		if (mateIsFollowing) {
			mateAnimal.GetComponent<MateBehaviorController>().SetDenMode();
		}
		
		if (mateIsBonded) {
			mateAnimal.GetComponent<MateBehaviorController>().EnteredDen();
			
			NGUITools.SetActive(mateLockedPanel, false);
			
			if (curLevel >= pup1UnlockLevel || hasPup1) {
				NGUITools.SetActive(pup1LockedPanel, false);
				if (curLevel >= pup2UnlockLevel || hasPup2) {
					NGUITools.SetActive(pup2LockedPanel, false);
				}
			}
			
			if (hasPup1) {
				pup1Animal.GetComponent<MateBehaviorController>().EnteredDen();
				NGUITools.SetActive(pup1AvailablePanel, false);
				if (hasPup2) {
					pup2Animal.GetComponent<MateBehaviorController>().EnteredDen();
					NGUITools.SetActive(pup2AvailablePanel, false);
				}
			}
		}
		
		if (isRaining) {
			rainParticles.Stop();
			
			// A fade-in still running is stopped first so it does not fight the fade-out.
			StopCoroutine("SoftStartAudio");
			StartCoroutine("SoftStopAudio", rainAudio);
			
		}
		
		godRays.Stop();
		
	}
	
	/// <summary>
	/// Reverses EnteredDen; the null checks skip a pup whose object no longer exists.
	/// </summary>
	public void ExitDen () {
		
		isInDen = false;
		
		if (mateIsBonded) {
			mateAnimal.GetComponent<MateBehaviorController>().ExitDen();
			if (hasPup1 && pup1Animal != null) {
				pup1Animal.GetComponent<MateBehaviorController>().ExitDen();
				if (hasPup2 && pup2Animal != null ) {
					pup2Animal.GetComponent<MateBehaviorController>().ExitDen();
				}
			}
		}
		
		NGUITools.SetActive(outsideActions, true);
		NGUITools.SetActive(denActions, false);
		
		if (isRaining) {
			rainParticles.Play();
			
			// Stopping the fade-out before Play keeps its final Stop from silencing the restarted
			// audio.
			StopCoroutine("SoftStopAudio");
			rainAudio.Play();
			StartCoroutine("SoftStartAudio", rainAudio);
			
		}
		
		godRays.Play();
	}
	
	public Vector3 GetDenCenter () {
		
		return denCenterTransform.position;
		
	}
	
	/// <summary>
	/// Returns the first damage text whose UIFollowTarget has no target, treating that one as free;
	/// returns null when every one is in use, so callers must handle null.
	/// </summary>
	public HUDText GetFreeDamageText () {
		
		foreach(HUDText damageText in damageTexts) {
			if (damageText.GetComponent<UIFollowTarget>().target == null) {
				return damageText;
			}
		}
		
		return null;
		
	}

	
	void ShowSettingsPanel() {
		DeactivateAllPanels();
		NGUITools.SetActive(settingsPanel, true);
		HandleVolumeSprites();
		AudioSource.PlayClipAtPoint(uiClickSound, Vector3.zero);
	}
	
	/// <summary>
	/// Fills the first volumeLevel slots: at level 7, slots 0 to 6 are filled.
	/// </summary>
	void HandleVolumeSprites() {
		for(int i = 0; i < volumeSprites.Length; i++) {
			if (i < volumeLevel) {
				volumeSprites[i].spriteName = "Slot2Filled";
			} else {
				volumeSprites[i].spriteName = "Slot 2";
			}
		}
	}
	
	/// <summary>
	/// Volume moves in tenths; level 7 sets AudioListener.volume to 0.7.
	/// </summary>
	void VolumeUp () {
		if (volumeLevel < volumeSprites.Length) {
			volumeLevel++;
			HandleVolumeSprites();
			AudioListener.volume = (volumeLevel / 10.0f);
			AudioSource.PlayClipAtPoint(volumeUpSoundClip, Vector3.zero);
		}
	}
	
	void VolumeDown () {
		if (volumeLevel > 0) {
			volumeLevel--;
			HandleVolumeSprites();
			AudioListener.volume = (volumeLevel / 10.0f);
			AudioSource.PlayClipAtPoint(volumeDownSoundClip, Vector3.zero);
		}
	}
	
	/// <summary>
	/// The choice is saved as ControlSettings 0 and passed to the player. Start calls one of these
	/// while initSet is still true, which skips the click and clears the flag.
	/// </summary>
	void SetDualJoysticks () {
		
		
		dualJoysticks[0].SetActive(true);
		dualJoysticks[1].SetActive(true);
		singleJoystick.SetActive(false);
		curPlayer.SetDualJoysticks(true);
		
		PlayerPrefs.SetInt ("ControlSettings", 0);
		
		if (!initSet) {
			AudioSource.PlayClipAtPoint(uiClickSound3, Vector3.zero);
		} else {
			initSet = false;
		}
	}
	
	/// <summary>
	/// Single-stick counterpart, saving ControlSettings 1.
	/// </summary>
	void SetSingleJoysticks () {
		
		dualJoysticks[0].SetActive(false);
		dualJoysticks[1].SetActive(false);
		singleJoystick.SetActive(true);
		curPlayer.SetDualJoysticks(false);
		
		PlayerPrefs.SetInt ("ControlSettings", 1);
		
		if (!initSet) {
			AudioSource.PlayClipAtPoint(uiClickSound3, Vector3.zero);
		} else {
			initSet = false;
		}
	}
	
	void VisitFacebook () {
		Application.OpenURL("http://www.facebook.com/garsaria");
	}
	
	void VisitTwitter () {
		Application.OpenURL("http://www.twitter.com/garsaria");
	}
	
	void MoreGames() {
		Application.OpenURL("market://search?q=garsaria");
	}
	
	void RateThisGame() {
		myUnirateHandler.UniRateUserWantToRate();
	}
	
	void VisitGame1 () {
		Application.OpenURL("market://details?q=pname:com.garsaria.dinosaursimulator");
	}

	void VisitGame2 () {
		Application.OpenURL("market://details?q=pname:com.garsaria.wolfsimulator");
	}
	
	
}
