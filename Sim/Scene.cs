// Builds the game's scene in code, as Unity's scene loading would: every object, component and
// serialized field is set while the engine is loading, then the objects are woken together.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class Scene
{
	/// <summary>
	/// DeclaredOnly limits each lookup to one class, so Set and NameClipsAndSounds climb BaseType
	/// themselves to reach inherited fields.
	/// </summary>
	private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

	// Every object built by name, GUI objects by their SimManager field's name.
	public readonly Dictionary<string, GameObject> Named = new Dictionary<string, GameObject>();
	/// <summary>
	/// Joysticks under the short names speed, turn and full, which Game's stick command looks up.
	/// </summary>
	public readonly Dictionary<string, UIJoystick> Joysticks = new Dictionary<string, UIJoystick>();
	public readonly GameObject Player, Gui;
	public readonly PlayerController PlayerController;
	public readonly SimManager SimManager;

	public Scene()
	{
		// While Loading is on, activating or deactivating objects sends no Awake, OnEnable or
		// OnDisable, so every field set below is in place before the first Awake at Engine.Wake.
		Engine.Loading = true;
		GameObject camera = Make("MainCamera", null, 0, 0, "MainCamera");
		camera.AddComponent<Camera>();
		GameObject rain = Make("Rain", null, 0, 0);
		GameObject rainAudio = Make("RainAudio", null, 0, 0);
		rainAudio.AddComponent<AudioSource>().clip = new AudioClip("rain");
		GameObject godRays = Make("GodRays", null, 0, 0);
		godRays.AddComponent<ParticleSystem>().Play();
		GameObject egg = Make("Egg", null, 0, 5, "Egg");
		Sphere(egg, 0.5f, true);
		GameObject water = Make("Water", null, 0, 20, "Water");
		Box(water, new Vector3(12, 4, 6), Vector3.zero, true);
		water.AddComponent<Renderer>().material = new Material();
		water.AddComponent<RunTexture>().offsetSpeed = 0.01f;
		Transform prefabs = Make("Prefabs", null, 0, 0).transform;
		// Everything under Prefabs stays inactive in the hierarchy: these templates get no Awake,
		// Update or trigger message, and Game's look skips them.
		prefabs.gameObject.SetActive(false);

		GameObject[] chests = new GameObject[8];
		Transform[] chestPoints = new Transform[8];
		for(int i = 0; i < 8; i++)
		{
			chests[i] = Make("Chest" + i, prefabs, 0, 0, "Fossil");
			Sphere(chests[i], 1, true);
			chests[i].AddComponent<CollectableFossil>().index = i;
			Set(chests[i].AddComponent<RotateConstantly>(), "rotationSpeed", 2f);
			// Spawn point i stands at x = 30 i, with z = -15 for the first and -80 for the rest:
			// point 2 is at (60, 0, -80).
			chestPoints[i] = Make("ChestSpawnPoint" + i, null, 30 * i, i == 0 ? -15 : -80).transform;
		}

		GameObject spawnPoints = Make("EnemySpawnPoints", null, 0, 0);
		// With the holder inactive, the spawn point under it and its trigger sphere stay asleep
		// until something activates the holder.
		spawnPoints.SetActive(false);
		GameObject spawnPoint = Make("EnemySpawnPoint", spawnPoints.transform, 70, 0);
		Sphere(spawnPoint, 5, true);
		GameObject wall = Make("EnemyWall", null, 90, 0, "EnemyWall");
		Box(wall, new Vector3(2, 10, 100), Vector3.zero, true);
		GameObject barn = Make("BarnSpawnPoint", null, 0, 100);
		Sphere(barn, 5, true);
		barn.AddComponent<ProximityBarnSpawner>();
		GameObject den = Make("Den", null, -60, 0, "Den");
		Box(den, new Vector3(16, 6, 16), Vector3.zero, true);
		GameObject pool = Make("DinoPool", null, 0, 0);
		pool.SetActive(false);

		Player = Make("Player", null, 0, 0, "Player");
		Player.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
		Player.AddComponent<Rigidbody>();
		// The player's 2 by 2 by 4 box is centred one unit up and, unlike the spheres around it,
		// is not a trigger.
		Box(Player, new Vector3(2, 2, 4), new Vector3(0, 1, 0), false);
		Player.AddComponent<Animation>();
		Player.AddComponent<AudioSource>();
		PlayerController = Player.AddComponent<PlayerController>();
		// Set reaches private and inherited fields by name; public fields such as camTarget are
		// assigned directly.
		Set(PlayerController, "animationBody", Player.GetComponent<Animation>());
		Set(PlayerController, "myHudText", Player.AddComponent<HUDText>());
		// Detector takes the distance ahead of the player and then the radius: the roar sphere
		// sits at the player's centre with radius 6.
		Set(PlayerController, "mouthCollider", Detector("Mouth", 2.5f, 1, "BiteDetector"));
		Set(PlayerController, "swipeCollider", Detector("Swipe", 2.5f, 2, "SwipeDetector"));
		Set(PlayerController, "roarCollider", Detector("Roar", 0, 6, "RoarDetector"));
		Sphere(Make("SpawnEnabler", Player.transform, 0, 0, "SpawnEnabler"), 30, true);
		Transform treatPosition = Make("MouthTreatPosition", Player.transform, 0, 2.5f).transform;
		treatPosition.localPosition = new Vector3(0, 1, 2.5f);
		Set(PlayerController, "mouthTreatPosition", treatPosition);
		Set(PlayerController, "upperBodyTransform", Make("UpperBody", Player.transform, 0, 0).transform);
		PlayerController.camTarget = Make("CamTarget", Player.transform, 0, 0).transform;
		Set(PlayerController, "levelUpParticleEffect", Particles("LevelUpParticles", Player.transform));
		Set(PlayerController, "attackParticleEffect", Particles("AttackParticles", Player.transform));
		// Because these are set here, NameClipsAndSounds, which fills only null fields, leaves
		// them as they are.
		Set(PlayerController, "idleClipNames", new string[] { "idle", "idle2" });
		Set(PlayerController, "runClipSpeed", 1f);

		GameObject mate = Family("Mate", null, "Mate");
		Sphere(mate, 4, true);
		GameObject breedParticles = Make("BreedParticles", prefabs, 0, 0);
		breedParticles.AddComponent<ParticleSystem>().loop = false;
		GameObject[] treats = new GameObject[3];
		for(int i = 0; i < 3; i++)
		{
			treats[i] = Make("Treat" + (i + 1), prefabs, 0, 0);
		}

		GameObject manager = Make("SimManager", null, 0, 0);
		SimManager = manager.AddComponent<SimManager>();
		Set(SimManager, "myUnirateHandler", Make("UniRate", null, 0, 0).AddComponent<UniRate>());
		Set(SimManager, "playerSpawnPoint", Make("PlayerSpawnPoint", null, 0, 0).transform);
		Set(SimManager, "denCenterTransform", Make("DenCenter", null, -60, 0).transform);
		Set(SimManager, "gameDirLight", Make("Sun", null, 0, 0).AddComponent<Light>());
		Set(SimManager, "gamePointLight", Make("Lamp", null, 0, 0).AddComponent<Light>());
		Set(SimManager, "rainParticles", rain.AddComponent<ParticleSystem>());
		Set(SimManager, "rainAudio", rainAudio.GetComponent<AudioSource>());
		Set(SimManager, "godRays", godRays.GetComponent<ParticleSystem>());
		Set(SimManager, "curPlayer", PlayerController);
		// The same Material object goes on the player's Renderer and into playerMat, so a texture
		// set through either is seen by both.
		Material playerMat = new Material();
		Player.AddComponent<Renderer>().material = playerMat;
		Set(SimManager, "playerMat", playerMat);
		Set(SimManager, "dinoPoolHolder", pool.transform);
		Set(SimManager, "enemySpawnPointHolder", spawnPoints);
		Set(SimManager, "enemySpawnPoints", new ProximityEnemySpawner[] { spawnPoint.AddComponent<ProximityEnemySpawner>() });
		Set(SimManager, "fossilPrefabs", chests);
		Set(SimManager, "fossilSpawnPoints", chestPoints);
		Set(SimManager, "mateAnimal", mate);
		Set(SimManager, "breedParticles", breedParticles);
		Set(SimManager, "pup1Prefab", Family("Cub1", prefabs, "Puppy"));
		Set(SimManager, "pup2Prefab", Family("Cub2", prefabs, "Puppy"));
		Set(SimManager, "treatPrefabs", treats);
		Set(SimManager, "daytime_fogColor", new Color(0.7f, 0.8f, 0.9f));
		Set(SimManager, "daytime_AmbientLightColor", new Color(0.8f, 0.8f, 0.75f));
		Set(SimManager, "daytime_BackgroundColor", new Color(0.5f, 0.7f, 1f));
		Set(SimManager, "nighttime_fogColor", new Color(0.05f, 0.05f, 0.15f));
		Set(SimManager, "nighttime_AmbientLightColor", new Color(0.2f, 0.2f, 0.35f));
		Set(SimManager, "nighttime_BackgroundColor", new Color(0.02f, 0.02f, 0.1f));
		// Three packs go to enemyDinosaurList, but there are four infos: the fourth animal, Pig,
		// becomes barnAnimal instead of a pack.
		SimManager.Dinosaurs[] packs = new SimManager.Dinosaurs[3];
		SimManager.DinoInfo[] infos = new SimManager.DinoInfo[4];
		string[] names = { "Boar", "Deer", "Rabbit", "Pig" };
		EnemyBehaviorController.BehaveType[] behaviours = { EnemyBehaviorController.BehaveType.Aggressive, EnemyBehaviorController.BehaveType.Evasive, EnemyBehaviorController.BehaveType.Neutral, EnemyBehaviorController.BehaveType.Neutral };
		int[] maxHealths = { 10, 8, 4, 4 };
		int[] attackDamages = { 5, 3, 2, 2 };
		for(int i = 0; i < 4; i++)
		{
			// Boar and Deer are tagged Enemy, and Rabbit and Pig are tagged Snack; Math.Min gives
			// enemyIndex 0, 1, 2 and 2, so the last two share an index.
			GameObject prefab = Animal(names[i], prefabs, i < 2 ? "Enemy" : "Snack", behaviours[i], maxHealths[i], attackDamages[i], Math.Min(i, 2));
			SimManager.Dinosaurs pack = new SimManager.Dinosaurs { dinoPrefab = prefab, amountToPool = 3, minToSpawn = 1, maxToSpawn = 2 };
			if(i < 3)
			{
				packs[i] = pack;
			}
			else
			{
				Set(SimManager, "barnAnimal", pack);
			}
			// Aggression falls by a quarter and health by a fifth per kind: Rabbit (i = 2) gets
			// 0.5 and 0.6, and the picture name rabbitPic.
			infos[i] = new SimManager.DinoInfo { dinoName = names[i], dinoPicName = names[i].ToLower() + "Pic", aggressionAmount = 1 - i / 4f, healthAmount = 1 - i / 5f };
		}
		Set(SimManager, "enemyDinosaurList", packs);
		Set(SimManager, "dinosaurInformationArray", infos);
		Texture[] colors = new Texture[10];
		for(int i = 0; i < 10; i++)
		{
			colors[i] = new Texture("Color" + (i + 1));
		}
		Set(SimManager, "altAnimalColors", colors);

		// The GUI root must exist before the first GuiItem call, since every GUI object is made
		// under it.
		Gui = Make("allGUIObjects", null, 0, 0);
		Set(SimManager, "allGUIObjects", Gui);
		SimManager.UnlockableItem[] unlockables = new SimManager.UnlockableItem[10];
		for(int i = 0; i < 10; i++)
		{
			// Color i + 1 stays locked until level i + 1, and Game's SetColorN reads entry N - 1,
			// so SetColor1 checks colorUnlockables[0].
			unlockables[i] = new SimManager.UnlockableItem { name = "Color " + (i + 1), lockedUntilLevel = i + 1 };
			// Naming the panel with its index is what lets Game's Tap find a lock panel through
			// Named.
			unlockables[i].lockPanel = (GameObject)GuiItem("colorUnlockables[" + i + "].lockPanel", typeof(GameObject));
			unlockables[i].itemLabel = (UILabel)GuiItem("colorUnlockables[" + i + "].itemLabel", typeof(UILabel));
		}
		// The array is set before FillGui, and its element type is not a GUI type, so FillGui
		// leaves it alone.
		Set(SimManager, "colorUnlockables", unlockables);
		FillGui();
		// The joysticks come after FillGui, which made the dualJoysticks[0], dualJoysticks[1] and
		// singleJoystick objects; Named throws KeyNotFoundException for a name not yet built.
		PlayerController.speedJoystick = Joystick("speed", "dualJoysticks[0]");
		PlayerController.turnJoystick = Joystick("turn", "dualJoysticks[1]");
		PlayerController.fullJoystick = Joystick("full", "singleJoystick");
		// These start hidden, and because Loading is still on, SetActive(false) sends no
		// OnDisable; Game's Tap reads drinkButton and bondButton from this state.
		foreach(string hidden in new string[] { "hudPanel", "statsPanel", "mapPanel", "infoPanel", "info_dinoInfoPanel", "info_controlsPanel", "denPanel", "settingsPanel", "altAnimalColorsPanel", "resetPromptPanel", "targetPanel", "drinkButton", "bondButton", "denActions", "animalFactPanel" })
		{
			Named[hidden].SetActive(false);
		}
		for(int i = 0; i < 8; i++)
		{
			// The chest sprites are disabled while their objects stay active.
			Named["treasureChestSprites[" + i + "]"].GetComponent<UISprite>().enabled = false;
		}
		// Names are filled after every object exists and before Wake, so Awake already sees them.
		NameClipsAndSounds();
		Engine.Wake();
	}

	private GameObject Make(string name, Transform parent, float x, float z, string tag = "Untagged")
	{
		GameObject go = new GameObject(name);
		go.tag = tag;
		go.transform.parent = parent;
		go.transform.localScale = Vector3.one;
		// Every object starts at height 0; callers that need height set localPosition again
		// afterwards.
		go.transform.localPosition = new Vector3(x, 0, z);
		// A later object with a name already used replaces the earlier entry, so for each animal's
		// Perimeter, DamageTextPosition and StunnedParticles only the last one made stays in
		// Named.
		Named[name] = go;
		return go;
	}

	private static void Set(object target, string field, object value)
	{
		Type type = target.GetType();
		// The search climbs base types until one declares the field; if none does, type becomes
		// null and the next GetField throws NullReferenceException.
		while(type.GetField(field, Fields) == null)
		{
			type = type.BaseType;
		}
		type.GetField(field, Fields).SetValue(target, value);
	}

	private static SphereCollider Sphere(GameObject go, float radius, bool trigger)
	{
		SphereCollider sphere = go.AddComponent<SphereCollider>();
		sphere.radius = radius;
		sphere.isTrigger = trigger;
		return sphere;
	}

	private static BoxCollider Box(GameObject go, Vector3 size, Vector3 center, bool trigger)
	{
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = size;
		box.center = center;
		box.isTrigger = trigger;
		return box;
	}

	private ParticleSystem Particles(string name, Transform parent)
	{
		ParticleSystem particles = Make(name, parent, 0, 0).AddComponent<ParticleSystem>();
		// Effects made here play once instead of looping.
		particles.loop = false;
		return particles;
	}

	// The player's mouth, swipe and roar triggers: closed until an action opens them.
	private SphereCollider Detector(string name, float forward, float radius, string tag)
	{
		GameObject go = Make(name, Player.transform, 0, forward, tag);
		// Make put the detector at ground height; this raises it by one unit and keeps the forward
		// offset.
		go.transform.localPosition = new Vector3(0, 1, forward);
		SphereCollider sphere = Sphere(go, radius, true);
		// The engine's overlap test skips disabled colliders.
		sphere.enabled = false;
		Set(go.AddComponent<PlayerAttackDetectScript>(), "playerScript", PlayerController);
		return sphere;
	}

	// An animal of the pools: the same parts for every kind, stats as given.
	private GameObject Animal(string name, Transform parent, string tag, EnemyBehaviorController.BehaveType behaviour, int maxHealth, int attackDamage, int enemyIndex)
	{
		GameObject go = Make(name, parent, 0, 0, tag);
		go.AddComponent<Rigidbody>();
		// Every kind of animal gets the same solid 1.5 by 1.5 by 3 box.
		Box(go, new Vector3(1.5f, 1.5f, 3), Vector3.zero, false);
		Animation animation = go.AddComponent<Animation>();
		go.AddComponent<AudioSource>();
		EnemyBehaviorController controller = go.AddComponent<EnemyBehaviorController>();
		EnemyIdleBehavior idle = go.AddComponent<EnemyIdleBehavior>();
		EnemyAggressiveScript aggressive = go.AddComponent<EnemyAggressiveScript>();
		EnemyEvasiveBehavior evasive = go.AddComponent<EnemyEvasiveBehavior>();
		// Only the idle behaviour starts enabled; the aggressive and evasive ones and SmoothLookAt
		// start off.
		aggressive.enabled = false;
		evasive.enabled = false;
		go.AddComponent<SmoothLookAt>().enabled = false;
		Set(controller, "myBehavior", behaviour);
		Set(controller, "myIdleBehavior", idle);
		Set(controller, "myAgressiveBehavior", aggressive);
		Set(controller, "myEvasiveBehavior", evasive);
		controller.enemyIndex = enemyIndex;
		Set(idle, "myAnimation", animation);
		Set(evasive, "myAnimation", animation);
		Set(aggressive, "myAnimation", animation);
		aggressive.enemyName = name;
		Set(aggressive, "maxHealth", maxHealth);
		Set(aggressive, "attackDamage", attackDamage);
		// Only maxHealth and attackDamage vary by kind; distance 3, speed 6 and 150 experience are
		// shared by all.
		Set(aggressive, "attackDistance", 3f);
		Set(aggressive, "movementSpeed", 6f);
		Set(aggressive, "myExperience", 150);
		GameObject perimeter = Make("Perimeter", go.transform, 0, 0);
		Sphere(perimeter, 8, true);
		// A trigger sphere of radius 8 reports to this animal's controller.
		Set(perimeter.AddComponent<PerimeterDetectionScript>(), "myBehaviorController", controller);
		Transform damageTextPosition = Make("DamageTextPosition", go.transform, 0, 0).transform;
		damageTextPosition.localPosition = new Vector3(0, 3, 0);
		Set(aggressive, "myDamageTextPosition", damageTextPosition);
		Set(aggressive, "myStunnedParticleEffect", Particles("StunnedParticles", go.transform));
		return go;
	}

	// The mate and the cubs: one wandering, following and sitting animal.
	private GameObject Family(string name, Transform parent, string tag)
	{
		GameObject go = Make(name, parent, 0, 0, tag);
		go.AddComponent<Rigidbody>();
		Animation animation = go.AddComponent<Animation>();
		go.AddComponent<AudioSource>();
		MateBehaviorController controller = go.AddComponent<MateBehaviorController>();
		MateIdleBehavior idle = go.AddComponent<MateIdleBehavior>();
		MateFollowBehavior follow = go.AddComponent<MateFollowBehavior>();
		follow.enabled = false;
		go.AddComponent<SmoothLookAt>().enabled = false;
		Set(controller, "myAnimation", animation);
		Set(controller, "myIdleBehavior", idle);
		Set(controller, "myFollowBehavior", follow);
		Set(controller, "myLoveParticles", Particles("LoveParticles", go.transform));
		Set(idle, "myAnimation", animation);
		Set(follow, "myAnimation", animation);
		// Cubs get a solid box here; the mate gets only the trigger sphere its caller adds.
		if(tag == "Puppy")
		{
			Box(go, new Vector3(1.5f, 1.5f, 3), Vector3.zero, false);
		}
		return go;
	}

	private object GuiItem(string name, Type type)
	{
		// Each GUI item is a new object under the GUI root with the given name; for GameObject and
		// Transform the object or its transform is returned with no component added.
		GameObject go = Make(name, Gui.transform, 0, 0);
		if(type == typeof(GameObject))
		{
			return go;
		}
		if(type == typeof(Transform))
		{
			return go.transform;
		}
		// A SkillButton also gets a UISprite, so Print reports its sprite, visibility and fill.
		if(type == typeof(SkillButton))
		{
			go.AddComponent<UISprite>();
		}
		// These two labels get alpha and position tweens as well as the component added last.
		if(name == "announcementLabel" || name == "experienceGainLabel")
		{
			go.AddComponent<TweenAlpha>();
			go.AddComponent<TweenPosition>();
		}
		if(type == typeof(HUDText))
		{
			go.AddComponent<UIFollowTarget>();
		}
		// The type is known only at run time, so AddComponent<T> is closed over it by reflection,
		// and the new component is returned.
		return typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(type).Invoke(go, null);
	}

	// Every SimManager field of a GUI type still empty gets its own object under the GUI root.
	private void FillGui()
	{
		Type[] guiTypes = { typeof(GameObject), typeof(UILabel), typeof(UISlider), typeof(UISprite), typeof(SkillButton), typeof(TweenAlpha), typeof(TweenScale), typeof(HUDText), typeof(Transform) };
		// An array field needs its length here; a GUI-typed array missing from this table makes
		// the indexer throw KeyNotFoundException.
		Dictionary<string, int> lengths = new Dictionary<string, int> { { "dualJoysticks", 2 }, { "volumeSprites", 10 }, { "treatCountLabels", 3 }, { "treatCooldownSprite", 3 }, { "damageTexts", 3 }, { "treasureChestSprites", 8 } };
		foreach(FieldInfo field in typeof(SimManager).GetFields(Fields))
		{
			Type type = field.FieldType.IsArray ? field.FieldType.GetElementType() : field.FieldType;
			// Fields that are already set, such as allGUIObjects, are kept, and fields of other
			// types are skipped.
			if(field.GetValue(SimManager) != null || Array.IndexOf(guiTypes, type) < 0)
			{
				continue;
			}
			if(!field.FieldType.IsArray)
			{
				field.SetValue(SimManager, GuiItem(field.Name, type));
				continue;
			}
			Array items = Array.CreateInstance(type, lengths[field.Name]);
			for(int i = 0; i < items.Length; i++)
			{
				// Items are named with their index, such as treasureChestSprites[3], which is how
				// the constructor finds them in Named.
				items.SetValue(GuiItem(field.Name + "[" + i + "]", type), i);
			}
			field.SetValue(SimManager, items);
		}
	}

	private UIJoystick Joystick(string name, string guiName)
	{
		// The joystick is added to an existing GUI object and registered for Game in one step.
		return Joysticks[name] = Named[guiName].AddComponent<UIJoystick>();
	}

	// Clip and sound names are free: each empty one is named after its field.
	private void NameClipsAndSounds()
	{
		foreach(GameObject go in Engine.objects)
		{
			foreach(Component component in go.components)
			{
				// The loop climbs from the component's class up to, but not including,
				// MonoBehaviour; components that are not MonoBehaviours never enter it.
				for(Type type = component.GetType(); type != typeof(MonoBehaviour) && component is MonoBehaviour; type = type.BaseType)
				{
					foreach(FieldInfo field in type.GetFields(Fields))
					{
						if(field.GetValue(component) != null || !(field.IsPublic || field.IsDefined(typeof(SerializeField), false)))
						{
							continue;
						}
						// A string field gets its own name, a string array gets two names (a field
						// idle gets idle0 and idle1), and an AudioClip gets a clip named after the
						// field.
						if(field.FieldType == typeof(string))
						{
							field.SetValue(component, field.Name);
						}
						else if(field.FieldType == typeof(string[]))
						{
							field.SetValue(component, new string[] { field.Name + "0", field.Name + "1" });
						}
						else if(field.FieldType == typeof(AudioClip))
						{
							field.SetValue(component, new AudioClip(field.Name));
						}
					}
				}
			}
		}
	}
}
