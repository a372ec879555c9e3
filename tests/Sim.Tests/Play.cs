// A game session for the tests: the Sim program's scene, engine and commands, with its own saves.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Play
{
	public readonly Game Game;
	public readonly string PrefsFile;
	private readonly StringWriter output = new StringWriter();
	private int read;

	// Saves are "key=value" pairs separated by spaces, written before the launch.
	public Play(int seed, string saves = "")
	{
		PrefsFile = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".txt");
		File.WriteAllText(PrefsFile, saves.Replace(' ', '\n'));
		Game = new Game(PrefsFile, seed, output);
	}

	// The next launch, from the saves this one left.
	public Play(Play before, int seed)
	{
		PrefsFile = before.PrefsFile;
		Game = new Game(PrefsFile, seed, output);
	}

	// Runs the commands; returns all printed since the last call, the start-up included.
	public string Do(params string[] commands)
	{
		foreach(string command in commands)
		{
			Game.Do(command);
		}
		string all = output.ToString();
		string printed = all.Substring(read);
		read = all.Length;
		return printed;
	}

	public GameObject this[string name]
	{
		get { return Game.Scene.Named[name]; }
	}

	public Transform Player
	{
		get { return Game.Scene.Player.transform; }
	}

	public string Saves
	{
		get { return File.ReadAllText(PrefsFile); }
	}

	public float Slider(string name)
	{
		return this[name].GetComponent<UISlider>().sliderValue;
	}

	// The turn from one heading to another, in (-180, 180].
	public static float Turn(float from, float to)
	{
		float turn = (to - from) % 360;
		return turn > 180 ? turn - 360 : turn <= -180 ? turn + 360 : turn;
	}

	public void Stand(float x, float z, float heading)
	{
		Player.position = new Vector3(x, 0, z);
		Player.eulerAngles = new Vector3(0, heading, 0);
	}

	// The active animal of that kind, or null.
	public GameObject Animal(string name)
	{
		foreach(GameObject go in Engine.objects)
		{
			if(go.name == name + "(Clone)" && go.activeInHierarchy)
			{
				return go;
			}
		}
		return null;
	}

	// Walks towards the enemy spawn point until the pool has sent animals out, then stands the
	// player the given distance in front of the first of that kind, facing it; null when the pool
	// sent none of that kind.
	public GameObject Meet(string name, float distance)
	{
		Stand(30, 0, 90);
		Do("wait 0.1");
		GameObject animal = Animal(name);
		if(animal != null)
		{
			Stand(animal.transform.position.x - distance, animal.transform.position.z, 90);
		}
		return animal;
	}
}
