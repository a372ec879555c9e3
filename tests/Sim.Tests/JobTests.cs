// One test for each job the player does, from the start to the family and the saves, played
// through the Sim program's scene and commands.
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class JobTests
{
	[Fact]
	public void Job01_StartShowsTheHudAndRestoresSavedProgress()
	{
		// With no saved values the HUD shows the starting bars, level 1 needs 1,000 experience,
		// and DinoPool holds 12 animals.
		Play fresh = new Play(5);
		string shown = fresh.Do();
		foreach(string line in new[] { "experienceLabel: 0/1,000", "healthSlider: 1.00", "hungerSlider: 0.50", "thirstSlider: 0.50", "energySlider: 1.00", "treatCountLabels[0]: 0x" })
		{
			Assert.Contains(line, shown);
		}
		Assert.Equal(12, fresh["DinoPool"].transform.children.Count);
		Assert.True(fresh["EnemySpawnPoints"].activeSelf);

		// With a saved level of 3 the bar reads 1,400. Level 1 shows 1,000 and level 2 shows 1,200
		// (Job11), so each level adds 200. DenFound=1 and HasMate=1 put the player at x = -60
		// heading 180, with the mate at the same x.
		Play saved = new Play(5, "curLevel=3 curExperience=200 DenFound=1 TreatCount0=2 HasMate=1");
		shown = saved.Do();
		foreach(string line in new[] { "stats_levelLabel: 3", "experienceLabel: 200/1,400", "treatCountLabels[0]: 2x", "denActions shown", "player at (-60.0, 0.0, 0.0) heading 180" })
		{
			Assert.Contains(line, shown);
		}
		Assert.Equal(-60, saved["Mate"].transform.position.x, 1);
	}

	[Fact]
	public void Job02_KeysAndJoysticksMoveThePlayer()
	{
		Play play = new Play(5);
		// A second of W from the origin ends near z = 6.5, so the walk covers about 6.5 units a
		// second; a second of S only brings the player back about 3, to near 3.5.
		play.Do("hold W 1");
		Assert.InRange(play.Player.position.z, 6.4f, 6.7f);
		play.Do("hold S 1");
		Assert.InRange(play.Player.position.z, 3.4f, 3.7f);
		// Half a second of D turns the heading to about 50 degrees. A full second of A turns about
		// 100 back through 0 to near 310, because eulerAngles wraps into 0 to 360.
		play.Do("hold D 0.5");
		Assert.InRange(play.Player.eulerAngles.y, 40, 60);
		play.Do("hold A 1");
		Assert.InRange(play.Player.eulerAngles.y, 300, 320);

		play.Stand(0, 0, 0);
		// L with W held starts a run: in 0.5 s the player reaches z 12.5 to 14 and the run
		// cooldown is partly filled; 2.5 s later the energy bar reads 0.80.
		play.Do("down W", "press L", "wait 0.5");
		Assert.InRange(play["runCooldownSprite"].GetComponent<UISprite>().fillAmount, 0.1f, 0.9f);
		Assert.InRange(play.Player.position.z, 12.5f, 14);
		Assert.Contains("energySlider: 0.80", play.Do("wait 2.5", "up W"));
		float run = play.Player.position.z;
		play.Do("hold W 1");
		// Precision 0 rounds both sides to whole numbers, so a gain of about 6.5 to 7.5 passes;
		// once the run is over, W walks at the normal pace again.
		Assert.Equal(6.6f, play.Player.position.z - run, 0);

		play.Stand(0, 0, 0);
		// The speed stick at (0, 64) moves the player about 12 units in a second. The short wait
		// after release must leave that total unchanged at whole-number precision.
		play.Do("stick speed 0 64", "wait 1", "stick speed 0 0", "wait 0.1");
		Assert.Equal(12f, play.Player.position.z, 0);
		// In single joystick mode the speed stick moves nothing, so z stays at 12; the full stick
		// then adds another 12, to 24.
		Assert.Contains("singleJoystick shown", play.Do("tap SetSingleJoysticks", "stick speed 0 64", "wait 1"));
		Assert.Equal(12f, play.Player.position.z, 0);
		play.Do("stick full 0 64", "wait 1");
		Assert.Equal(24f, play.Player.position.z, 0);
	}

	[Fact]
	public void Job03_SwipeHurtsAnEnemyEatsASnackAndPouncesWhenRunning()
	{
		Play play = new Play(2);
		play.Meet("Boar", 4);
		// A swipe at a boar met at 4 deals 1 or 2 damage and puts the boar's name in the target
		// panel.
		string swipe = play.Do("press J", "wait 0.3");
		Assert.Matches("damageTexts\\[0\\] shows (1|2)", swipe);
		Assert.Contains("targetPanel shown", swipe);
		Assert.Contains("targetNameLabel: Boar", swipe);

		Play snack = new Play(8);
		snack.Meet("Rabbit", 4);
		// One swipe kills and eats a rabbit: 150 experience, and DinosEaten is saved.
		Assert.Contains("experienceLabel: 150/1,000", snack.Do("press J", "wait 0.6"));
		Assert.Contains("DinosEaten=1", snack.Saves);

		Play pounce = new Play(5);
		pounce.Do("down W", "press L", "wait 0.5", "press J", "wait 0.3");
		// A swipe while running is a pounce: from the run's 13.7 or so it carries the player 14 to
		// 18 units further along z.
		Assert.InRange(pounce.Player.position.z, 13.7f + 14, 13.7f + 18);
	}

	[Fact]
	public void Job04_BiteEatsTheEggHurtsAnEnemyAndEatsADeadOne()
	{
		Play play = new Play(2);
		// A bite with nothing else near eats the egg: 150 experience, hunger past 0.52, and the
		// egg hidden.
		string egg = play.Do("press H", "wait 0.5");
		Assert.Contains("experienceGainLabel: +150 EXP", egg);
		Assert.Contains("experienceLabel: 150/1,000", egg);
		Assert.True(play.Slider("hungerSlider") > 0.52f);
		Assert.False(play["Egg"].activeSelf);

		GameObject boar = play.Meet("Boar", 4);
		// A bite deals 2 or 4, twice the swipe's 1 or 2. The 0.6 s wait comes first, so the egg
		// bite's cooldown (empty by 0.7 s in Job22) is over.
		Assert.Matches("damageTexts\\[0\\] shows (2|4)", play.Do("wait 0.6", "press H", "wait 0.3"));
		// At most 10 more bites, stopping as soon as the boar is dead.
		for(int i = 0; i < 10 && !boar.GetComponent<EnemyAggressiveScript>().dead; i++)
		{
			play.Do("wait 0.3", "press H", "wait 0.3");
		}
		Assert.True(boar.GetComponent<EnemyAggressiveScript>().dead);
		// Experience is 150 for the egg, plus 150 for the kill as in Job10, plus 150 for eating
		// the body, making 450; the eaten boar is no longer active.
		Assert.Contains("experienceLabel: 450/1,000", play.Do("wait 0.3", "press H", "wait 0.3"));
		Assert.False(boar.activeInHierarchy);
	}

	[Fact]
	public void Job05_RoarStunsNearEnemiesAndWakesFarOnesOnceEveryTwoSeconds()
	{
		Play play = new Play(2);
		play.Meet("Boar", 5);
		// A roar at 5 stuns the boar, costs energy and starts the roar cooldown; the stun is over
		// within a second.
		string roar = play.Do("press K", "wait 0.1");
		Assert.Contains("Boar(Clone)/StunnedParticles playing", roar);
		Assert.True(play.Slider("energySlider") < 1);
		Assert.True(play["roarCooldownSprite"].GetComponent<UISprite>().fillAmount > 0);
		Assert.Contains("Boar(Clone)/StunnedParticles stopped", play.Do("wait 1"));
		UISprite cooldown = play["roarCooldownSprite"].GetComponent<UISprite>();
		float filled = cooldown.fillAmount;
		// A second roar 1.1 s after the first is inside the 2 s cooldown: nothing is stunned, and
		// the cooldown fill has grown past its earlier reading.
		Assert.DoesNotContain("StunnedParticles playing", play.Do("press K", "wait 0.1"));
		Assert.True(cooldown.fillAmount > filled);

		Play far = new Play(2);
		GameObject boar = far.Meet("Boar", 15);
		// A boar at 15 is out of stun range, but after the roar its aggressive script is enabled.
		string farRoar = far.Do("press K", "wait 0.1");
		Assert.True(boar.GetComponent<EnemyAggressiveScript>().enabled);
		Assert.DoesNotContain("StunnedParticles playing", farRoar);
	}

	[Fact]
	public void Job06_DrinkAtTheWater()
	{
		Play play = new Play(5);
		// About 2.3 s of walking reaches the water and shows the drink button; a drink raises
		// thirst from 0.5 to 0.80.
		Assert.Contains("drinkButton shown", play.Do("hold W 2.3"));
		Assert.Contains("thirstSlider: 0.80", play.Do("tap Drink", "wait 2.5"));
		// Two seconds back hides the button, and Drink tapped away from the water changes nothing:
		// thirst stays 0.80 to two places.
		Assert.Contains("drinkButton hidden", play.Do("hold S 2"));
		play.Do("tap Drink", "wait 2.5");
		Assert.Equal(0.8f, play.Slider("thirstSlider"), 2);
	}

	[Fact]
	public void Job07_BarsDrainRefillAndAnEmptyBarKillsThePlayerWhoRespawns()
	{
		Play play = new Play(5);
		// After 9 s of standing, hunger is still 0.5 to three places. After a swipe and 4 s more,
		// energy is full again while hunger and thirst are below 0.5.
		play.Do("wait 9");
		Assert.Equal(0.5f, play.Slider("hungerSlider"), 3);
		play.Do("press J", "wait 1");
		Assert.True(play.Slider("energySlider") < 1);
		play.Do("wait 4");
		Assert.Equal(1f, play.Slider("energySlider"), 2);
		Assert.True(play.Slider("hungerSlider") < 0.5f);
		Assert.True(play.Slider("thirstSlider") < 0.5f);

		// Damage of 20 shows as 0.8 on the health bar; it stays there for 9.5 s and starts to
		// refill within the next second.
		play.Game.Scene.PlayerController.HurtPlayer(20);
		play.Do("wait 9.5");
		Assert.Equal(0.8f, play.Slider("healthSlider"), 2);
		play.Do("wait 1");
		Assert.True(play.Slider("healthSlider") > 0.8f);

		// Left standing at (5, 5), the player is waited on a second at a time, for at most 300 s,
		// until health reaches 0.
		play.Stand(5, 5, 0);
		for(int i = 0; i < 300 && play.Slider("healthSlider") > 0; i++)
		{
			play.Do("wait 1");
		}
		Assert.Equal(0, play.Slider("healthSlider"));
		// About 4.2 s after death the flash is showing; by 0.5 s later the player is back at the
		// origin with full health and hunger at 0.5.
		string respawn = play.Do("wait 4.2");
		Assert.True(play["flashSpriteTween"].GetComponent<TweenAlpha>().alpha > 0);
		Assert.Contains("player at (0.0, 0.0, 0.0)", respawn + play.Do("wait 0.5"));
		Assert.Equal(1f, play.Slider("healthSlider"));
		Assert.Equal(0.5f, play.Slider("hungerSlider"), 2);
	}

	[Fact]
	public void Job08_SpawnPointsBringAnimalsOutAndTakeThemBack()
	{
		Play play = new Play(3);
		// Meeting a deer at 30 leaves two Deer clones in the scene and takes two animals out of
		// DinoPool, 12 down to 10.
		play.Meet("Deer", 30);
		Assert.Equal(2, Regex.Matches(play.Do("look"), "Deer\\(Clone\\)").Count);
		Assert.Equal(10, play["DinoPool"].transform.children.Count);
		play.Stand(0, 0, 0);
		// Back at the origin, the two stay out for 4.5 s and are back in the pool within the next
		// second.
		play.Do("wait 4.5");
		Assert.Equal(10, play["DinoPool"].transform.children.Count);
		play.Do("wait 1");
		Assert.Equal(12, play["DinoPool"].transform.children.Count);

		// At z = 55 a pig comes out about 45 units further on, at z 96 to 104; a Play built with
		// 25 instead of 3 brings no pig there.
		play.Stand(0, 55, 0);
		play.Do("wait 0.1");
		Assert.InRange(play.Animal("Pig").transform.position.z, 96, 104);
		Play night = new Play(25);
		night.Stand(0, 55, 0);
		Assert.DoesNotContain("Pig", night.Do("wait 0.1", "look"));
	}

	[Fact]
	public void Job09_AnimalsWanderFightFleeAndGiveUp()
	{
		Play play = new Play(2);
		GameObject boar = play.Meet("Boar", 20);
		Vector3 start = boar.transform.position;
		// Left alone for 20 s, the boar wanders off its start.
		play.Do("wait 20");
		Assert.NotEqual(start, boar.transform.position);
		// Stand takes x, z and a heading, and 90 faces +x: the player stands 9 units short of the
		// boar looking at it, and is hit for 5 within 3 s.
		play.Stand(boar.transform.position.x - 9, boar.transform.position.z, 90);
		Assert.Contains("Player shows -5", play.Do("wait 3"));
		// With the player 80 units away the boar gives up within 6 s: its aggressive script is off
		// and its idle behaviour on.
		play.Stand(boar.transform.position.x - 80, boar.transform.position.z, 90);
		play.Do("wait 6");
		Assert.False(boar.GetComponent<EnemyAggressiveScript>().enabled);
		Assert.True(boar.GetComponent<EnemyIdleBehavior>().enabled);

		Play deer = new Play(3);
		GameObject runner = deer.Meet("Deer", 9);
		// A deer met at 9 flees at once and is idling again within 10 s.
		deer.Do("wait 0.1");
		Assert.True(runner.GetComponent<EnemyEvasiveBehavior>().enabled);
		deer.Do("wait 10");
		Assert.True(runner.GetComponent<EnemyIdleBehavior>().enabled);

		Play rabbit = new Play(8);
		GameObject snack = rabbit.Meet("Rabbit", 9);
		// A rabbit at 9 does not attack on its own; a roar turns its aggressive script on.
		rabbit.Do("wait 1");
		Assert.False(snack.GetComponent<EnemyAggressiveScript>().enabled);
		rabbit.Do("press K", "wait 0.1");
		Assert.True(snack.GetComponent<EnemyAggressiveScript>().enabled);
	}

	[Fact]
	public void Job10_KillingAnEnemyRewardsAndTheBodyGoesBack()
	{
		Play play = new Play(2);
		GameObject boar = play.Meet("Boar", 4);
		string fight = "";
		for(int i = 0; i < 10 && !boar.GetComponent<EnemyAggressiveScript>().dead; i++)
		{
			// Each round is one bite and 0.6 s; the loop stops at the kill, so no round eats the
			// body.
			fight += play.Do("press H", "wait 0.6");
		}
		// The kill gives 150 experience, one treat in one of the three treat slots, and
		// DinosDefeated in the saves.
		Assert.Contains("experienceLabel: 150/1,000", fight);
		Assert.Matches("treatCountLabels\\[[012]\\]: 1x", fight);
		Assert.Contains("DinosDefeated=1", play.Saves);
		Assert.Contains("targetPanel hidden", play.Do("wait 1.1"));
		// About 21 s after the kill the body has sunk below y = -0.5 but is still active; 3 s
		// later it is back under DinoPool.
		play.Do("wait 19");
		Assert.True(boar.transform.position.y < -0.5f);
		Assert.True(boar.activeInHierarchy);
		play.Do("wait 3");
		Assert.Equal(play["DinoPool"].transform, boar.transform.parent);

		// Killed with its blow on the way, or while it waits to give up on a far player.
		Play swing = new Play(2);
		EnemyAggressiveScript swinging = swing.Meet("Boar", 4).GetComponent<EnemyAggressiveScript>();
		// Steps of 0.02 s, for at most 2 s, until the boar is punching; it is then killed before
		// the blow lands, and the player shows no damage.
		for(int i = 0; i < 100 && swinging.curFightState != EnemyAggressiveScript.FightState.punching; i++)
		{
			swing.Do("wait 0.02");
		}
		swinging.Bitten(100);
		Assert.DoesNotContain("Player shows", swing.Do("wait 1"));
		Play far = new Play(2);
		GameObject giver = far.Meet("Boar", 4);
		far.Do("wait 0.6");
		// The player steps 20 units away mid-fight, then the boar is killed; within 25 s its body
		// still goes back to DinoPool.
		far.Stand(giver.transform.position.x - 20, giver.transform.position.z, 90);
		far.Do("wait 0.6");
		giver.GetComponent<EnemyAggressiveScript>().Bitten(100);
		far.Do("wait 25");
		Assert.Equal(far["DinoPool"].transform, giver.transform.parent);
	}

	[Fact]
	public void Job11_ExperienceRaisesTheLevel()
	{
		// 950 plus 150 for the egg makes 1,100, past level 1's 1,000, so the player reaches level
		// 2 with 100 of 1,200; the level-up also fills hunger and raises attack to 3.
		Play play = new Play(5, "curExperience=950");
		string level = play.Do("press H", "wait 0.5");
		foreach(string line in new[] { "announcementLabel: LEVEL UP!", "stats_levelLabel: 2", "experienceLabel: 100/1,200", "stats_attackLabel: 3", "hungerSlider: 1.00", "Player/LevelUpParticles playing" })
		{
			Assert.Contains(line, level);
		}
		Assert.Contains("curLevel=2", play.Saves);
		Assert.Equal(1.52f, play.Player.localScale.x, 3);
	}

	[Fact]
	public void Job12_ChestsAreFoundSavedAndOpened()
	{
		Play play = new Play(5);
		// Four seconds of walking back finds chest 0 behind the start: it is announced, counted as
		// 1 of 8 in the stats and saved as Fossil0.
		string found = play.Do("hold S 4");
		Assert.Contains("announcementLabel: You found a chest!", found);
		Assert.Contains("treasureChestSprites[0] shown", found);
		Assert.Contains("Fossil0=1", play.Saves);
		Assert.Contains("stats_bonesFoundLabel: 1/8", play.Do("tap ShowStatsPanel"));
		// Only chest 0 was found, so OpenChest1 shows nothing.
		Assert.Equal("", play.Do("tap OpenChest1"));
		string fact = play.Do("tap OpenChest0");
		Assert.Contains("animalFactPanel shown", fact);
		Assert.Contains("animalFactPanelTitle: Fact #1", fact);
		Assert.Contains("animalFactPanel hidden", play.Do("tap CloseFactPanel"));

		// In a Play made from play, the found chest is gone and the other is still there.
		Play next = new Play(play, 5);
		string look = next.Do("look");
		Assert.DoesNotContain("Chest0", look);
		Assert.Contains("Chest1", look);
	}

	[Fact]
	public void Job13_MenusOpenOneAtATime()
	{
		Play play = new Play(5, "curLevel=3");
		string hud = play.Do("tap ToggleHUDPanel");
		Assert.Contains("hudPanel shown", hud);
		Assert.Contains("statsPanel shown", hud);
		// Opening the map closes the stats panel; after 1.1 s of walking the player's map icon
		// sits at (0.0, 3.3).
		string map = play.Do("tap ShowMapPanel", "hold W 1.1");
		Assert.Contains("statsPanel hidden", map);
		Assert.Contains("map_PlayerIconTransform at (0.0, 3.3)", map);
		string info = play.Do("tap ShowInfoPanel", "tap ShowControlsPanel", "tap ShowDinoInfoPanel", "tap LastDinosaurInfo");
		Assert.Contains("mapPanel hidden", info);
		Assert.Contains("info_controlsPanel shown", info);
		Assert.Contains("info_DinoNameLabel: PIG", info);
		Assert.Contains("info_DinoNameLabel: BOAR", play.Do("tap NextDinosaurInfo"));
		string survival = play.Do("tap ShowSurvivalPanel");
		Assert.Contains("info_survivalPanel shown", survival);
		Assert.Contains("info_dinoInfoPanel hidden", survival);
		// At level 3, colour slot 2 is unlocked and slot 3 asks for level 4. Color3 is applied,
		// while the still-locked SetColor5 and the cub button with no cub change no texture.
		string colors = play.Do("tap ShowColorsPanel", "tap SetColor3");
		Assert.Contains("colorUnlockables[2].lockPanel hidden", colors);
		Assert.Contains("colorUnlockables[3].itemLabel: LVL 4", colors);
		Assert.Contains("Player texture Color3", colors);
		Assert.DoesNotContain("Player texture", play.Do("tap SetColor5", "tap SetPup1Sit"));
		// Two VolumeDown taps from 1 leave 0.8, a step of 0.1 each; volume sprite 8 then shows
		// empty, and VolumeUp fills it again.
		string settings = play.Do("tap ShowSettingsPanel", "tap VolumeDown", "tap VolumeDown");
		Assert.Contains("altAnimalColorsPanel hidden", settings);
		Assert.Contains("volumeSprites[8]: sprite Slot 2", settings);
		Assert.Equal(0.8f, AudioListener.volume, 3);
		Assert.Contains("volumeSprites[8]: sprite Slot2Filled", play.Do("tap VolumeUp"));
		// The joystick choice is saved as ControlSettings; choosing dual shows the dual sticks
		// again.
		play.Do("tap SetSingleJoysticks");
		Assert.Contains("ControlSettings=1", play.Saves);
		Assert.Contains("dualJoysticks[0] shown", play.Do("tap SetDualJoysticks"));
		Assert.Contains("hudPanel hidden", play.Do("tap ToggleHUDPanel"));
	}

	[Fact]
	public void Job14_LinksOpenTheirAddressesAndRatingAsksTheService()
	{
		Play play = new Play(5);
		// Of the six taps, five open an address; the rate button asks the rating service instead.
		string links = play.Do("tap VisitFacebook", "tap VisitTwitter", "tap MoreGames", "tap VisitGame1", "tap VisitGame2", "tap RateThisGame");
		Assert.Equal(5, Regex.Matches(links, "open URL: [a-z]+:").Count);
		Assert.Contains("UniRate: the player asked to rate the game", links);
	}

	[Fact]
	public void Job15_ResetWipesProgressAndRespawns()
	{
		Play play = new Play(5, "curLevel=5 curExperience=300 HasMate=1 DenFound=1 Fossil0=1 TreatCount0=2");
		// BreedPup1 at level 5 with a mate and a den makes Cub1, so the reset has a cub to take
		// away.
		play.Do("tap BreedPup1");
		Assert.Contains("resetPromptPanel shown", play.Do("tap PromptForReset"));
		Assert.Contains("resetPromptPanel hidden", play.Do("tap CancelReset"));
		// Cancel keeps everything. The reset wipes the saves, relocks the mate and cub panels and
		// zeroes experience and treats; after 5 s the player is at the origin and the mate back at
		// x = 70.
		string reset = play.Do("tap PromptForReset", "tap ResetData", "wait 5");
		foreach(string line in new[] { "experienceLabel: 0/1,000", "stats_levelLabel: 1", "pup1LockedPanel shown", "mateLockedPanel shown", "player at (0.0, 0.0, 0.0)", "treatCountLabels[0]: 0x" })
		{
			Assert.Contains(line, reset);
		}
		Assert.Equal("", play.Saves.Trim());
		Assert.Null(play.Animal("Cub1"));
		Assert.Equal(70, play["Mate"].transform.position.x, 0);
		Assert.Contains("treasureChestSprites[0] hidden", play.Do("tap ShowStatsPanel"));

		// A reset mid-pounce, running again, or just after a roar: the player gets up able to walk
		// and roar, with its attack triggers shut.
		Play pounce = new Play(5);
		// The reset comes mid-pounce, with a second run asked for. Afterwards the swipe trigger is
		// off, and after 4.5 s a second of W walks the normal 6.5 or so.
		pounce.Do("down W", "press L", "wait 0.5", "press J", "press L", "tap PromptForReset", "tap ResetData", "up W", "wait 0.7");
		Assert.False(pounce["Swipe"].collider.enabled);
		pounce.Do("wait 4.5", "hold W 1");
		Assert.InRange(pounce.Player.position.z, 6.4f, 6.7f);
		Play roar = new Play(5);
		// After a roar then a reset, the roar trigger is off, and a new roar is allowed and starts
		// the cooldown fill.
		roar.Do("press K", "tap PromptForReset", "tap ResetData", "wait 5");
		Assert.False(roar["Roar"].collider.enabled);
		Assert.Contains("roarCooldownSprite: fill", roar.Do("press K", "wait 0.1"));
	}

	[Fact]
	public void Job16_DayAndNightTakeTurnsAndRainStopsInTheDen()
	{
		Play play = new Play(5);
		// Night comes within 180 s: the lamp goes on, then the sun goes off within 15 s more.
		// About 170 s later the sun is back, and the lamp goes off within 15 s.
		string night = play.Do("wait 180");
		Assert.Contains("Lamp on", night);
		Assert.False(play.Game.Scene.SimManager.isDaytime);
		Assert.Contains("Sun off", play.Do("wait 15"));
		Assert.Contains("Sun on", play.Do("wait 170"));
		Assert.Contains("Lamp off", play.Do("wait 15"));

		Play rain = new Play(4, "DenFound=1");
		// With DenFound=1 the player starts in the den, where no rain plays; 2 s of W takes it out
		// into the rain, and 2 s of S brings it back in.
		Assert.DoesNotContain("Rain playing", rain.Do());
		Assert.Contains("Rain playing", rain.Do("hold W 2"));
		Assert.Contains("Rain stopped", rain.Do("hold S 2"));
		// Out once the sound has faded and stopped, in before the fade-in ends, then out, in, and out
		// before the fade-out ends.
		AudioSource sound = rain["RainAudio"].GetComponent<AudioSource>();
		// (-60, 20) is outside and (-60, 0) inside the den; 3 s lets a fade finish, 0.1 s does
		// not.
		rain.Do("wait 2");
		rain.Stand(-60, 20, 0);
		rain.Do("wait 0.1");
		Assert.True(sound.isPlaying);
		rain.Stand(-60, 0, 0);
		rain.Do("wait 3");
		Assert.True(sound.volume <= 0.01f);
		rain.Stand(-60, 20, 0);
		rain.Do("wait 3");
		rain.Stand(-60, 0, 0);
		rain.Do("wait 0.1");
		rain.Stand(-60, 20, 0);
		rain.Do("wait 3");
		Assert.True(sound.volume >= 0.99f);
	}

	[Fact]
	public void Job17_TheDenIsDiscoveredSavedAndSwapsTheActions()
	{
		Play play = new Play(5);
		// Heading 270 faces -x, so 2 s of W from x = -40 reaches the den, which is found,
		// announced and saved.
		play.Stand(-40, 0, 270);
		string den = play.Do("hold W 2");
		foreach(string line in new[] { "announcementLabel: Lair Discovered!", "denActions shown", "outsideActions hidden", "denMapIcon: sprite houseIcon" })
		{
			Assert.Contains(line, den);
		}
		Assert.Contains("DenFound=1", play.Saves);
		Assert.Contains("denPanel shown", play.Do("tap ShowFossilPanel"));
		// Three seconds back out of the den swap the action buttons again.
		string outside = play.Do("hold S 3");
		Assert.Contains("denActions hidden", outside);
		Assert.Contains("outsideActions shown", outside);
	}

	[Fact]
	public void Job18_TheMateBondsFollowsAndWaitsInTheDen()
	{
		Play play = new Play(5);
		// From x = 55 facing +x, 1.3 s of walking brings the player near the mate at 70 and shows
		// the bond button.
		play.Stand(55, 0, 90);
		Assert.Contains("bondButton shown", play.Do("hold W 1.3"));
		string bond = play.Do("tap MakeBond");
		Assert.Contains("announcementLabel: You have been bonded!", bond);
		Assert.Contains("bondButton hidden", bond);
		Assert.Contains("HasMate=1", play.Saves);
		Transform mate = play["Mate"].transform;
		// Once bonded, the mate follows to within 3 to 9.5 units. Set to sit, it stays put and
		// ends over 10 away. Set to follow again, it catches up within 3 s.
		play.Do("hold S 2", "wait 2");
		Assert.InRange(Vector3.Distance(mate.position, play.Player.position), 3, 9.5f);
		play.Do("tap SetMateSit", "hold S 2", "wait 2");
		Assert.True(Vector3.Distance(mate.position, play.Player.position) > 10);
		play.Do("tap SetMateFollow", "wait 3");
		Assert.True(Vector3.Distance(mate.position, play.Player.position) < 9.5f);
		play.Do("tap SetMateIdle");
		Assert.True(mate.GetComponent<MateIdleBehavior>().enabled);

		// After the bond in the first run, the mate of the next run starts at x = -60.
		Play next = new Play(play, 5);
		Assert.Equal(-60, next["Mate"].transform.position.x, 1);
	}

	[Fact]
	public void Job19_TheFamilyHowlsLovesSleepsAndEatsTreats()
	{
		Play play = new Play(5, "HasMate=1 DenFound=1 TreatCount0=1");
		// Mate happiness falls below 0.8 in 10 s; a howl costs energy and lifts it back above 0.8.
		play.Do("wait 10");
		Assert.True(play.Slider("mateHappinessSlider") < 0.8f);
		play.Do("tap PackHowl", "wait 0.5");
		Assert.True(play.Slider("energySlider") < 1);
		Assert.True(play.Slider("mateHappinessSlider") > 0.8f);
		Assert.Contains("Mate/LoveParticles playing", play.Do("wait 1", "tap PackLove"));

		// Treat 1 uses the one saved treat and drops it at z = -6. The mate reaches z = -2.5 in 3
		// s and eats it within 2 s more. With no second treat, FeedTreat2 places nothing.
		string treat = play.Do("tap FeedTreat1");
		Assert.Contains("treatCountLabels[0]: 0x", treat);
		GameObject food = play.Animal("Treat1");
		Assert.Equal(-6, food.transform.position.z, 1);
		play.Do("wait 3");
		Assert.Equal(-2.5f, play["Mate"].transform.position.z, 1);
		play.Do("wait 2");
		Assert.Null(play.Animal("Treat1"));
		play.Do("tap FeedTreat2", "wait 0.1");
		Assert.Null(play.Animal("Treat2"));

		// Sleep hides the GUI for about 2 s and wakes to night, with the lamp on.
		Assert.Contains("allGUIObjects hidden", play.Do("tap PackSleep"));
		string wake = play.Do("wait 2");
		Assert.Contains("allGUIObjects shown", wake);
		Assert.Contains("Lamp on", wake);
		// The den start heads 180, so W walks toward -z and ends below z = -5.
		play.Do("wait 2.1", "hold W 1");
		Assert.True(play.Player.position.z < -5);
	}

	[Fact]
	public void Job20_CubsAreBornInTheDenFromLevelFive()
	{
		Play play = new Play(5, "curLevel=5 HasMate=1 DenFound=1");
		// At level 5 the first cub slot is open and the second is locked, so BreedPup2 shows
		// nothing.
		Assert.Contains("pup1LockedPanel hidden", play.Do());
		Assert.True(play["pup2LockedPanel"].activeSelf);
		Assert.Equal("", play.Do("tap BreedPup2"));
		string born = play.Do("tap BreedPup1");
		Assert.Contains("announcementLabel: You had a tiger cub!", born);
		Assert.Contains("pup1AvailablePanel hidden", born);
		Assert.Contains("HasPup1=1", play.Saves);
		GameObject cub = play.Animal("Cub1");
		play.Do("tap SetPup1Follow");
		Assert.True(cub.GetComponent<MateFollowBehavior>().enabled);
		// Sit makes the cub's rigidbody kinematic.
		play.Do("tap SetPup1Sit");
		Assert.True(cub.rigidbody.isKinematic);
		play.Do("tap SetPup1Idle");
		Assert.True(cub.GetComponent<MateIdleBehavior>().enabled);

		// At level 10, with a first cub saved, the second slot opens and Cub1 is there from the
		// start; Cub2 can then be bred and set to follow.
		Play next = new Play(5, "curLevel=10 HasMate=1 DenFound=1 HasPup1=1");
		Assert.Contains("pup2LockedPanel hidden", next.Do());
		Assert.NotNull(next.Animal("Cub1"));
		next.Do("tap BreedPup2", "tap SetPup2Follow");
		Assert.True(next.Animal("Cub2").GetComponent<MateFollowBehavior>().enabled);
	}

	[Fact]
	public void Job21_EscapeQuits()
	{
		Play play = new Play(5);
		// A second of play does not end the game; Escape does.
		play.Do("wait 1");
		Assert.False(play.Game.Over);
		play.Do("press Escape");
		Assert.True(play.Game.Over);
	}

	[Fact]
	public void Job22_ChestsSpinWaterScrollsAndCooldownsFill()
	{
		Play play = new Play(5);
		Transform chest = play.Animal("Chest0").transform;
		float heading = chest.eulerAngles.y;
		play.Do("wait 0.5");
		// In 0.5 s the chest's heading turns by 50 degrees, 100 a second, and the water texture
		// has scrolled to -0.75 in y.
		Assert.Equal(50, Play.Turn(heading, chest.eulerAngles.y), 0);
		Assert.Equal(-0.75f, play["Water"].GetComponent<Renderer>().material.mainTextureOffset.y, 2);
		UISprite bite = play["attack2CooldownSprite"].GetComponent<UISprite>();
		// The bite cooldown is 0.3 to 0.6 filled 0.2 s after a bite and empty by 0.7 s.
		play.Do("press H", "wait 0.2");
		Assert.InRange(bite.fillAmount, 0.3f, 0.6f);
		play.Do("wait 0.5");
		Assert.Equal(0, bite.fillAmount);
	}
}
