// The rules the jobs rest on: figures, limits, indices and the branches behind them.
using UnityEngine;
using Xunit;

public class RuleTests
{
	/// <summary>
	/// Health always shows a tenth of the experience target: 1,000 gives 100/100, 1,400 at level 3
	/// gives 140/140 and 2,000 at level 6 gives 200/200. Current experience is never capped, so
	/// 123,456 still shows over 2,000.
	/// </summary>
	[Theory]
	[InlineData("curExperience=999", "experienceLabel: 999/1,000", "stats_healthLabel: 100/100")]
	[InlineData("curExperience=123456 curLevel=6", "experienceLabel: 123,456/2,000", "stats_healthLabel: 200/200")]
	[InlineData("curExperience=1234567 curLevel=3", "experienceLabel: 1,234,567/1,400", "stats_healthLabel: 140/140")]
	public void LabelsGroupDigitsAndLevelsScaleTheFigures(string saves, string experience, string health)
	{
		string shown = new Play(5, saves).Do();
		Assert.Contains(experience, shown);
		Assert.Contains(health, shown);
	}

	[Fact]
	public void AnimalsDrawnAtAHigherLevelAreStrongerAndWorthMore()
	{
		Play play = new Play(2, "curLevel=11");
		play.Meet("Boar", 4);
		// At level 11 the boar hits the player for 10 and takes 14 from a single H, leaving its
		// health slider at 0.30.
		string fight = play.Do("wait 0.6", "press H", "wait 2");
		Assert.Contains("Player shows -10", fight);
		Assert.Contains("damageTexts[0] shows 14", fight);
		Assert.Contains("targetHealthSlider: 0.30", fight);
		Assert.Contains("experienceGainLabel: +225 EXP", play.Do("press H", "wait 0.6"));

		// A boar that has fought, gone back to the pool and is drawn again hits as hard as before.
		Play again = new Play(2, "curLevel=11");
		string hits = "";
		// Meet can return null, so hits are gathered only from rounds that drew a boar; between
		// rounds the player moves to the origin and time runs on.
		for(int i = 0; i < 6; i++)
		{
			if(again.Meet("Boar", 4) != null)
			{
				hits += again.Do("wait 1.5");
			}
			again.Stand(0, 0, 0);
			again.Do("wait 6");
		}
		Assert.Contains("Player shows -10", hits);
		// A -20 hit would mean the level scaling had been applied again on the redraw.
		Assert.DoesNotContain("Player shows -20", hits);
	}

	[Fact]
	public void ASecondHitOnAFreshAnimalCounts()
	{
		Play play = new Play(25);
		play.Meet("Boar", 4);
		// Each J removes a tenth, so two hits must read 0.90 and then 0.80; the second hit must
		// not be lost.
		Assert.Contains("targetHealthSlider: 0.90", play.Do("press J", "wait 0.6"));
		Assert.Contains("targetHealthSlider: 0.80", play.Do("press J", "wait 0.6"));
	}

	[Fact]
	public void VolumeStaysBetweenZeroAndTen()
	{
		Play play = new Play(5);
		play.Do("tap ShowSettingsPanel");
		// Volume already starts at 1, so VolumeUp changes no slot sprite.
		Assert.DoesNotContain("volumeSprites", play.Do("tap VolumeUp"));
		Assert.Equal(1, AudioListener.volume);
		// Eleven taps are one more than the ten steps, which checks that volume stops at 0.
		for(int i = 0; i < 11; i++)
		{
			play.Do("tap VolumeDown");
		}
		Assert.Equal(0, AudioListener.volume);
		Assert.Equal("Slot 2", play["volumeSprites[0]"].GetComponent<UISprite>().spriteName);
		// One step up from zero fills slot 2 and gives 0.1, compared to three places.
		Assert.Contains("volumeSprites[0]: sprite Slot2Filled", play.Do("tap VolumeUp"));
		Assert.Equal(0.1f, AudioListener.volume, 3);
	}

	[Fact]
	public void TheLastChestOpensTheLastFact()
	{
		Play play = new Play(5, "Fossil7=1 BonesFound=1");
		// A saved Fossil7 takes chest 7 out of the world but marks it found on the stats panel.
		// Indices count from zero, so chest 7 opens Fact #8.
		Assert.DoesNotContain("Chest7", play.Do("look"));
		string stats = play.Do("tap ShowStatsPanel");
		Assert.Contains("treasureChestSprites[7] shown", stats);
		Assert.Contains("stats_bonesFoundLabel: 1/8", stats);
		Assert.Contains("animalFactPanelTitle: Fact #8", play.Do("tap OpenChest7"));
		Assert.EndsWith("Ligers!", play["animalFactLabel"].GetComponent<UILabel>().text);
	}

	[Fact]
	public void BarsAndHappinessStopAtFull()
	{
		Play play = new Play(5, "HasMate=1 DenFound=1");
		// Five rounds of PackLove push happiness past full; the range allows for float error.
		for(int i = 0; i < 5; i++)
		{
			play.Do("tap PackLove", "wait 1");
		}
		Assert.InRange(play.Slider("mateHappinessSlider"), 0.99f, 1.01f);
		play.Stand(0, 15, 0);
		// Two drinks check that thirst stops at full rather than passing 1.
		play.Do("wait 0.1", "tap Drink", "wait 2.5", "tap Drink", "wait 2.5");
		Assert.InRange(play.Slider("thirstSlider"), 0.99f, 1.01f);
	}

	[Fact]
	public void WithNoEnergyLeftActionsAreRefusedUntilItRefills()
	{
		Play play = new Play(5);
		for(int i = 0; i < 5; i++)
		{
			play.Do("press L", "wait 3");
		}
		Assert.True(play.Slider("energySlider") <= 0.01f);
		// With energy empty, J, K and H all do nothing: there are no particles and no experience.
		string tired = play.Do("press J", "wait 0.1", "press K", "wait 0.1", "press H", "wait 0.1");
		Assert.DoesNotContain("AttackParticles playing", tired);
		Assert.DoesNotContain("experienceLabel", tired);
		Assert.Contains("experienceLabel: 150/1,000", play.Do("wait 2.5", "press H", "wait 0.1"));
	}

	[Fact]
	public void ADeadPlayerTakesNoMoreHitsAndRespawnsInAKnownDen()
	{
		Play play = new Play(5, "DenFound=1");
		play.Stand(0, 0, 0);
		play.Game.Scene.PlayerController.HurtPlayer(150);
		// The second hurt lands after death and must not show.
		play.Game.Scene.PlayerController.HurtPlayer(10);
		Assert.True(play.Slider("healthSlider") <= 0);
		string hits = play.Do("wait 0.1");
		Assert.Contains("Player shows -150", hits);
		Assert.DoesNotContain("Player shows -10", hits);
		// A known den sets where the player respawns and which way they face.
		Assert.Contains("player at (-60.0, 0.0, 0.0) heading 180", play.Do("wait 5"));
		Assert.Equal(1, play.Slider("healthSlider"));
	}

	[Fact]
	public void BarsHoldStillForTheFirstSecondsAfterRespawning()
	{
		Play play = new Play(5);
		play.Do("wait 15");
		play.Game.Scene.PlayerController.HurtPlayer(150);
		play.Do("wait 13");
		// Thirteen seconds after respawning, hunger and thirst still hold at half.
		Assert.Equal(0.5f, play.Slider("hungerSlider"));
		Assert.Equal(0.5f, play.Slider("thirstSlider"));
	}

	[Fact]
	public void TheSunIsOnAfterSleepingIntoDay()
	{
		Play play = new Play(1);
		Assert.Contains("Sun off", play.Do("wait 195"));
		Assert.Contains("Sun on", play.Do("tap PackSleep", "wait 5"));
	}

	[Fact]
	public void SavedSettingsAndFamilyShowAtLaunch()
	{
		string shown = new Play(5, "ControlSettings=1 HasMate=1 HasPup1=1").Do("tap ShowStatsPanel");
		Assert.Contains("dualJoysticks[0] hidden", shown);
		Assert.Contains("stats_eggsEatenLabel: 3", shown);
	}

	[Fact]
	public void RainThatStartsInTheDenShowsOnceThePlayerLeaves()
	{
		Play play = new Play(1, "DenFound=1");
		// Rain that starts while the player is in the den stays hidden until W carries them out.
		Assert.DoesNotContain("Rain playing", play.Do("wait 180"));
		Assert.Contains("Rain playing", play.Do("hold W 2"));
	}

	[Fact]
	public void TheEnemyWallTurnsAnimalsRound()
	{
		Play play = new Play(2);
		GameObject boar = play.Meet("Boar", 30);
		play.Do("wait 1");
		boar.transform.position = new Vector3(84, 0, 0);
		float heading = boar.transform.eulerAngles.y;
		play.Do("wait 1.2");
		// At x=84 the boar meets the wall, and its heading must turn by 180 degrees either way, to
		// whole degrees.
		Assert.Equal(180, System.Math.Abs(Play.Turn(heading, boar.transform.eulerAngles.y)), 0);
	}
}
